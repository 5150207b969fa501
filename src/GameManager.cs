/*
 * Drives the game loop. Each level starts with the player at the start point and the bomb armed.
 * It waits two seconds, or for any input, and then runs. Falling below dusmeY only sends the
 * player back to the start. Reaching the finish with the bomb advances the level and refills the
 * timer, while finishing level 100 adds a saved win and restarts at level 1. When the bomb
 * explodes, a slow-motion effect plays and the same level restarts. Durum gates which of these can
 * happen, and bekleyen holds the single delayed action that is pending.
 */
using System.Collections;
using UnityEngine;

namespace ObneRex
{
    /// <summary>Aşamaların akışı, win puanı, düşme/bomba sıfırlaması, oyun durumu.</summary>
    [DefaultExecutionOrder(-50)]
    public class GameManager : MonoBehaviour
    {
        public static GameManager I;

        [Tooltip("Seviyenin baslangic noktasi (LevelGenerator ayarlar).")]
        public Transform baslangic;
        /// <summary>
        /// Height below which the player counts as fallen.
        /// </summary>
        public float dusmeY = -12f;

        public int Seviye { get; private set; } = 1;
        public const int SON_SEVIYE = 100;
        /// <summary>
        /// Persisted win count. It is loaded from PlayerPrefs "win" and saved at once on every
        /// change.
        /// </summary>
        public int Win { get; private set; }
        public OyunDurumu Durum { get; private set; }

        public event System.Action<int> SeviyeKuruluyor;
        public event System.Action<int> SeviyeTamamlandi;
        public event System.Action WinOldu;
        public event System.Action BombaPatladi;

        PlayerController oyuncu;
        BombController bomba;
        /// <summary>
        /// The one pending delayed call from Sonra. SeviyeBasla cancels it so that an old restart
        /// cannot fire into a new level.
        /// </summary>
        Coroutine bekleyen;

        void Awake()
        {
            I = this;
            Win = PlayerPrefs.GetInt("win", 0);
            // Uncapped target plus vSync 1 makes the frame rate follow the display refresh.
            Application.targetFrameRate = -1;
            QualitySettings.vSyncCount = 1;
        }

        void Start()
        {
            oyuncu = PlayerController.I;
            bomba = BombController.I;
            if (bomba != null) bomba.Patlama += BombaninPatlamasi;
            // SeviyeBasla uses bomba directly, so a BombController must exist by this point.
            SeviyeBasla(1);
        }

        void BaslangicaKoy()
        {
            // Without a start point, the player is placed 0.1 above the origin, facing world
            // forward.
            var p = baslangic ? baslangic.position : Vector3.up * .1f;
            var r = baslangic ? baslangic.rotation : Quaternion.identity;
            oyuncu.Isinla(p, r);
            ThirdPersonCamera.I?.Hizala(r);
        }

        // ---- Akış ----

        public void SeviyeBasla(int n)
        {
            if (bekleyen != null) { StopCoroutine(bekleyen); bekleyen = null; }
            // Out-of-range requests are clamped: 0 becomes 1 and 150 becomes 100.
            Seviye = Mathf.Clamp(n, 1, SON_SEVIYE);
            SeviyeKuruluyor?.Invoke(Seviye);
            BaslangicaKoy();
            bomba.Hazirla(GameSettings.Aktif.bombaSuresi);
            Durum = OyunDurumu.Bekliyor;
            HUD.I?.Mesaj("SEVİYE " + Seviye, "HAZIR OL… SAYAÇ BAŞLIYOR", Color.white, 0f);
            // Auto-start after 2 seconds. Baslat ignores the call if input has already started the
            // run.
            bekleyen = StartCoroutine(Sonra(2f, Baslat));
        }

        void Update()
        {
            var pi = PlatformInputManager.I;
            if (Durum == OyunDurumu.Bekliyor && pi != null && pi.HerhangiGirdi) Baslat();
            // Falls are checked while waiting and while running, but not during the win transition
            // or after an explosion.
            if ((Durum == OyunDurumu.Kosuyor || Durum == OyunDurumu.Bekliyor)
                && oyuncu.Merkez.y < dusmeY)
                Dustu();
        }

        public void Baslat()
        {
            // The guard makes this safe to call from both the timer and the input, whichever comes
            // first.
            if (Durum != OyunDurumu.Bekliyor) return;
            Durum = OyunDurumu.Kosuyor;
            bomba.Baslat();
            HUD.I?.MesajKapat();
        }

        public void OyuncuDustu()
        {
            if (Durum == OyunDurumu.Kosuyor || Durum == OyunDurumu.Bekliyor) Dustu();
        }

        /// <summary>
        /// Durum and the level stay as they are. Only the player's position and the bomb are reset.
        /// </summary>
        void Dustu()
        {
            HUD.I?.Mesaj("DÜŞTÜN!", "BAŞA DÖNDÜN", new Color(1f, .55f, .2f), 1.4f);
            Ses.Cal("dusus", Vector3.zero, .8f);
            BaslangicaKoy();
            bomba.GeriVer();
        }

        /// <summary>Bitişe ulaşıldı: bomba eldeyse sonraki seviyeye geçilir ve süre yenilenir; son seviyede win verilir.</summary>
        public void BitiseUlasti(int sev)
        {
            // A finish trigger for a level other than the current one is ignored.
            if (Durum != OyunDurumu.Kosuyor || sev != Seviye) return;
            if (!bomba.Elde)
            {
                HUD.I?.Mesaj("BOMBAYI UNUTTUN!", "GERİ DÖN, BOMBAYI AL", new Color(1f, .8f, .2f), 1.5f);
                return;
            }
            SeviyeTamamlandi?.Invoke(Seviye);
            if (Seviye >= SON_SEVIYE)
            {
                // Gecis stops the fall check and any further finish calls until the restart at
                // level 1.
                Durum = OyunDurumu.Gecis;
                bomba.Durdur();
                Win++;
                PlayerPrefs.SetInt("win", Win);
                PlayerPrefs.Save();
                HUD.I?.Mesaj("+1 WIN", "SERİ: " + Win, new Color(1f, .85f, .15f), 3.5f);
                Ses.Cal("win", Vector3.zero, .6f);
                for (int taraf = -1; taraf <= 1; taraf += 2)
                {
                    Efekt.Konfeti(oyuncu.transform.position + new Vector3(taraf * 5.2f, .6f, 3f), 1.3f);
                    Efekt.Konfeti(oyuncu.transform.position + new Vector3(taraf * 5.2f, .6f, 9f), 1.3f);
                }
                WinOldu?.Invoke();
                if (ResetKiyameti.I) ResetKiyameti.I.Iptal();
                if (oyuncu && oyuncu.Rig) oyuncu.Rig.Dans(3.6f);
                bekleyen = StartCoroutine(Sonra(4f, () => SeviyeBasla(1)));
            }
            else
            {
                // The time left before the refill is kept so the close-call message can show it.
                float kalan = bomba.Kalan;
                Seviye++;
                if (LevelGenerator.I) LevelGenerator.I.Hazirla(Seviye);
                // Tops the timer up by the gap to the configured duration, never a negative
                // amount. For example, with 30 seconds configured and 4.5 left, it adds 25.5.
                bomba.SureEkle(Mathf.Max(0f, GameSettings.Aktif.bombaSuresi - bomba.Kalan));
                // Counts as a close call when fewer than 3 seconds were left at the moment of
                // arrival.
                bool darKacis = bomba.Kalan + Mathf.Max(0f, GameSettings.Aktif.bombaSuresi - bomba.Kalan) > 0f && kalan < 3f;
                if (darKacis)
                    HUD.I?.Mesaj("KIL PAYI!", "SON " + kalan.ToString("0.0") + " SANİYEDE CHECKPOINT · SEVİYE " + Seviye,
                        new Color(1f, .75f, .1f), 2f);
                else
                    HUD.I?.Mesaj("CHECKPOINT!",
                        "SEVİYE " + Seviye + " / " + SON_SEVIYE + " · SÜRE YENİLENDİ",
                        new Color(.35f, 1f, .45f), 1.6f);
                if (darKacis && Stadyum.I) Stadyum.I.Cosku(1f);
                Ses.Cal("seviye", Vector3.zero, .45f);
                if (Eglence.I) Eglence.I.Checkpoint(oyuncu.transform.position);
            }
        }

        void BombaninPatlamasi()
        {
            // Repeated explosion events are ignored until the next SeviyeBasla changes Durum.
            if (Durum == OyunDurumu.Patladi) return;
            Durum = OyunDurumu.Patladi;
            HUD.I?.Mesaj("BOOOM!", "SEVİYE " + Seviye + " BAŞTAN", new Color(1f, .3f, .15f), 2.6f);
            // Slow motion starts only from normal speed, so it never overrides a pause or a
            // slow-down already running.
            if (Mathf.Approximately(Time.timeScale, 1f))
                StartCoroutine(AgirCekim());
            BombaPatladi?.Invoke();
            bekleyen = StartCoroutine(Sonra(3.2f, () => SeviyeBasla(Seviye)));
        }

        // ---- Yönetim ----

        public void SeviyeDegistir(int fark)
        {
            // A step that would go past level 1 or level 100 is clamped; if that leaves the level
            // unchanged, nothing happens.
            int yeni = Mathf.Clamp(Seviye + fark, 1, SON_SEVIYE);
            if (yeni == Seviye) return;
            Efekt.Isinlanma(oyuncu.transform.position, fark > 0 ? new Color(.3f, 1f, .5f) : new Color(1f, .3f, .3f));
            float kalan = bomba.Kalan;
            bool kosuyordu = Durum == OyunDurumu.Kosuyor;
            // SeviyeBasla re-arms the bomb and returns to waiting, so a run in progress is
            // restored below.
            SeviyeBasla(yeni);
            // Koşu sürerken seviye değişirse bomba kalan süreyle devam eder
            if (kosuyordu)
            {
                // Puts back the time that was left before the change. For example, with 12 left
                // and a fresh 30, it adds −18.
                bomba.SureEkle(kalan - bomba.Kalan);
                Durum = OyunDurumu.Kosuyor;
                bomba.Baslat();
                HUD.I?.MesajKapat();
            }
            // The teleport effect plays at both the old and the new position.
            Efekt.Isinlanma(oyuncu.transform.position, fark > 0 ? new Color(.3f, 1f, .5f) : new Color(1f, .3f, .3f));
        }

        IEnumerator AgirCekim()
        {
            // Bekleme ve geçiş gerçek zamanla ölçülür; fizik adımı zaman ölçeğiyle birlikte küçülür.
            Time.timeScale = .3f;
            // The fixed step is scaled with timeScale (0.02 × 0.3 ≈ 0.006), so physics keeps the
            // same number of steps per game second.
            Time.fixedDeltaTime = .006f;
            yield return new WaitForSecondsRealtime(.55f);
            for (float t = 0f; t < .35f; t += Time.unscaledDeltaTime)
            {
                if (Time.timeScale <= 0f) yield break; // araya pause/denet kiyameti girdi: ölçeği bozma
                // Halfway through the ramp, at t = 0.175, the scale is 0.65 and the fixed step
                // 0.013.
                float olcek = Mathf.Lerp(.3f, 1f, t / .35f);
                Time.timeScale = olcek;
                Time.fixedDeltaTime = .02f * olcek;
                yield return null;
            }
            if (Time.timeScale > 0f)
            {
                Time.timeScale = 1f;
                Time.fixedDeltaTime = .02f;
            }
        }

        public void WinEkle(int n)
        {
            Win += n;
            PlayerPrefs.SetInt("win", Win);
            PlayerPrefs.Save();
            HUD.I?.Mesaj("+" + n + " WIN!", "TOPLAM " + Win + " WIN", new Color(1f, .82f, .15f), 2.4f);
            Ses.Cal("win", Vector3.zero, .6f);
            if (Eglence.I) Eglence.I.Checkpoint(oyuncu.transform.position);
            if (Stadyum.I) Stadyum.I.Cosku(1f);
        }

        public void WinSil()
        {
            int onceki = Win;
            Win = 0;
            PlayerPrefs.SetInt("win", 0);
            PlayerPrefs.Save();
            HUD.I?.Mesaj("WIN SIFIR!", onceki + " WIN SİLİNDİ", new Color(1f, .25f, .2f), 2.6f);
            Ses.Cal("dusur", Vector3.zero, .8f);
            CameraShake();
        }

        bool CameraShake()
        {
            var cam = Camera.main ? Camera.main.GetComponent<ThirdPersonCamera>() : null;
            if (cam)
                cam.Salla(0.6f, .5f);
            // True when a ThirdPersonCamera on the main camera was found and shaken.
            return cam;
        }

        IEnumerator Sonra(float sn, System.Action eylem)
        {
            yield return new WaitForSeconds(sn);
            // Cleared before the action runs, so an action that calls SeviyeBasla does not stop
            // this coroutine itself.
            bekleyen = null;
            eylem();
        }
    }
}
