/*
 * Each LateUpdate, running after default-order scripts, reads look input and smooths a follow
 * point on PlayerController.I. It then picks an orbit offset with the clearest view and blends
 * toward a first-person eye pose by fpsA. Other code calls Salla and Yakinlas to start a shake or
 * a short zoom-in, and both decay inside LateUpdate. The static I, FpsAktif, FpsKarisim and
 * KaymaInis publish state to other scripts. The speed-line overlay is built on the first
 * LateUpdate that runs with a player.
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace ObneRex
{
    /// <summary>3. Kişi kamera: arkadan takip, sağ sopla dönüyor. Nişan/hedef kilidi yok -
    /// kamera serbestçe dönüp baksın, oyuncu istediği yeri görsün. Kapalı alanda çitten
    /// duvardan kaçar. Yumuşak (gecikmeli) takip; V tuşuyla FPS görünümüne geçer.</summary>
    [DefaultExecutionOrder(100)]
    public class ThirdPersonCamera : MonoBehaviour
    {
        public static ThirdPersonCamera I;
        public float yaw;
        public float egim;
        private float sarsGuc, sarsSure, sarsT, yakinT, yakinSure, yakinGuc;
        /// <summary>
        /// Unscaled time of the last look input; auto-alignment waits until 1.2 s have passed since
        /// it.
        /// </summary>
        private float sonGirdi;
        /// <summary>
        /// Vector3.zero means not yet set; LateUpdate then snaps it to the target.
        /// </summary>
        private Vector3 hedefYumusak;
        private float mesafeAnlik;
        private Camera kam;
        private float fovBas;
        /// <summary>FPS'te kayarken gözün ne kadar alçaldığı.</summary>
        public static float KaymaInis = 0f;
        private CharacterRig rig;
        private float kaymaInisYumusak;
        /// <summary>
        /// kayA is a 0–1 slide blend, kayFov an extra field-of-view factor, and kayYatis a roll in
        /// degrees.
        /// </summary>
        private float kayA, kayFov, kayYatis;
        private UnityEngine.UI.RawImage cizgi;
        private float cizgiT;
        /// <summary>
        /// fpsA runs from 0 (behind) to 1 (eye view); sallanma is the head-bob phase in radians.
        /// </summary>
        private float fpsA, sallanma;
        public static bool FpsAktif;
        public static float FpsKarisim;
        public float FpsEgim { get => fpsEgim; set => fpsEgim = value; }
        public float mesafe = 5.2f, yukseklik = 1.7f, egimVarsayilan = 16f;
        private float fpsEgim = 12f;
        /// <summary>
        /// Smoothed pitch and yaw offsets chosen by the obstruction search.
        /// </summary>
        private float ekEgim, ekYaw;

        /// <summary>Fotoğraftaki çizgiler: hızdayken kenarlardan merkeze koşan ince
        /// ışık çizgileri - saniyede ~20 kez yenilenen sabit bir dokudan (izlenebilir
        /// hareket). Kamera efektleriyle karışmaz: görüntüye bir kat daha ekleniyor.</summary>
        private void CizgiKur()
        {
            var go = new GameObject("HizCizgileri");
            // Sorting order -50 draws it beneath overlay canvases with higher order, such as the
            // default 0.
            var c = go.AddComponent<Canvas>(); c.renderMode = RenderMode.ScreenSpaceOverlay; c.sortingOrder = -50;
            var ri = new GameObject("c").AddComponent<UnityEngine.UI.RawImage>();
            ri.transform.SetParent(go.transform, false);
            ri.raycastTarget = false;
            var rt = ri.rectTransform;
            rt.anchorMin = rt.anchorMax = new Vector2(0.5f, 0.5f);
            float e = Mathf.Max(Screen.width, Screen.height) * 1.5f; // dönerken köşe boşluğu kalmasın
            rt.sizeDelta = new Vector2(e, e);
            var tex = new Texture2D(512, 512, TextureFormat.RGBA32, false);
            var pxs = new Color32[512 * 512];
            // Fixed seed, so the line pattern is the same every run.
            var rnd = new System.Random(7);
            const int n = 90;
            var aci = new float[n]; var gen = new float[n]; var bas = new float[n];
            // 90 rays, each with a random angle, a half-width of 0.004–0.01 and a start radius of
            // 0.3–0.42, where the texture edge lies at radius 0.5.
            for (int i = 0; i < n; i++) { aci[i] = (float)(rnd.NextDouble() * Mathf.PI * 2); gen[i] = 0.004f + (float)rnd.NextDouble() * 0.006f; bas[i] = 0.3f + (float)rnd.NextDouble() * 0.12f; }
            for (int y = 0; y < 512; y++)
                for (int x = 0; x < 512; x++)
                {
                    float dx = (x + .5f) / 512 - .5f, dy = (y + .5f) / 512 - .5f;
                    float r = Mathf.Sqrt(dx * dx + dy * dy), th = Mathf.Atan2(dy, dx);
                    float a = 0;
                    for (int i = 0; i < n; i++)
                    {
                        // Angular gap times radius is arc length, so a line keeps about the same
                        // width as it runs outward.
                        float ac = Mathf.Abs(Mathf.DeltaAngle(th * Mathf.Rad2Deg, aci[i] * Mathf.Rad2Deg)) * Mathf.Deg2Rad * r;
                        // Alpha falls linearly across the width and fades in over 0.12 past the
                        // start radius; overlapping lines take the max.
                        if (ac < gen[i] && r > bas[i]) a = Mathf.Max(a, (1 - ac / gen[i]) * Mathf.Clamp01((r - bas[i]) / 0.12f));
                    }
                    // Peak alpha is 120 of 255, so even full visibility stays translucent.
                    pxs[y * 512 + x] = new Color32(255, 255, 255, (byte)(a * 120));
                }
            tex.SetPixels32(pxs); tex.Apply();
            ri.texture = tex;
            // Starts transparent; LateUpdate sets the alpha.
            ri.color = new Color(1, 1, 1, 0);
            cizgi = ri;
        }

        private void Awake()
        {
            I = this; kam = GetComponent<Camera>(); fovBas = kam ? kam.fieldOfView : 60f;
            egim = egimVarsayilan; mesafeAnlik = mesafe;
        }
        /// <summary>Kamerayı verilen yönle hizalar.</summary>
        public void Hizala(Quaternion yon)
        {
            // Also snaps the follow point to the player so the view does not sweep in from the old
            // place.
            yaw = yon.eulerAngles.y; egim = egimVarsayilan; fpsEgim = 12f;
            var k = PlayerController.I;
            if (k) hedefYumusak = k.Merkez;
        }

        public void Salla(float guc, float sure)
        {
            // The old shake's strength, scaled linearly by its remaining fraction, is kept if
            // stronger. Example: strength 1 at 0.1 s of 0.4 s leaves 0.75, so a new 0.5 hit keeps
            // 0.75 and restarts the timer.
            sarsGuc = Mathf.Max(sarsGuc * (1f - sarsT / Mathf.Max(0.01f, sarsSure)), guc); sarsSure = sure; sarsT = 0f;
        }

        public void Yakinlas(float sure, float guc = 0.65f) { yakinSure = sure; yakinT = 0f; yakinGuc = guc; }

        private float FovTaban()
        {
            // Landscape keeps the base FOV. Portrait derives a vertical FOV that keeps 56°
            // horizontal: aspect 0.75 gives about 70.7°, and aspect 0.5 would give 93.5° but is
            // capped at 88.
            if (kam == null || kam.aspect >= 1f) return fovBas;
            float hf = 56f * Mathf.Deg2Rad; // dikey ekranda korunan yatay açı
            return Mathf.Min(88f, 2f * Mathf.Atan(Mathf.Tan(hf / 2f) / kam.aspect) * Mathf.Rad2Deg);
        }

        private void LateUpdate()
        {
            var k = PlayerController.I;
            if (k == null) return;
            // Unscaled time keeps the camera moving while time is slowed or paused.
            float dt = Time.unscaledDeltaTime;
            var m = PlatformInputManager.I;
            var girdi = m != null ? m.Bakis : Vector2.zero;
            if (girdi.sqrMagnitude > 0.0001f) sonGirdi = Time.unscaledTime;
            var key = Keyboard.current;
            // Ignored while Ayarlar is open; Kaydet persists the choice.
            if (key != null && key.vKey.wasPressedThisFrame && (!Ayarlar.I || !Ayarlar.I.Acik))
            {
                GameSettings.Aktif.fpsKamera = !GameSettings.Aktif.fpsKamera; GameSettings.Aktif.Kaydet();
                HUD.I?.Bildir("Kamera: " + (GameSettings.Aktif.fpsKamera ? "FPS (gözden)" : "TPS (arkadan)"));
            }

            // A missing BombController counts as the bomb being held.
            bool bombaElde = BombController.I == null || BombController.I.Elde;
            if (!rig) rig = k.GetComponentInChildren<CharacterRig>();
            bool fpsHedef = GameSettings.Aktif.fpsKamera && !k.Baygin && bombaElde && !(rig && rig.Kalkiyor);
            yaw += girdi.x;
            // Eye view and orbit keep separate pitches with their own ranges, so switching modes
            // does not carry one over.
            if (fpsHedef) fpsEgim = Mathf.Clamp(fpsEgim - girdi.y, -50f, 62f); else egim = Mathf.Clamp(egim - girdi.y, -10f, 60f);

            var hedef = k.Merkez + Vector3.up * (yukseklik - 1f);
            if (hedefYumusak == Vector3.zero) hedefYumusak = hedef;
            // Baygınken daha yavaş takip
            hedefYumusak = Vector3.Lerp(hedefYumusak, hedef, 1f - Mathf.Exp(-(k.Baygin ? 6f : 14f) * dt));

            // Bir süre bakış girdisi yoksa kamera kendiliğinden hizalanır: bomba eldeyse
            // sabit yöne, oyuncu istediği yöne koşuyorsa koşu yönüne, bomba uzaktaysa bombaya.
            if (Time.unscaledTime - sonGirdi > 1.2f && !k.Baygin && !fpsHedef)
            {
                Vector3 yatayHiz = k.Hiz; yatayHiz.y = 0f;
                Vector3 istek = Quaternion.Euler(0f, yaw, 0f) * (m != null ? new Vector3(m.Hareket.x, 0f, m.Hareket.y) : Vector3.zero);
                // Needs stick input above 0.3, horizontal speed above 2, and velocity within about
                // 37° (dot 0.8) of the requested direction.
                bool kontrol = istek.sqrMagnitude > 0.09f && !k.KontrolKaybinda && yatayHiz.magnitude > 2f && Vector3.Dot(yatayHiz.normalized, istek.normalized) > 0.8f;
                Vector3 bombaYonu = Vector3.zero;
                if (!bombaElde && BombController.I != null && BombController.I.Govde != null)
                {
                    bombaYonu = BombController.I.Govde.position - k.transform.position;
                    bombaYonu.y = 0f;
                }
                if (bombaElde || kontrol || bombaYonu.magnitude > 1.5f)
                {
                    // Priority: bomb held gives world yaw 0, then running gives the velocity
                    // heading, then a bomb farther than 1.5 gives the bearing to the bomb.
                    float hedefAci = bombaElde ? 0f
                        : kontrol ? Quaternion.LookRotation(yatayHiz).eulerAngles.y
                        : Quaternion.LookRotation(bombaYonu).eulerAngles.y;
                    yaw = Mathf.LerpAngle(yaw, hedefAci, 1f - Mathf.Exp(-1.6f * dt));
                    egim = Mathf.Lerp(egim, egimVarsayilan, 1f - Mathf.Exp(-1f * dt));
                }
            }
            float sok = 0f;
            if (yakinSure > 0f)
            {
                yakinT += dt; float u = yakinT / yakinSure;
                // sok rises from 0 to yakinGuc and back as a half sine over the duration.
                sok = u >= 1f ? 0f : Mathf.Sin(Mathf.Clamp01(u) * Mathf.PI) * yakinGuc; // önce sokulur, sonra yumuşakça açılır
                if (u >= 1f) yakinSure = 0f;
            }
            // Baygin pulls the camera back 25%.
            float hedefMesafe = mesafe * (1f - sok) * (k.Baygin ? 1.25f : 1f);
            float tam = hedefMesafe;
            // Tam arkası kapalıysa yan ve üst açıları tarayıp en açık görüşü seç.
            float enAci = 0f, enYaw = 0f, enPuan = -99f;
            // 5 yaw offsets × 4 pitch additions make 20 candidate directions, with pitch capped at
            // 80°.
            float[] ekler = { 0f, 15f, 30f, 45f };
            foreach (float dy in new[] { 0f, -30f, 30f, -60f, 60f })
                foreach (float dx in ekler)
                {
                    float a = Mathf.Min(80f, egim + dx);
                    Vector3 y = Quaternion.Euler(a, yaw + dy, 0f) * Vector3.back;
                    // A hit is pulled 0.1 off the surface but never closer than 0.8.
                    float d = Physics.SphereCast(hedefYumusak, 0.3f, y, out RaycastHit rh, hedefMesafe, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore)
                        ? Mathf.Max(0.8f, rh.distance - 0.1f) : hedefMesafe;
                    // Clear distance counts only up to 85% of the desired distance, so candidates
                    // that are clear enough tie, and the penalties of 0.012 per yaw degree and
                    // 0.008 per pitch degree favour the smallest offset; 30° of yaw costs 0.36.
                    float puan = Mathf.Min(d, hedefMesafe * 0.85f) - Mathf.Abs(dy) * 0.012f - dx * 0.008f;
                    // A candidate must win by 0.05, so near ties stay with earlier ones, straight
                    // behind first.
                    if (puan > enPuan + 0.05f) { enPuan = puan; tam = d; enAci = a - egim; enYaw = dy; }
                }
            ekEgim = Mathf.Lerp(ekEgim, enAci, 1f - Mathf.Exp(-5f * dt));
            ekYaw = Mathf.LerpAngle(ekYaw, enYaw, 1f - Mathf.Exp(-3f * dt));
            float ozgEgim = Mathf.Min(80f, egim + ekEgim), ozgYaw = yaw + ekYaw;
            Quaternion rot = Quaternion.Euler(ozgEgim, ozgYaw, 0f);
            Vector3 yon = rot * Vector3.back;
            // The smoothed offsets can differ from the best candidate, so the real direction is
            // swept again.
            if (Physics.SphereCast(hedefYumusak, 0.3f, yon, out RaycastHit isabet, hedefMesafe, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore))
                tam = Mathf.Min(tam, Mathf.Max(0.8f, isabet.distance - 0.1f));
            // Mesafe kısalırken anında (duvara girmesin), uzarken yumuşak değişir.
            mesafeAnlik = tam < mesafeAnlik ? tam : Mathf.Lerp(mesafeAnlik, tam, 1f - Mathf.Exp(-5f * dt));
            Vector3 poz = hedefYumusak + yon * mesafeAnlik;
            if (sarsSure > 0f)
            {
                // Strength falls quadratically to zero over the duration; the Perlin offset is
                // added in world X and Y.
                sarsT += dt; float u = Mathf.Clamp01(1f - sarsT / sarsSure);
                float yogun = sarsGuc * u * u * 0.35f;
                poz += new Vector3(Mathf.PerlinNoise(Time.unscaledTime * 25f, 1f) - .5f, Mathf.PerlinNoise(2f, Time.unscaledTime * 25f) - .5f, 0) * 2f * yogun;
                if (sarsT >= sarsSure) sarsSure = 0f;
            }
            // FPS/TPS arasında yumuşak geçiş
            fpsA = Mathf.MoveTowards(fpsA, fpsHedef ? 1f : 0f, dt * (fpsHedef ? 2.2f : 4f));
            if (k.Baygin) fpsA = 0f; // bayılınca hemen arkadan görünüme dön
            FpsAktif = fpsA > .5f;
            FpsKarisim = fpsA;
            if (fpsA > 0.001f)
            {
                Vector3 yatayHiz = k.Hiz; yatayHiz.y = 0f; float hiz = Mathf.Clamp01(yatayHiz.magnitude / 7f);
                // Bob phase advances only on the ground, at 6–11 rad/s as speed rises to 7.
                sallanma += dt * (6f + 5f * hiz) * (k.Yerde ? 1f : 0f);
                kayA = Mathf.MoveTowards(kayA, k.Kayiyor ? 1f : 0f, dt * (k.Kayiyor ? 5f : 2.6f));
                // Kafa alçaldıkça göz de iner
                float kafaIn = rig && rig.Kafa ? Mathf.Clamp(1.66f - (rig.Kafa.position.y - k.transform.position.y + 0.14f), 0f, 0.9f) : 0f;
                // The eye lowers only while sliding or with the head down more than 0.25; sliding
                // lowers it by at least 0.6.
                float kaymaInis = (k.Kayiyor || kafaIn > 0.25f) ? Mathf.Max(kafaIn, k.Kayiyor ? 0.6f : 0f) : 0f;
                // Lowers at rate 12 and rises back at 9; KaymaInis is scaled by fpsA, so it is
                // zero behind the player.
                kaymaInisYumusak = Mathf.Lerp(kaymaInisYumusak, kaymaInis, 1f - Mathf.Exp(-(kaymaInis < kaymaInisYumusak ? 9f : 12f) * dt)); KaymaInis = kaymaInisYumusak * fpsA;
                // Kaymaya yeni başlayınca görüş açısı bir anda açılır
                if (k.Kayiyor && kayFov < 0.01f && kayA < 0.3f) kayFov = 1f;
                // After the kick to 1, kayFov settles to 0.55 during a slide at 1.2 per second.
                kayFov = Mathf.MoveTowards(kayFov, k.Kayiyor ? 0.55f : 0f, dt * 1.2f);
                kayYatis = Mathf.Lerp(kayYatis, k.Kayiyor ? 4.5f : 0f, 1f - Mathf.Exp(-6f * dt));
                float asagiBakis = Mathf.InverseLerp(20f, 60f, fpsEgim); // aşağı baktıkça göz biraz öne kayar
                // Eye height is 1.66 minus the lowering plus a bob up to 0.045 at full speed; it
                // sits 0.12 ahead, plus up to 0.22 more as pitch goes from 20° to 60°.
                var gozPoz = k.transform.position + Vector3.up * (1.66f - KaymaInis + Mathf.Abs(Mathf.Sin(sallanma)) * 0.045f * hiz)
                             + Quaternion.Euler(0f, yaw, 0f) * new Vector3(Mathf.Sin(sallanma * .5f) * 0.03f * hiz, 0f, 0.12f + asagiBakis * 0.22f);
                // Copies the orbit shake offset so hits shake the eye view too.
                if (sarsSure > 0f) gozPoz += poz - (hedefYumusak + yon * mesafeAnlik); // göz/kamera vuruşu birlikte
                var rotFps = Quaternion.Euler(fpsEgim, yaw, Mathf.Sin(sallanma * .5f) * .6f * hiz + kayYatis);
                float kar = Mathf.SmoothStep(0f, 1f, fpsA);
                poz = Vector3.Lerp(poz, gozPoz, kar); rot = Quaternion.Slerp(rot, rotFps, kar);
            }
            else
            {
                // Fully behind the player, the slide state is cleared so the next entry starts
                // fresh.
                KaymaInis = 0f; kayA = 0f; kayFov = 0f; kayYatis = 0f;
            }

            // FPS'te hızlı kayarken hız çizgileri (fotoğraftaki efekt)
            if (!cizgi) CizgiKur();
            // Lines show only in eye view while sliding, scaled by horizontal speed up to 6.
            float gor = fpsA * Mathf.SmoothStep(0f, 1f, kayA) * Mathf.Clamp01(new Vector3(k.Hiz.x, 0f, k.Hiz.z).magnitude / 6f);
            cizgi.color = new Color(1f, 1f, 1f, gor);
            cizgiT -= dt;
            // Re-rotated every 0.05 s while visible, which reads as flicker rather than motion.
            if (gor > 0.01f && cizgiT <= 0f) { cizgiT = 0.05f; cizgi.rectTransform.localRotation = Quaternion.Euler(0f, 0f, Random.Range(0f, 360f)); }

            // FPS'te yakın kesme düzlemi küçülür, yoksa gövde görüntüye girmez ama yakındaki nesneler kesilir
            if (kam) kam.nearClipPlane = fpsA > 0.5f ? Mathf.Lerp(0.04f, 0.14f, Mathf.InverseLerp(15f, 50f, fpsEgim)) : 0.2f;
            // Position and rotation are set together after all blending, as one final pose.
            transform.SetPositionAndRotation(poz, rot);
            // Hızlanınca, FPS'te ve kayarken görüş açısı genişler; yakınlaşmada daralır, dikey ekranda etkisi azalır.
            if (kam)
            {
                var plan = new Vector3(k.Hiz.x, 0, k.Hiz.z);
                // Zero at speed 6, rising to 8° at 12; speed 9 adds 4°.
                float buyu = Mathf.Clamp01((plan.magnitude - 6f) / 6f) * 8f;
                float dikGens = kam.aspect < 1f ? 0.6f : 1f; // dikeyde azalt
                // Target is base plus speed boost, minus zoom-in (behind only), plus 14° in eye
                // view and up to 18° from the slide kick, scaled by 0.6 in portrait; it smooths
                // faster during a fresh slide kick.
                kam.fieldOfView = Mathf.Lerp(kam.fieldOfView, FovTaban() + (buyu - sok * 15f * (1f - fpsA) + fpsA * (14f + kayFov * 18f)) * dikGens,
                    1f - Mathf.Exp(-(kayFov > .6f ? 10f : 4f) * dt));
            }
        }
    }
}
