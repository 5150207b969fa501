/*
 * Records a scripted gameplay clip frame by frame when the game is launched with "-reklamkare".
 * Kur creates a single persistent Reklam only when that option is present. Start then sets game
 * settings, picks one staged scene from the command line, starts the game, writes one JPG per
 * frame at a fixed 60 steps per game second and quits. While recording, Girdi steers the runner
 * through PlatformInputManager once per frame. LateUpdate places the main camera using the mode
 * and distances that the scene's Kam call stored, so the fields set in the scene switch drive
 * both.
 */
using System.Collections;
using UnityEngine;

namespace ObneRex
{
    // Video çekimi: "-reklamkare <klasör> [sahne]" ile başlayan çalışmada sahne kendi kendine oynatılır
    // ve her kare klasöre JPG olarak yazılır.
    [DefaultExecutionOrder(10000)]
    public class Reklam : MonoBehaviour
    {
        /// <summary>
        /// Set only by Kur, so it stays null when the option is absent.
        /// </summary>
        public static Reklam I;
        string mod = "";
        /// <summary>
        /// Camera rig values read by LateUpdate. uzak is the distance along z, or along x in the
        /// side view; yuk is the height above the runner; yan is the side view's z offset. bakYuk
        /// and bakIleri raise the look-at point and push it forward.
        /// </summary>
        float uzak = 5.5f, yuk = 1.1f, yan, fov = 42f, bakYuk = 0.15f, bakIleri;
        bool ilk = true;
        /// <summary>
        /// hiz is the SmoothDamp velocity state and anlik the smoothed camera position; ilk makes
        /// the first LateUpdate snap into place instead of gliding from the origin.
        /// </summary>
        Vector3 hiz;
        Vector3 anlik;
        /// <summary>
        /// World-space run direction, straight along +z, used when neither zigzag nor muzaGit is
        /// set.
        /// </summary>
        Vector2 dunyaGirdi = new Vector2(0f, 1f);
        bool zigzag;
        bool muzaGit;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        static void Kur()
        {
            // Without the option nothing is created and none of the recording code runs;
            // DontDestroyOnLoad keeps the recorder alive across scene loads.
            if (OtoDeneme.Arg("-reklamkare") == null) return;
            GameObject go = new GameObject("Reklam");
            DontDestroyOnLoad(go);
            I = go.AddComponent<Reklam>();
        }

        IEnumerator Start()
        {
            string[] args = System.Environment.GetCommandLineArgs();
            int a = System.Array.IndexOf(args, "-reklamkare");
            // The folder is the word right after the option. The scene name is the optional word
            // after that, so "-reklamkare out fps" records the "fps" scene and "-reklamkare out"
            // records "tokat", as does "-reklamkare out -ekran".
            string klasor = args[a + 1];
            string sahne = a + 2 < args.Length && !args[a + 2].StartsWith("-") ? args[a + 2] : "tokat";
            bool ekran = System.Array.IndexOf(args, "-ekran") >= 0;
            System.IO.Directory.CreateDirectory(klasor);
            GameSettings p = GameSettings.Aktif;
            // The display toggles follow -ekran, fpsKamera is also forced on for the fps scene,
            // and bombaDussun is set in every case.
            p.demoIzleyici = ekran; p.isimEtiketi = ekran; p.rehber = ekran; p.fpsKamera = sahne == "fps" || ekran; p.bombaDussun = true;

            // Temiz kayıt: ayarlar hazır olsun.
            yield return new WaitForSecondsRealtime(2f);
            // The waits before this use real time because the fixed capture step is only set
            // further down.
            Ayarlar.I.Hazirim();
            if (NasilOynanir.I) NasilOynanir.I.Yenile();
            yield return new WaitForSecondsRealtime(0.5f);

            var pc = PlayerController.I;
            var gm = GameManager.I;
            var lvl = LevelGenerator.I;
            var bc = BombController.I;
            float sure = 5f;

            // A name with no case records for 5 s and leaves mod empty, so LateUpdate leaves the
            // camera alone, just as it does for "fps" and "ekran", which never call Kam.
            switch (sahne)
            {
                // Sonra counts scaled game time, so at time scale 1 under the 1/60 capture step
                // the gift lands about 66 frames into the recording.
                case "tokat": Kam("on", 5.2f, 1f, 0f, 40f); sure = 4.5f; bc.SureEkle(40f); StartCoroutine(Sonra(1.1f, () => Hediye("Doughnut", 30))); break;
                case "tokat2": Kam("yan", 4.2f, 1f, 0.6f, 44f); sure = 4.5f; bc.SureEkle(40f); StartCoroutine(Sonra(1.1f, () => Hediye("Doughnut", 30))); break;
                // The argument is the gap between 6.2 s and Kalan, so if SureEkle adds its
                // argument the timer is left at 6.2 s; kilpayi and boom do the same with 2.55 s
                // and 1.9 s.
                case "fps": sure = 4.5f; bc.SureEkle(6.2f - bc.Kalan); break;
                case "muz": Kam("on", 5f, 1.4f, 0f, 54f); sure = 5.5f; bc.SureEkle(40f); muzaGit = true; StartCoroutine(Sonra(0.3f, () => Hediye("Rosa", 10))); break;
                case "saplak": Kam("yan", 3.6f, 1.1f, 0.4f, 50f); sure = 4f; bc.SureEkle(40f); StartCoroutine(Sonra(1f, () => Hediye("Rose", 1))); break;
                case "ters": Kam("on", 4.2f, 1.35f, 0f, 52f); sure = 5.5f; bc.SureEkle(40f); zigzag = true; StartCoroutine(Sonra(0.3f, () => Hediye("Hand Heart", 100))); break;
                case "buz": Kam("on", 5.5f, 1.4f, 0f, 44f); sure = 5.5f; bc.SureEkle(40f); zigzag = true; StartCoroutine(Sonra(0.3f, () => Hediye("G.O.A.T. Busker", 20))); break;
                case "kilpayi":
                    Kam("arka", 5f, 1.7f, 0f, 50f); bakIleri = 6f; sure = 5f;
                    // Places the runner at x 0, 15 units short of Z0 + Uzunluk, facing +z, and
                    // realigns the third-person camera to match.
                    pc.Isinla(new Vector3(0f, 0.1f, lvl.Z0 + lvl.Uzunluk - 15f), Quaternion.identity);
                    ThirdPersonCamera.I.Hizala(Quaternion.identity);
                    gm.Baslat(); bc.SureEkle(2.55f - bc.Kalan);
                    break;
                case "boom":
                    Kam("yan", 4.6f, 1.2f, 1.2f, 46f); sure = 5f;
                    gm.Baslat(); bc.SureEkle(1.9f - bc.Kalan);
                    break;
                case "ekran":
                    sure = 7f;
                    bc.SureEkle(40f);
                    StartCoroutine(Sonra(0.8f, () => Hediye("Rose", 1)));
                    StartCoroutine(Sonra(2.6f, () => Hediye("Rosa", 10)));
                    StartCoroutine(Sonra(4.6f, () => Hediye("Money Gun", 500)));
                    break;
            }
            gm.Baslat();
            // Seeds forward input before the first Girdi call, which replaces it every frame.
            PlatformInputManager.I.zorlaHareket = new Vector2(0f, 1f);
            // Every frame now advances game time by exactly 1/60 s however long rendering and
            // saving take, so the JPG sequence plays back in real time at 60 fps.
            Time.captureDeltaTime = 1f / 60f;
            Camera cam = Camera.main;
            RenderTexture rt = null;
            Texture2D tx;
            // Ekran görünümü dışında kamera 1080x1920'lik bir hedefe çizilir.
            if (!ekran)
            {
                // Portrait target with a 24-bit depth buffer and 4x MSAA; the camera draws into it
                // instead of the screen, so the window size does not affect the output.
                rt = new RenderTexture(1080, 1920, 24, RenderTextureFormat.ARGB32, RenderTextureReadWrite.sRGB);
                rt.antiAliasing = 4; rt.Create(); cam.targetTexture = rt;
                tx = new Texture2D(1080, 1920, TextureFormat.RGB24, false);
            }
            else tx = null;

            // For example, 4.5 s gives 270 frames and 5.5 s gives 330.
            int kare = Mathf.RoundToInt(sure * 60f);
            for (int k = 0; k < kare; k++)
            {
                // k/60 is the game time of frame k under the fixed step and sets the zigzag phase.
                Girdi(k / 60f);
                // Pixels are read only after the frame has finished rendering.
                yield return new WaitForEndOfFrame();
                byte[] jpg;
                if (!ekran)
                {
                    // The previous active render texture is put back after ReadPixels so later
                    // rendering is not left pointing at rt.
                    RenderTexture onceki = RenderTexture.active;
                    RenderTexture.active = rt;
                    tx.ReadPixels(new Rect(0, 0, 1080, 1920), 0, 0);
                    tx.Apply(false);
                    RenderTexture.active = onceki;
                    jpg = tx.EncodeToJPG(94);
                }
                else
                {
                    Texture2D ekranGoruntusu = ScreenCapture.CaptureScreenshotAsTexture();
                    jpg = ekranGoruntusu.EncodeToJPG(94);
                    // The screenshot texture is new each frame and is destroyed right after
                    // encoding so it is not kept.
                    Destroy(ekranGoruntusu);
                }
                // Five-digit padding, as in k_00042.jpg, keeps name order equal to frame order up
                // to 99999 frames.
                System.IO.File.WriteAllBytes(System.IO.Path.Combine(klasor, "k_" + k.ToString("00000") + ".jpg"), jpg);
            }
            // Setting the value back to 0 returns Unity to normal variable time steps before
            // quitting.
            Time.captureDeltaTime = 0f;
            Application.Quit();
        }

        /// <summary>
        /// Uses scaled WaitForSeconds, unlike the real-time waits in Start.
        /// </summary>
        static IEnumerator Sonra(float sn, System.Action a) { yield return new WaitForSeconds(sn); a.Invoke(); }

        static void Hediye(string ad, int jeton)
        {
            // Every gift comes from a viewer named "Deneme", and jeton is passed as the last
            // argument.
            Hediyeler.Hediye(new Izleyici { ad = "Deneme" }, ad, 0, 1, jeton);
        }

        /// <summary>
        /// Argument order is mode, distance, height, side offset, field of view.
        /// </summary>
        void Kam(string m, float u, float h, float y, float f) { mod = m; uzak = u; yuk = h; yan = y; fov = f; }

        // Otomatik koşu girdisi: düz ileri, zikzak ya da en yakın Muz'a doğru.
        void Girdi(float t)
        {
            PlatformInputManager pi = PlatformInputManager.I; Camera cam = Camera.main;
            if (pi == null || cam == null) return;
            Vector2 yon = dunyaGirdi;
            // Sine steering with a period of 2π/3.2, about 1.96 s, and a sideways peak of 0.9; a
            // vector like (0.9, 1) is normalized further down.
            if (zigzag) yon = new Vector2(Mathf.Sin(t * 3.2f) * 0.9f, 1f);
            // Muz sahnesi: koşucunun önündeki en yakın Muz'a yönel
            if (muzaGit && PlayerController.I)
            {
                Vector3 kosucu = PlayerController.I.transform.position;
                // The nearest Muz is chosen by squared distance; 1e9 means no match yet.
                Muz enYakin = null; float enk = 1e9f;
                foreach (Muz m in FindObjectsByType<Muz>(FindObjectsSortMode.None))
                {
                    Vector3 mp = m.transform.position;
                    if (mp.y > 1.5f || mp.z < kosucu.z + 0.5f) continue; // yüksekteki ya da geride kalan Muz sayılmaz
                    float d2 = (mp - kosucu).sqrMagnitude;
                    if (d2 < enk) { enk = d2; enYakin = m; }
                }
                // Steers 0.8 per unit of x gap, clamped to ±1: a gap of 0.5 gives 0.4 and a gap of
                // 2 gives 1. With no qualifying Muz, the straight or zigzag direction stands.
                if (enYakin) yon = new Vector2(Mathf.Clamp((enYakin.transform.position.x - kosucu.x) * 0.8f, -1f, 1f), 1f);
            }
            // Yön dünyaya göredir; kameranın önüne göre girdiye çevrilir.
            Vector3 ileri = Vector3.ProjectOnPlane(cam.transform.forward, Vector3.up).normalized;
            // With the front camera looking along −z, ileri is (0,0,−1) and sag is (−1,0,0), so
            // world forward (0,1) becomes input (0,−1).
            Vector3 sag = Vector3.Cross(Vector3.up, ileri);
            Vector3 dunya = new Vector3(yon.x, 0f, yon.y);
            Vector2 vektor = new Vector2(Vector3.Dot(dunya, sag), Vector3.Dot(dunya, ileri));
            // Caps the input length at 1 and leaves shorter vectors unchanged.
            if (vektor.sqrMagnitude > 1f) vektor.Normalize();
            pi.zorlaHareket = vektor;
        }

        /// <summary>
        /// DefaultExecutionOrder 10000 runs this after the LateUpdate of scripts with lower order
        /// values, so the camera pose set here is the last one applied.
        /// </summary>
        void LateUpdate()
        {
            if (mod == "" || PlayerController.I == null) return;
            Camera cam = Camera.main;
            if (!cam) return;
            PlayerController p = PlayerController.I;
            Vector3 m = p.Merkez;
            Vector3 konum;
            // "on" sits ahead on +z with x pulled toward the centre by 0.6, and "arka" sits behind
            // with a factor of 0.5. Any other mode is a side view offset by uzak in x and yan in
            // z. For example, Merkez (1, y, 10) with uzak 5.2 in "on" gives x 0.6 and z 15.2.
            if (mod == "on")
                konum = new Vector3(m.x * 0.6f, p.transform.position.y + yuk, m.z + uzak);
            else if (mod == "arka")
                konum = new Vector3(m.x * 0.5f, p.transform.position.y + yuk, m.z - uzak);
            else
                konum = new Vector3(m.x + uzak, p.transform.position.y + yuk, m.z + yan);
            // While Baygin is set, the camera stays at least 0.4 above Merkez.
            if (p.Baygin) konum.y = Mathf.Max(konum.y, m.y + 0.4f);
            // Koşucu takip: yumuşak SmoothDamp
            anlik = ilk ? konum : Vector3.SmoothDamp(anlik, konum, ref hiz, 0.12f, Mathf.Infinity, Time.deltaTime);
            ilk = false;
            cam.transform.position = anlik;
            // bakIleri shifts the target along +z; kilpayi sets it to 6 to look ahead of the
            // runner.
            cam.transform.rotation = Quaternion.LookRotation(m + Vector3.up * bakYuk + Vector3.forward * bakIleri - anlik, Vector3.up);
            cam.fieldOfView = fov;
        }
    }
}
