/*
 * Drives a physics-based player body: input is read in Update, movement is applied to the
 * Rigidbody in FixedUpdate, and a CharacterRig is animated from the resulting speed. Jump and
 * slide presses are buffered in Update and consumed on the next physics step, with coyote time,
 * slide timers and control-loss timers all counting down there. Savur either pushes the body with
 * a brief loss of control or switches to the rig's ragdoll. In ragdoll mode the Rigidbody is
 * kinematic and the capsule is disabled until Kalk restores both. Firlat and Isinla reset the
 * timers so that leftover jump or slide state does not leak into the new motion.
 */
using UnityEngine;

namespace ObneRex
{
    /// <summary>
    /// Oyuncu vucut sistemi:
    ///  * yuruyus, kosu (depar) ve kayma
    ///  * hafif darbede kisa kontrol kaybi ile itilir
    ///  * guclu darbede ragdoll devreye girer, bayginlik bitince kendi ayaklariyla toparlanir
    /// </summary>
    [RequireComponent(typeof(Rigidbody), typeof(CapsuleCollider))]
    public class PlayerController : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, so it points to the most recently awakened controller.
        /// </summary>
        public static PlayerController I;

        [Header("Hareket")]
        public float ziplamaHizi = 8.8f;
        /// <summary>
        /// Scales the target speed while sprinting, and is also the upper bound used to normalise
        /// the animation speed ratio in Update.
        /// </summary>
        public float deparKati = 1.45f;
        public float ivme = 30f;
        public float havadaIvme = 18f;
        /// <summary>
        /// Extra downward acceleration added on top of Physics.gravity while airborne; Firlat
        /// includes it when working out launch speed.
        /// </summary>
        public float ekYercekimi = 14f;
        public float kaymaSuresi = 0.75f;
        [Header("Trol etkileri")]
        [Range(0.02f, 1f)] public float zeminTutusu = 1f;

        /// <summary>
        /// Smoothed stick input that moves toward the raw input at 7 units per second, so a full
        /// reversal from -1 to 1 takes about 0.29 s.
        /// </summary>
        private Vector2 hYumusak;
        public const float KALKIS_KORUMA = 1f;        // kalkinca bu kadar darbesiz
        public bool Kalkan;                            // kalkan acikken: vurulmaz
        public bool Sersem;                            // sersem gorunum
        private Transform yildizlar;
        /// <summary>
        /// Both start at -9 so that the time checks in DarbeAlabilir pass from the first frame.
        /// </summary>
        private float sonDarbe = -9f;
        private float koruma = -9f;
        public bool Baygin { get { return Rig != null && Rig.Ragdoll; } }
        /// <summary>
        /// Requires 0.6 s since the last hit and that the post-recovery protection has ended; Savur
        /// does not check this itself.
        /// </summary>
        public bool DarbeAlabilir { get { return !Baygin && Time.time - sonDarbe > 0.6f && Time.time > koruma && !Kalkan; } }
        public bool BombaElde { get { return BombController.I != null && BombController.I.Elde; } }
        /// <summary>
        /// While fainted the Rigidbody is kinematic, so the ragdoll hip supplies velocity and
        /// position instead.
        /// </summary>
        public Vector3 Hiz { get { return Baygin ? Rig.KalcaHizi : rb.linearVelocity; } }
        public Vector3 Merkez { get { return Baygin ? Rig.Kalca.position : transform.position + Vector3.up * 1f; } }

        public CharacterRig Rig { get; private set; }
        public Transform Model { get; private set; }
        public bool Yerde { get; private set; }
        public bool Kayiyor { get { return kayma > 0f; } }

        /// <summary>Savrulunca tetiklenir (darbe, bayginlik suresi(<=0 ise ragdoll yok), bomba dussun mu)</summary>
        public event System.Action<Vector3, float, bool> Savruldu;
        /// <summary>Ragdoll'dan kalkinca (bomba dusurme vb. baglanti noktasi)</summary>
        public event System.Action Kalkti;

        // ---- sistem referanslari ----
        Rigidbody rb;
        CapsuleCollider kapsul;
        Transform kamera;

        // ---- durum ----
        float faz;                 // yuruyus dongusu
        /// <summary>
        /// Countdown timers in seconds; bayginlik keeps falling below zero while fainted, which
        /// Update uses as a recovery timeout.
        /// </summary>
        float coyote, ziplaTampon, kayma, kontrolKaybi, bayginlik;
        /// <summary>
        /// Highest Y reached since the last ground contact; landing subtracts the current Y from it
        /// to get the fall height.
        /// </summary>
        float sonYerdeY;
        Vector3 zeminHizi;         // yurunen platformun hizi
        float kapsulBoy;

        public bool KontrolKaybinda { get { return kontrolKaybi > 0f || Baygin; } }
        /// <summary>
        /// Horizontal speed relative to the platform underfoot, so standing on a moving platform
        /// reads as zero.
        /// </summary>
        float YatayHiz() { Vector3 v = rb.linearVelocity - zeminHizi; v.y = 0f; return v.magnitude; }

        void Awake()
        {
            I = this;
            gameObject.layer = 2;   // Ignore Raycast: zemin taramalari oyuncunun kendisini gormesin
            rb = GetComponent<Rigidbody>();
            kapsul = GetComponent<CapsuleCollider>();
            rb.mass = 70f;
            rb.constraints = RigidbodyConstraints.FreezeRotation;
            // hareketli/donen platformda yuksek hizli dusus kapsulu icinden gecmesin diye
            rb.interpolation = RigidbodyInterpolation.Interpolate;
            rb.collisionDetectionMode = CollisionDetectionMode.ContinuousSpeculative;
            kapsul.height = 1.8f;
            kapsul.radius = 0.32f;
            kapsul.center = new Vector3(0, 0.9f, 0);
            kapsulBoy = kapsul.height;
            // With zero friction, horizontal speed depends only on the velocity written in
            // FixedUpdate and not on contact friction.
            kapsul.sharedMaterial = new PhysicsMaterial("Kaygan") { dynamicFriction = 0f, staticFriction = 0f, frictionCombine = PhysicsMaterialCombine.Minimum, bounciness = 0f };

            var m = transform.Find("Model");
            if (m == null) { m = new GameObject("Model").transform; m.SetParent(transform, false); }
            Model = m;
            Rig = CharacterRig.Kur(Model, new Color(1.0f, 0.42f, 0.08f), new Color(0.13f, 0.17f, 0.32f), new Color(0.96f, 0.76f, 0.6f));     // ateş turuncu
            // Keeps the rig's own colliders from colliding with the body capsule.
            foreach (var c in Rig.Carpismalar) Physics.IgnoreCollision(c, kapsul);
        }

        void Start() { kamera = Camera.main ? Camera.main.transform : null; }

        void Update()
        {
            // komut arabellegi
            var gYon = PlatformInputManager.I;
            if (gYon != null && !Baygin)
            {
                // The press is held for 0.15 s so that a press landing between physics steps still
                // triggers a jump in FixedUpdate.
                if (gYon.ZiplaBasildi) ziplaTampon = 0.15f;
                // A slide only starts on the ground, when not already sliding, and above 2.5
                // units/s of horizontal speed.
                if (gYon.KayBasildi && Yerde && kayma <= 0f && YatayHiz() > 2.5f) KaymaBasla();
            }
            // After the faint time runs out, the player stands once the hip has slowed below 2.5;
            // if it never settles, they stand anyway 4 s later.
            if (Baygin) { bayginlik -= Time.deltaTime; if (bayginlik <= 0f && Rig.KalcaHizi.magnitude < 2.5f) Kalk(); if (bayginlik < -4f) Kalk(); }

            // Example: with a run speed of 6, the normaliser is 6 × 1.45 = 8.7, so moving at 4.35
            // gives 0.5 and a phase rate of Lerp(4, 13, 0.5) = 8.5.
            float yatayHizOran = Mathf.Clamp01(YatayHiz() / (GameSettings.Aktif.kosuHizi * deparKati));
            // Below 5% of top speed the gait phase stops advancing instead of creeping.
            faz += Time.deltaTime * Mathf.Lerp(4f, 13f, yatayHizOran) * (yatayHizOran > 0.05f ? 1 : 0);
            Rig.Canlandir(yatayHizOran, faz, Yerde, kayma > 0f, BombaElde, rb.linearVelocity.y, Time.deltaTime);

            YildizGuncelle();
        }

        // sersemlikte kafanin ustunde donen yildizlar
        void YildizGuncelle()
        {
            // Created on demand: 7 small spheres evenly spaced on a 0.32 ring, with a small
            // vertical wave of sin(2a) × 0.05.
            if (Sersem && yildizlar == null)
            {
                yildizlar = new GameObject("SersemYildiz").transform;
                Material my = Malzeme.Isikli("Yildiz", new Color(1f, 0.9f, 0.6f), new Color(1f, 0.85f, 0.5f) * 3f);
                for (int i = 0; i < 7; i++)
                {
                    float a = i * Mathf.PI * 2f / 7f;
                    Malzeme.Sekil(PrimitiveType.Sphere, "Y", yildizlar, new Vector3(Mathf.Cos(a) * 0.32f, Mathf.Sin(a * 2f) * 0.05f, Mathf.Sin(a) * 0.32f), Vector3.one * 0.035f, my, false).GetComponent<Renderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                }
            }
            if (yildizlar == null) return;
            // Clearing Sersem destroys the whole ring, and the next stun builds it again.
            if (!Sersem) { Destroy(yildizlar.gameObject); yildizlar = null; return; }
            // kafanin olceginde
            Transform kafa = Rig.Kafa;
            // The head scale lifts the ring by up to 3×, but its size is capped at 2.2× so that
            // large heads do not get oversized stars.
            float olcek = Mathf.Clamp(Rig.KafaOlcegi, 1f, 3f);
            yildizlar.position = kafa.position + Vector3.up * (0.12f * olcek);
            yildizlar.localScale = Vector3.one * Mathf.Min(olcek, 2.2f);
            // Spins at 260 degrees per second around the vertical axis.
            yildizlar.rotation = Quaternion.Euler(0, Time.time * 260f, 0);
        }

        void FixedUpdate()     // hareket FixedUpdate'ten
        {
            // While fainted the ragdoll owns the motion, and no timers tick here.
            if (Baygin) return;
            float dt = Time.fixedDeltaTime;

            ZeminBak();
            // Jumping stays allowed for 0.16 s after walking off a ledge.
            if (Yerde) coyote = 0.16f; else coyote -= dt;

            ziplaTampon -= dt;
            kontrolKaybi -= dt;

            var gYon = PlatformInputManager.I;
            Vector2 komut = gYon != null ? gYon.Hareket : Vector2.zero;
            hYumusak = Vector2.MoveTowards(hYumusak, komut, dt * 7f);
            Vector2 h = hYumusak;

            // The camera forward is flattened onto the ground plane; when looking nearly straight
            // down it shrinks to near zero, so world forward is used instead.
            Vector3 kameraIleri = kamera ? Vector3.ProjectOnPlane(kamera.forward, Vector3.up).normalized : Vector3.forward;
            if (kameraIleri.sqrMagnitude < 0.01f) kameraIleri = Vector3.forward;
            // Cross(up, forward) gives the camera's right direction on the ground plane.
            Vector3 kameraSag = Vector3.Cross(Vector3.up, kameraIleri);
            Vector3 istenen = kameraIleri * h.y + kameraSag * h.x;
            // Diagonals are limited to length 1, while partial stick tilt still gives a slower
            // target.
            if (istenen.sqrMagnitude > 1f) istenen.Normalize();

            float hedefHiz = GameSettings.Aktif.kosuHizi * (gYon != null && gYon.Depar ? deparKati : 1f);
            Vector3 v = rb.linearVelocity;
            // platformun hizi cikarilir, kendi yatay hizimiz kalir
            Vector3 yatay = new Vector3(v.x, 0, v.z) - new Vector3(zeminHizi.x, 0, zeminHizi.z);

            if (kayma > 0f)
            {
                // kayma: yavaslayarak kay
                kayma -= dt;
                // Decays speed to 55% per second regardless of step size; a full 0.75 s slide
                // keeps about 64% of its starting speed.
                yatay *= Mathf.Pow(0.55f, dt);
                if (kayma <= 0f) KaymaBitir();
            }
            else if (kontrolKaybi <= 0f)
            {
                // Example: at zeminTutusu 0.02 the ground acceleration is 30 × 0.02 = 0.6
                // units/s², while the air value stays at 18.
                float ivmeZ = Yerde ? ivme * zeminTutusu : havadaIvme;
                yatay = Vector3.MoveTowards(yatay, istenen * hedefHiz, ivmeZ * dt);
            }
            else
            {
                // sendeleme: girdi yok
                yatay = Vector3.MoveTowards(yatay, Vector3.zero, 4f * dt);
            }

            float dusey = v.y;
            // Needs both a buffered press and coyote time, and not sliding; clearing both timers
            // means one press gives one jump, and Yerde becomes false so extra gravity applies
            // this very step.
            if (ziplaTampon > 0f && coyote > 0f && kayma <= 0f) { dusey = ziplamaHizi; ziplaTampon = 0f; coyote = 0f; Yerde = false; Ses.Cal("zipla", transform.position, 0.3f, 1.0f); }
            if (!Yerde) dusey -= ekYercekimi * dt;

            // Vertical speed is absolute, while horizontal speed is relative motion plus the
            // horizontal platform velocity.
            rb.linearVelocity = new Vector3(yatay.x + zeminHizi.x, dusey, yatay.z + zeminHizi.z);

            // govdenin yonu: kayarken kayma yonu, yoksa istenen yon
            Vector3 govdeYonu = kayma > 0f ? yatay : (istenen.sqrMagnitude > 0.01f ? istenen : Vector3.zero);
            if (ThirdPersonCamera.FpsAktif && kayma <= 0f) govdeYonu = kameraIleri;   // birinci sahis: bakilan yone don
            if (govdeYonu.sqrMagnitude > 0.01f)
                Model.rotation = Quaternion.Slerp(Model.rotation, Quaternion.LookRotation(new Vector3(govdeYonu.x, 0, govdeYonu.z)), 1f - Mathf.Exp(-(ThirdPersonCamera.FpsAktif ? 14f : 7f) * dt));
        }

        void ZeminBak()
        {
            RaycastHit zemin = default;
            // The sphere starts 0.15 above the feet and travels 0.3, so ground is found up to 0.15
            // below the feet.
            float r = kapsul.radius * 0.9f;
            Vector3 zBaslangic = transform.position + Vector3.up * (r + 0.15f);
            bool oncekiYerde = Yerde;
            // Rising faster than 4 never counts as grounded, so a jump at 8.8 leaves the ground
            // cleanly; a normal.y of 0.55 or less (about 57 degrees or steeper) is treated as a
            // wall.
            Yerde = rb.linearVelocity.y < 4f && Physics.SphereCast(zBaslangic, r, Vector3.down, out zemin, 0.3f, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore) && zemin.normal.y > 0.55f;
            zeminHizi = Vector3.zero;
            if (Yerde)
            {
                // Only the horizontal platform velocity is carried; vertical platform motion is
                // left to the physics contacts.
                var tasiyici = zemin.collider.GetComponentInParent<TasiyiciZemin>();
                if (tasiyici != null) { zeminHizi = tasiyici.Hiz; zeminHizi.y = 0f; }
                // Example: peak Y 5 and landing at Y 2 give 3, which plays the thud (above 1.2)
                // and calls Inis with 3 / 2.6 ≈ 1.15.
                float dususBoyu = sonYerdeY - transform.position.y;
                if (!oncekiYerde && dususBoyu > 1.2f) Ses.Cal("dusus", transform.position, 0.55f);
                if (!oncekiYerde && dususBoyu > 0.9f) Rig.Inis(dususBoyu / 2.6f);
                sonYerdeY = transform.position.y;
            }
            else sonYerdeY = Mathf.Max(sonYerdeY, transform.position.y);
        }

        void KaymaBasla()
        {
            kayma = kaymaSuresi;
            // Halves the capsule and keeps its base at the feet.
            kapsul.height = 0.9f; kapsul.center = new Vector3(0, 0.45f, 0);
            // Boosts horizontal speed by 25% relative to the platform, leaving vertical speed
            // unchanged.
            Vector3 v = rb.linearVelocity - zeminHizi; v.x *= 1.25f; v.z *= 1.25f; rb.linearVelocity = v + zeminHizi;   // kaymada hizlandir
            Ses.Cal("kay", transform.position, 0.45f);
        }
        void KaymaBitir()
        {
            // ustte engel varsa ayaga kalkma, biraz daha kay
            if (Physics.SphereCast(transform.position + Vector3.up * 0.5f, 0.3f, Vector3.up, out _, 1f, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore))
            { kayma = 0.15f; return; }
            kayma = 0f;
            kapsul.height = kapsulBoy; kapsul.center = new Vector3(0, kapsulBoy / 2f, 0);
        }

        /// <summary>Firlatma: aninda yerden kalk, verilen surede havada kal.
        /// En az 'minIleri' hizi hedef yonunde olur.</summary>
        public void Firlat(float havaSure, Vector3 ileriYon, float minIleri)
        {
            if (Baygin) return;
            // Launch speed for a rise and fall lasting havaSure under total gravity: v = g·t/2;
            // for example, with 9.81 + 14 and t = 1 this gives about 11.9.
            float dikey = (-Physics.gravity.y + ekYercekimi) * havaSure * 0.5f;
            Vector3 vv = rb.linearVelocity;
            Vector3 yatayV = new Vector3(vv.x, 0, vv.z);
            ileriYon.y = 0; ileriYon.Normalize();
            float ileri = Vector3.Dot(yatayV, ileriYon);
            // Only the forward component is topped up to minIleri, and sideways speed is kept.
            if (ileri < minIleri) yatayV += ileriYon * (minIleri - ileri);
            if (kayma > 0f) KaymaBitir();
            rb.linearVelocity = yatayV + Vector3.up * dikey;
            // Clears the timers so that a buffered jump or a pending stagger cannot override the
            // launch.
            Yerde = false; coyote = 0f; ziplaTampon = 0f; kontrolKaybi = 0f;
        }

        /// <summary>Darbe: itme olarak uygulanir.
        /// bayginlikSn: >0 => ragdoll; aksi halde itilir ve kisa sure kontrol kaybeder.</summary>
        public void Savur(Vector3 darbe, float bayginlikSn, bool bombaDussun)
        {
            sonDarbe = Time.time;
            if (bayginlikSn > 0f)
            {
                // Restores full capsule height before disabling it, so that recovery starts from a
                // standing shape.
                if (kayma > 0f) { kayma = 0f; kapsul.height = kapsulBoy; kapsul.center = new Vector3(0, kapsulBoy / 2f, 0); }
                // A hit while already fainted continues from the hip velocity, and Max means a new
                // hit can extend the faint but never shorten it.
                Vector3 ilk = Baygin ? Rig.KalcaHizi : rb.linearVelocity;
                rb.isKinematic = true;
                kapsul.enabled = false;
                Rig.RagdollAc(ilk, darbe);
                bayginlik = Mathf.Max(bayginlik, bayginlikSn);
            }
            else if (!Baygin)
            {
                rb.AddForce(darbe, ForceMode.Impulse);   // bedeni iter
                kontrolKaybi = 0.35f;
                Yerde = false;
            }
            // Raised on every call, including ignored light hits.
            Savruldu?.Invoke(darbe, bayginlikSn, bombaDussun);
        }

        void Kalk()
        {
            Rig.Kalk(transform, Model);
            rb.isKinematic = false;
            kapsul.enabled = true;
            rb.linearVelocity = Vector3.zero;
            // Velocity is zeroed and a 0.25 s stagger blocks input right after standing.
            bayginlik = 0f; kontrolKaybi = 0.25f;
            koruma = Time.time + KALKIS_KORUMA;      // kalkinca kisa sure darbe almaz
            Kalkti?.Invoke();
        }

        /// <summary>Isinlanma: her seyi sifirla, hedefe gec.</summary>
        public void Isinla(Vector3 konum, Quaternion yon)
        {
            // Leaving ragdoll this way skips Kalk: Kalkti is not raised and no post-recovery
            // protection is given.
            if (Baygin) { Rig.RagdollKapat(); rb.isKinematic = false; kapsul.enabled = true; bayginlik = 0; }
            kayma = 0f; kapsul.height = kapsulBoy; kapsul.center = new Vector3(0, kapsulBoy / 2f, 0);
            // Sets both the Rigidbody position and the transform so that interpolation does not
            // blend from the old spot.
            rb.position = konum; transform.position = konum; Model.rotation = yon;
            rb.linearVelocity = Vector3.zero; sonYerdeY = konum.y; kontrolKaybi = 0f;
            Rig.PozaOturt();
        }
    }
}
