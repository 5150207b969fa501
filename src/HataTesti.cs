/*
 * An end-to-end test harness that activates only when the process is started with a -hatatesti
 * argument followed by a folder; it then drives the game through a fixed script, writes a text
 * report into that folder and quits. Kur creates a persistent object carrying the component, and
 * OnEnable hooks Unity's log so each distinct error, assert or exception becomes a report entry.
 * Start runs the phases in order and sets the shared asama field before each one, so every entry
 * names the phase it came from. While Start runs, Surus steers the player with forced inputs, and
 * Update samples frame rate, watches for NaN or fallen positions and flags a stalled player.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ObneRex
{
    /// <summary>
    /// Uçtan uca hata avcısı. Komut satırında -hatatesti <klasor> ile açılınca
    /// otomatik çalışır. Oyunu her moda, her seviyeye, her hediyeye sürer; hata
    /// sayar, takılmayı ve boş hediyeyi yakalar, rapor yazar. Normal oyunda
    /// etkisizdir.
    /// </summary>
    public class HataTesti : MonoBehaviour
    {
        /// <summary>
        /// Report lines accumulate here in order; the header with totals is inserted at the front
        /// only at the very end, just before the file is written.
        /// </summary>
        readonly StringBuilder rap = new StringBuilder();
        /// <summary>
        /// hata rises on every Hata call, while uyari rises only for warnings that pass the
        /// duplicate check in Uyari.
        /// </summary>
        int hata, uyari;
        string asama = "baslangic";
        /// <summary>
        /// Duplicate filter shared by Log and Uyari: Log keys are log type plus message, Uyari keys
        /// are phase plus text, so the same warning can be reported once in each phase.
        /// </summary>
        readonly HashSet<string> gorulen = new HashSet<string>();

        /// <summary>
        /// Unity calls this once after the first scene has loaded, with no object needing to exist
        /// beforehand.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        static void Kur()
        {
            // Without the flag nothing is created, so an ordinary run never gets the component,
            // its log hook or its coroutines.
            if (OtoDeneme.Arg("-hatatesti") == null) return;
            var go = new GameObject("HataTesti");
            // Keeping the object across scene loads keeps the Start and Surus coroutines and the
            // log subscription alive through level changes.
            DontDestroyOnLoad(go);
            go.AddComponent<HataTesti>();
        }

        /// <summary>
        /// Subscribing and unsubscribing in the enable/disable pair keeps the handler from staying
        /// attached after the component is disabled or destroyed.
        /// </summary>
        void OnEnable() { Application.logMessageReceived += Log; }
        void OnDisable() { Application.logMessageReceived -= Log; }

        void Log(string m, string st, LogType t)
        {
            // Plain logs and warnings are ignored; Error, Assert and Exception entries become
            // report errors.
            if (t == LogType.Log || t == LogType.Warning) return;
            string anahtar = t.ToString() + m;
            // The key leaves out the stack trace, so the same message raised from different call
            // sites is recorded only once.
            if (!gorulen.Add(anahtar)) return;
            // Each stack-trace line is indented by six spaces under the message; a null trace
            // becomes an empty string.
            Hata(t + ": " + m + "\n      " + (st ?? "").Replace("\n", "\n      ").TrimEnd());
        }

        /// <summary>
        /// Hata itself does no deduplication; only entries arriving through Log are filtered before
        /// reaching it.
        /// </summary>
        void Hata(string s)
        {
            hata++;
            rap.AppendLine("HATA [" + asama + "] " + s);
        }

        void Uyari(string s)
        {
            if (!gorulen.Add(asama + s)) return;
            uyari++;
            rap.AppendLine("UYARI [" + asama + "] " + s);
        }

        /// <summary>
        /// Informational lines carry the phase tag but change neither counter.
        /// </summary>
        void Not(string s) { rap.AppendLine("     [" + asama + "] " + s); }

        void Update()
        {
            // FPS izi
            float dt = Time.unscaledDeltaTime;
            // Frames from the first six real seconds are skipped, and the dt > 0 test avoids
            // dividing by zero.
            if (dt > 0 && Time.realtimeSinceStartup > 6f)
            {
                // For example dt 0.04 gives 25 fps and is not reported, while dt 0.06 gives about
                // 16.7 and is warned as "dusuk fps 17"; the rounded value is part of the text, so
                // different values are not collapsed by the duplicate filter.
                float f = 1f / dt;
                fpsMin = Mathf.Min(fpsMin, f);
                fpsTop += f; fpsN++;
                if (f < 20f) Uyari("dusuk fps " + f.ToString("0") + " (seviye " + (GameManager.I ? GameManager.I.Seviye : 0) + ")");
            }

            // oyuncu dünyanın DIŞINA DÜŞÜYOR mu?
            var p = PlayerController.I;
            // Returning here also skips the stall check for this frame.
            if (p == null) return;
            Vector3 ayak = p.transform.position;
            Vector3 m = p.Merkez;
            // A NaN in any component makes the sum NaN, so one test covers all three axes.
            if (float.IsNaN(ayak.x + ayak.y + ayak.z) || float.IsNaN(m.x + m.y + m.z))
                Hata("oyuncu konumu NaN");
            if (m.y < -40f)
                Hata("oyuncu dunyadan dustu y=" + m.y.ToString("0") + " seviye " + GameManager.I.Seviye);
            var kam = Camera.main;
            if (kam && float.IsNaN(kam.transform.position.x)) Hata("kamera NaN");
            // The bomb is only checked while it is not held (Elde false).
            if (BombController.I && !BombController.I.Elde && BombController.I.transform.position.y < -40f)
                Hata("bomba dunyadan dustu");

            // yürüyemiyor/takıldı mı
            if (yurut && GameManager.I.Durum == OyunDurumu.Kosuyor && !p.Baygin)
            {
                // Stall tracking runs only while yurut is set, the game state is Kosuyor and the
                // player is not Baygin; otherwise the baseline follows the player each frame.
                // Progress must exceed the baseline by 0.5: with sonZ 10, z 10.4 keeps the timer
                // running and z 10.6 resets it.
                if (ayak.z > sonZ + 0.5f) { sonZ = ayak.z; takilT = 0f; }
                else
                {
                    // Scaled delta time is used, so slowed or paused game time stretches the five
                    // seconds.
                    takilT += Time.deltaTime;
                    if (takilT > 5f)
                    {
                        var b = BombController.I;
                        Uyari("oyuncu 5 sn ilerleyemedi z=" + ayak.z.ToString("0.0") + " x=" + ayak.x.ToString("0.0")
                            + " seviye " + GameManager.I.Seviye + " bomba "
                            + (b.Elde ? "elde" : "yerde " + b.transform.position.ToString("0.0"))
                            + " v=" + p.Hiz.magnitude.ToString("0.0") + " yerde=" + p.Yerde + " sersem=" + p.Sersem
                            + " tutus=" + p.zeminTutusu.ToString("0.00") + " girdi=" + (PlatformInputManager.I.zorlaHareket ?? Vector2.zero)
                            + " resim t" + resimN);
                        // At most 12 screenshots are taken, named takil_0 to takil_11; the message
                        // shows the index before it is incremented.
                        if (resimN < 12) ScreenCapture.CaptureScreenshot(System.IO.Path.Combine(klasorA, "takil_" + (resimN++) + ".png"));
                        // Setting the timer to -5 means a continued stall is reported again only
                        // after ten more seconds.
                        takilT = -5f;
                    }
                }
            }
            else { sonZ = ayak.z; takilT = 0f; }
        }

        // -------------------------------------------------- senaryo

        string klasorA;
        int resimN;
        float fpsTop;
        int fpsN;
        /// <summary>
        /// takilT is the seconds spent without forward progress; sonZ is the z position last
        /// counted as progress.
        /// </summary>
        float takilT, sonZ;
        /// <summary>
        /// Start sets yurut once before the action phase; it gates only the stall check, not the
        /// steering.
        /// </summary>
        bool yurut;
        /// <summary>
        /// Starting at 999 lets the first sample replace it; if no sample was ever taken the report
        /// shows 999.
        /// </summary>
        float fpsMin = 999f;

        /// <summary>
        /// Unity runs Start as a coroutine, so each yield spreads the phases across frames.
        /// </summary>
        IEnumerator Start()
        {
            string[] a = Environment.GetCommandLineArgs();
            int i = Array.IndexOf(a, "-hatatesti");
            // The folder is the argument directly after the flag; it is kept in klasorA for the
            // screenshots taken by Update and the bomb phase.
            string klasor = a[i + 1];
            klasorA = klasor;
            Directory.CreateDirectory(klasor);
            string dosya = Path.Combine(klasor, "hatatesti.txt");
            var s = GameSettings.Aktif;
            s.demoIzleyici = false;   // eylemler klavyeden gelsin

            // t0 is real time, so the duration in the header is not affected by time scale.
            float t0 = Time.realtimeSinceStartup;
            yield return new WaitForSecondsRealtime(2f);

            // ---------- sesler varlığı ----------
            asama = "acilis";
            if (Ayarlar.I == null) Hata("Ayarlar yok");
            if (GameManager.I == null) Hata("GameManager yok");
            if (LevelGenerator.I == null) Hata("LevelGenerator yok");
            // Each key must return a clip from Ses.Klip; a clip shorter than five milliseconds is
            // reported as empty.
            string[] sesler = {"saplak", "darbe", "dusus", "zipla", "kay", "whoosh", "patlama", "dusur",
                "al", "tik", "boing", "kalkan", "buz", "seviye", "win", "bip", "bipSon", "kalp", "sisir", "ters", "muz"};
            foreach (string anahtar in sesler)
            {
                var k = Ses.Klip(anahtar);
                if (k == null) Hata("ses yok: " + anahtar);
                else if (k.length < 0.005f) Hata("ses bos: " + anahtar);
            }
            if (Resources.Load<AudioClip>("Muzik/dongu") == null) Hata("muzik dosyasi yok");
            Ayarlar.I.Hazirim();
            yield return new WaitForSeconds(1f);

            // ---------- temel unsurlar ----------
            var gm = GameManager.I;
            var bomba = BombController.I;
            var ev = EventDispatcher.I;
            var p = PlayerController.I;
            var pi = PlatformInputManager.I;
            // The viewer name mixes non-ASCII letters and an emoji to exercise text handling.
            var izl = new Izleyici { ad = "Test İzleyici 🎉" };
            // This baseline count of transforms is compared with a second count in the final phase
            // to spot growth.
            int nesne0 = FindObjectsByType<Transform>(FindObjectsSortMode.None).Length;
            Not("baslangic nesne sayisi " + nesne0);

            // ---------- her eylem × FPS/TPS ----------
            yurut = true;
            // Surus is started once and never stopped, so it keeps steering through every later
            // phase until quit.
            StartCoroutine(Surus());
            // The full action list runs twice, first with the first-person camera, then
            // third-person.
            foreach (bool fps in new[] { true, false })
            {
                s.fpsKamera = fps;
                foreach (Eylem e in Enum.GetValues(typeof(Eylem)))
                {
                    if (e == Eylem.Yok) continue;
                    asama = "eylem " + e + (fps ? " FPS" : " TPS");
                    // Whenever Kalan is below 25 the bomb gets SureEkle(40), so the timer does not
                    // run out during the action list.
                    if (bomba.Kalan < 25f) bomba.SureEkle(40f);
                    // Cark gets seven seconds and every other action 2.2; Bekle counts scaled
                    // time, so time effects stretch these waits.
                    if (e == Eylem.Cark) { ev.Ekle(e, izl, 1, false); yield return Bekle(7f); }
                    else { ev.Ekle(e, izl, 1, false); yield return Bekle(2.2f); }
                    // A state of Kosuyor or numeric 0 is accepted; anything else after an action
                    // is a warning.
                    if (gm.Durum != OyunDurumu.Kosuyor && (int)gm.Durum != 0)
                        Uyari("eylemden sonra durum " + gm.Durum);
                }
                // tüm etkiler geçsin
                yield return Bekle(6f);
                asama = "etkiler bitti" + (fps ? " FPS" : " TPS");
                // After six more seconds, reversed controls or reduced grip still being active
                // count as a lingering effect.
                if (p.Sersem) Uyari("ters kontrol 6 sn sonra hala acik");
                if (p.zeminTutusu < 0.9f) Uyari("buz pisti etkisi bitmedi tutus=" + p.zeminTutusu);
            }
            s.fpsKamera = true;
            asama = "hediye yagmuru";

            // ---------- hediye yağmuru (gerçek adlar) ----------
            string[] adlar = { "Rose", "Rosa", "Friendship Necklace", "Tiny Diny", "G.O.A.T. Busker", "Doughnut",
                "Hat and Mustache", "Hand Heart", "Money Gun", "Money Rain", "GG", "Perfume", "Universe", "", null, "ÇĞÜŞİÖ ✨" };
            // Eighty gifts in total, with names drawn from the list, which also holds an empty
            // string and a null.
            for (int k = 0; k < 80; k++)
            {
                if (bomba.Kalan < 25f) bomba.SureEkle(40f);
                string ad = adlar[UnityEngine.Random.Range(0, adlar.Length)];
                // k divisible by 7 (0, 7, 14, 35…) gives a 60-character name; other multiples of 5
                // (5, 10, 20…) give an empty name; the rest get "izleyici" plus k.
                var iz = new Izleyici { ad = (k % 7 == 0) ? new string('W', 60) : (k % 5 == 0 ? "" : "izleyici" + k) };
                // Integer Random.Range excludes its upper bound, so the counts are 1 to 10 and the
                // last argument is 0 one time in three, otherwise 1 to 29999.
                try { Hediyeler.Hediye(iz, ad, UnityEngine.Random.Range(0, 9000), UnityEngine.Random.Range(1, 11),
                    UnityEngine.Random.Range(0, 3) == 0 ? 0 : UnityEngine.Random.Range(1, 30000)); }
                catch (Exception e) { Hata("Hediye(" + ad + ") istisna: " + e); }
                // Gifts arrive 0.05 to 0.35 seconds apart in scaled time.
                yield return new WaitForSeconds(UnityEngine.Random.Range(0.05f, 0.35f));
            }
            yield return Bekle(15f);

            // ---------- sunucu mesajları ----------
            asama = "sunucu mesajlari";
            // Valid messages are mixed with nulls, missing fields, wrong types, unknown actions,
            // non-JSON text and an oversized name.
            string[] mesajlar = {
                "{\"type\":\"gift\",\"user\":{\"name\":\"ali\",\"avatar\":\"\"},\"giftName\":\"Rose\",\"giftId\":5655,\"count\":3,\"diamonds\":1}",
                "{\"type\":\"gift\",\"user\":null,\"giftName\":null}",
                "{\"type\":\"gift\"}",
                "{\"type\":\"chat\",\"user\":{\"name\":\"x\"},\"comment\":\"selam\"}",
                "{\"type\":\"like\",\"likeCount\":15}",
                "{\"type\":\"member\"}", "{\"type\":\"follow\"}", "{\"type\":\"share\"}",
                "{\"type\":\"status\",\"ok\":true,\"durum\":\"bagli\",\"text\":\"Bağlı\"}",
                "{\"type\":\"lisans\",\"demo\":false,\"kullanici\":\"deneme\"}",
                "{\"type\":\"ayarlar\",\"ayarlar\":{\"hediyeler\":[{\"hediye\":\"Rose\",\"aksiyon\":\"saplak\"},{\"hediye\":\"Universe\",\"aksiyon\":\"cark\"},{\"hediye\":\"X\",\"aksiyon\":\"olmayan\"}],\"bilinmeyenHediye\":\"saplak\",\"eylemler\":\"acik\"}}",
                "{\"type\":\"ayarlar\",\"ayarlar\":null}",
                "{\"type\":\"giftlist\",\"gifts\":[{\"giftName\":\"Rose\",\"giftImage\":\"\"}]}",
                "{\"type\":\"giftlist\",\"gifts\":\"x\"}",
                "", "nul", "{", "[1,2]", "{\"type\":5}",
                "{\"type\":\"gift\",\"count\":\"abc\",\"diamonds\":-5,\"giftName\":\"Rose\",\"user\":{\"name\":\"" + new string('ğ', 300) + "\"}}",
            };
            // Each message is handled in its own try, so one exception is reported and the rest
            // still run; the report shows at most the first 40 characters.
            foreach (string m in mesajlar)
            {
                try { Baglanti.I.Isle(m); }
                catch (Exception e) { Hata("Isle istisna (" + (m.Length > 40 ? m.Substring(0, 40) : m) + "): " + e.GetType().Name + " " + e.Message); }
                yield return new WaitForSeconds(0.2f);
            }
            // Sends an empty hediyeler list after the ayarlar messages above. An exception is
            // reported like theirs.
            try { Baglanti.I.Isle("{\"type\":\"ayarlar\",\"ayarlar\":{\"hediyeler\":[]}}"); }
            catch (Exception e) { Hata("Isle istisna (bos hediyeler): " + e.GetType().Name + " " + e.Message); }
            yield return Bekle(8f);

            // ---------- TÜM seviyeler sırayla ----------
            asama = "seviyeler";
            // Every level from 1 through SON_SEVIYE inclusive is started and checked after 0.35
            // seconds.
            for (int sv = 1; sv <= GameManager.SON_SEVIYE; sv++)
            {
                asama = "seviye " + sv;
                gm.SeviyeBasla(sv);
                yield return new WaitForSeconds(0.35f);
                var gen = LevelGenerator.I;
                if (gm.Seviye != sv) Hata("SeviyeBasla(" + sv + ") sonrasi seviye " + gm.Seviye);
                // A generator with no child objects counts as a level that was not built; the next
                // check casts a ray 1.5 units above the feet downward for four units to find
                // ground.
                if (gen.transform.childCount == 0) Hata("seviye kurulmadi");
                // oyuncu zemine oturmuş olmalı
                if (!Physics.Raycast(p.transform.position + Vector3.up * 1.5f, Vector3.down, 4f, ~0, QueryTriggerInteraction.Ignore))
                    Hata("baslangicta ayak altinda zemin yok");
                // A track shorter than 30 units is only a warning, while a missing finish gate is
                // an error.
                if (gen.Uzunluk < 30f) Uyari("pist kisa " + gen.Uzunluk);
                if (FindAnyObjectByType<FinishGate>() == null) Hata("bitis kapisi yok");
            }

            // ---------- seviye 1'de ~30 sn koş (engeller, sersem yaratıkları) ----------
            asama = "kosu";
            gm.SeviyeBasla(1);
            yield return new WaitForSeconds(0.5f);
            gm.Baslat();
            float k0 = Time.time;
            int sev0 = gm.Seviye;
            // Runs level 1 for 30 seconds of scaled time, topping up the bomb whenever it falls
            // below 20.
            while (Time.time - k0 < 30f)
            {
                if (bomba.Kalan < 20f) bomba.SureEkle(40f);
                yield return null;
            }
            Not("30 sn kosuda seviye " + sev0 + " -> " + gm.Seviye);
            if (gm.Seviye == sev0) Uyari("30 sn kosuda hic seviye gecilemedi");

            // ---------- her checkpoint'te bomba patlat ----------
            foreach (int cp in new[] { 1, 7, 25, 50, 75, 100 })
            {
                asama = "patlama seviye " + cp;
                gm.SeviyeBasla(cp);
                yield return new WaitForSeconds(0.5f);
                gm.Baslat();
                // The argument is 1 − Kalan, for example −36 when Kalan is 37, so if SureEkle adds
                // its argument the timer is left near one second.
                bomba.SureEkle(1f - bomba.Kalan);
                float pt = Time.time;
                bool patladi = false;
                // Waits up to twelve seconds; patladi latches once Patladi is seen, and the loop
                // ends early when the state returns to Kosuyor or 0 after that.
                while (Time.time - pt < 12f)
                {
                    if (gm.Durum == OyunDurumu.Patladi) patladi = true;
                    if (patladi && (gm.Durum == OyunDurumu.Kosuyor || (int)gm.Durum == 0)) break;
                    yield return null;
                }
                if (!patladi) Hata("bomba patlamadi");
                else if (gm.Durum != OyunDurumu.Kosuyor && (int)gm.Durum != 0)
                    Hata("patlamadan 12 sn sonra oyun donmedi, durum " + gm.Durum);
                // Changes of level, a bomb not in hand or under five seconds left after the
                // explosion are warnings, not errors.
                if (gm.Seviye != cp) Uyari("patlama sonrasi seviye " + cp + " -> " + gm.Seviye + " (checkpoint)");
                if (!bomba.Elde) Uyari("patlama sonrasi bomba elde degil");
                if (bomba.Kalan < 5f) Uyari("patlama sonrasi sure " + bomba.Kalan.ToString("0.0"));
            }

            // ---------- bomba düştür + Super Tokat topla ----------
            asama = "bomba dus / al";
            gm.Baslat();
            bomba.SureEkle(40f);
            // bombaDussun is not reset afterwards, so it stays on for the remaining phases.
            s.bombaDussun = true;
            ev.Ekle(Eylem.SuperTokat, izl, 1, false);
            yield return Bekle(8f);
            if (!bomba.Elde)
            {
                Uyari("super tokattan 8 sn sonra bomba hala yerde, bomba " + bomba.transform.position.ToString("0.0") + " oyuncu " + p.transform.position.ToString("0.0"));
                ScreenCapture.CaptureScreenshot(Path.Combine(klasorA, "bomba.png"));
            }

            // ---------- win ----------
            asama = "win";
            int wBaslangic = gm.Win;
            for (int i2 = 0; i2 < 3; i2++) { ev.Ekle(Eylem.Win50, izl, 1, false); yield return Bekle(1.5f); }
            // Three Win50 actions are expected to add exactly 150, for example 20 becoming 170.
            if (gm.Win != wBaslangic + 150) Uyari("3x +50 sonrasi win " + wBaslangic + " -> " + gm.Win);
            ev.Ekle(Eylem.WinSil, izl, 1, false); yield return Bekle(1.5f);
            // After WinSil the counter must be exactly zero.
            if (gm.Win != 0) Hata("WinSil sonrasi win " + gm.Win);

            // ---------- menü aç/kapa (oyun çalışırken) ----------
            asama = "menu";
            Ayarlar.I.MenuGoster(true);
            // The menu waits use real time so they elapse even if the menu changes the time scale.
            yield return new WaitForSecondsRealtime(0.8f);
            Ayarlar.I.MenuGoster(false);
            yield return new WaitForSecondsRealtime(0.5f);
            if (Ayarlar.I.Acik) Hata("menu kapanmadi");

            // ---------- çözünürlük / yön değişimi (oyun çalışırken) ----------
            asama = "yon degisimi";
            // The window is switched to landscape, the menu opened and closed, then switched to
            // portrait, all while the game runs.
            Screen.SetResolution(960, 540, false);
            yield return new WaitForSecondsRealtime(1.5f);
            Ayarlar.I.MenuGoster(true);
            yield return new WaitForSecondsRealtime(0.6f);
            Ayarlar.I.MenuGoster(false);
            Screen.SetResolution(540, 960, false);
            yield return new WaitForSecondsRealtime(1.5f);

            // ---------- büyüyormuş mu (sürede 2x nesne = sızıntı) ----------
            asama = "sizinti";
            gm.SeviyeBasla(1);
            yield return new WaitForSeconds(15f);
            int nesne1 = FindObjectsByType<Transform>(FindObjectsSortMode.None).Length;
            Not("bitis nesne sayisi " + nesne1 + " (baslangic " + nesne0 + ")");
            // For example a start of 1000 objects warns only above 1700 (1000 × 1.5 + 200).
            if (nesne1 > nesne0 * 1.5f + 200) Uyari("nesne sayisi buyudu " + nesne0 + " -> " + nesne1);
            // GC.GetTotalMemory counts only the managed heap, shown here in megabytes.
            Not("bellek (MB) " + (GC.GetTotalMemory(false) / 1048576f).ToString("0")
                + ", fps ort " + (fpsN > 0 ? fpsTop / fpsN : 0f).ToString("0") + " min " + fpsMin.ToString("0"));

            asama = "son";
            // The header with duration and totals goes in front of all collected lines.
            rap.Insert(0, "KAOS KOSUCUSU HATA TESTI 1.0.16  sure " + (Time.realtimeSinceStartup - t0).ToString("0")
                + " sn  HATA " + hata + "  UYARI " + uyari + "\n");
            File.WriteAllText(dosya, rap.ToString());
            // Application.Quit has no effect inside the editor, so the run only ends by itself in
            // a player build.
            Application.Quit();
        }

        /// <summary>
        /// Bekle sums scaled delta time, so time during a pause does not count toward the wait.
        /// </summary>
        IEnumerator Bekle(float sn)
        {
            float t = 0;
            while (t < sn) { t += Time.deltaTime; yield return null; }
        }

        /// <summary>
        /// Steering loop that turns obstacle rays into forced jump, slide and movement inputs on
        /// PlatformInputManager every frame.
        /// </summary>
        IEnumerator Surus()
        {
            var pi = PlatformInputManager.I;
            var p = PlayerController.I;
            float zipZaman = 0f, xHedef = 0f;
            while (true)
            {
                yield return null;
                // Frames are skipped while either instance is missing or the menu is open.
                if (pi == null || p == null) continue;
                if (Ayarlar.I.Acik) continue;
                Vector3 ayak = p.transform.position;
                // The default target is six units straight ahead; a loose bomb replaces it so the
                // player runs to pick it up.
                Vector3 hedef = ayak + Vector3.forward * 6f;
                if (BombController.I && !BombController.I.Elde) hedef = BombController.I.transform.position;
                // The low ray at 0.35 and the high ray at 1.5 reach 1.8 units forward; hits on the
                // player's own colliders are ignored.
                bool altEngel = Physics.Raycast(ayak + Vector3.up * 0.35f, Vector3.forward, out var altHit, 1.8f, ~0, QueryTriggerInteraction.Ignore)
                    && !altHit.collider.GetComponentInParent<PlayerController>();
                bool ustEngel = Physics.Raycast(ayak + Vector3.up * 1.5f, Vector3.forward, out var ustHit, 1.8f, ~0, QueryTriggerInteraction.Ignore)
                    && !ustHit.collider.GetComponentInParent<PlayerController>();
                // önde boşluk mu (uçurum)
                bool bosluk = !Physics.Raycast(ayak + Vector3.up * 0.5f + Vector3.forward * 0.9f, Vector3.down, 2.5f, ~0, QueryTriggerInteraction.Ignore);

                // zipZaman is a shared cooldown: jumps set it to 0.5 seconds and slides to 0.8. A
                // low obstacle alone means jump, a high one alone means slide, a missing floor
                // ahead while grounded means jump, and both blocked means picking a new lane.
                zipZaman -= Time.deltaTime;
                if (altEngel && !ustEngel && zipZaman <= 0f) { pi.zorlaZipla = true; zipZaman = 0.5f; }
                else if (!altEngel && ustEngel && zipZaman <= 0f) { pi.zorlaKay = true; zipZaman = 0.8f; }
                else if (bosluk && zipZaman <= 0f && p.Yerde) { pi.zorlaZipla = true; zipZaman = 0.5f; }
                else if (altEngel && ustEngel)
                {
                    // ikisi de dolu: EN UZAK yön.
                    float best = 0f, bx = ayak.x;
                    // Seventeen lanes from −4 to 4 are probed at height 0.8 for six units; the
                    // farthest free distance wins and ties go to the lane nearest the player. With
                    // the player at x 0.2 and only −1 and 2 clear, −1 is chosen because it is 1.2
                    // away rather than 1.8.
                    for (float x = -4f; x <= 4f; x += 0.5f)
                    {
                        float d = Physics.Raycast(new Vector3(x, ayak.y + 0.8f, ayak.z), Vector3.forward, out var hh, 6f,
                            ~0, QueryTriggerInteraction.Ignore) ? hh.distance : 6f;
                        if (d > best + 0.01f || (Mathf.Abs(d - best) < 0.01f && Mathf.Abs(x - ayak.x) < Mathf.Abs(bx - ayak.x)))
                        { best = d; bx = x; }
                    }
                    xHedef = bx;
                }
                // Lane choice is applied only while the bomb is held; when it is loose the target
                // stays on the bomb.
                if (BombController.I && BombController.I.Elde) hedef.x = Mathf.Clamp(xHedef, -4f, 4f);
                // Once the player is in the lane and both rays are clear, the lane target drifts
                // back toward 0 at one unit per second.
                if (!altEngel && !ustEngel && Mathf.Abs(ayak.x - xHedef) < 0.3f) xHedef = Mathf.MoveTowards(xHedef, 0f, Time.deltaTime);

                Vector3 f = hedef - ayak; f.y = 0;
                // A near-zero direction is replaced by straight ahead so normalizing never
                // produces NaN.
                if (f.sqrMagnitude < 0.01f) f = Vector3.forward;
                var kam = Camera.main;
                if (kam)
                {
                    // The world direction becomes camera-relative stick input: camera forward is
                    // flattened onto the ground and right is up × forward. With the camera facing
                    // +z and f at 45° to the right, v is about (0.71, 0.71).
                    Vector3 kamIleri = Vector3.ProjectOnPlane(kam.transform.forward, Vector3.up).normalized;
                    Vector3 kamSag = Vector3.Cross(Vector3.up, kamIleri);
                    f.Normalize();
                    var v = new Vector2(Vector3.Dot(f, kamSag), Vector3.Dot(f, kamIleri));
                    // When Sersem is set the controls are reversed, so the input is negated to
                    // keep the player moving toward the target.
                    if (p.Sersem) v = -v;
                    pi.zorlaHareket = v;
                }
            }
        }
    }
}
