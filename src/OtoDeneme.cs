/*
 * Runs scripted capture and measurement sessions chosen by command-line flags, plus keyboard
 * shortcuts during play. Start starts one coroutine for each flag that has a following argument.
 * Each coroutine drives the game through the input manager's forced move, jump and slide fields,
 * level restarts, bomb timer changes, gifts and events. It saves screenshots through Kare and
 * appends text logs into the folder named after the flag, then quits the application. Several
 * flags can be given at once, and their coroutines then run side by side on the same singletons.
 * Some coroutines change GameSettings.Aktif fields and restore only part of them before quitting.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.LowLevel;

namespace ObneRex
{
    /// Geliştirme yardımcısı: komut satırı bayraklarıyla otomatik kare/ölçüm oturumları çalıştırır.
    ///  - F1 : karakteri savur (bomba ayara göre düşer)
    ///  - F2 : karakteri baygın savur
    ///  - F3 : bomba süresini 6 sn'ye indir
    ///  - R  : seviyeyi yeniden başlat
    /// F1-F3 yalnızca geliştirme derlemelerinde ya da -gelistirici bayrağıyla çalışır.
    public class OtoDeneme : MonoBehaviour
    {
        /// <summary>
        /// Every flag is checked independently, so giving two flags starts two coroutines in the
        /// same frame. Each coroutine receives the argument that follows its flag, which it uses as
        /// the output folder.
        /// </summary>
        private void Start()
        {
            // Arg returns null when the flag is missing, and also when the flag is the last token
            // with nothing after it. In either case no coroutine starts.
            string otoKare = Arg("-otokare");       // ekran görüntüsü seti üret ve çık
            if (otoKare != null) StartCoroutine(Oto(otoKare));
            string seviyeKare = Arg("-seviyekare"); // her seviyeden 3'er kare üret
            if (seviyeKare != null) StartCoroutine(SeviyeKare(seviyeKare));
            string eylemKare = Arg("-eylemkare");   // her özel eylemden birer görüntü
            if (eylemKare != null) StartCoroutine(EylemKare(eylemKare));
            string engelKare = Arg("-engelkare");   // yeni engellerin görünümü
            if (engelKare != null) StartCoroutine(EngelKare(engelKare));
            string elKare = Arg("-elkare");         // bomba elin içinde mi (el hatası + C4 oynaması)
            if (elKare != null) StartCoroutine(ElKare(elKare));
            string yolKare = Arg("-yolkare");       // checkpoint + seviye atlama + win geçişleri
            if (yolKare != null) StartCoroutine(YolKare(yolKare));
            string yonKare = Arg("-yonkare");       // tuşla yön verince oyuncu gerçekten dönüyor mu (kamera-göreli)
            if (yonKare != null) StartCoroutine(YonKare(yonKare));
            string menuKare = Arg("-menukare");     // açılış rehberi + animasyonlu oyun menüsü
            if (menuKare != null) StartCoroutine(MenuKare(menuKare));
            string kalkKare = Arg("-kalkkare");     // hediyede baygın → kalkış → kayma
            if (kalkKare != null) StartCoroutine(KalkKare(kalkKare));
            string hediyeKare = Arg("-hediyekare"); // her hediyeden bir görünüm
            if (hediyeKare != null) StartCoroutine(HediyeKare(hediyeKare));
            string pilot = Arg("-pilot");           // uzun oyun taraması: pilot <klasor> <sure_sn> [seviye]
            if (pilot != null) StartCoroutine(Pilot(pilot));
            string baglanti = Arg("-baglantikare");   // bağlantı bildirimi + bağlantısız oyun
            if (baglanti != null) StartCoroutine(BaglantiKare(baglanti));
            string panoKare = Arg("-panokare");
            if (panoKare != null) StartCoroutine(PanoKare(panoKare));
            string parkurTesti = Arg("-parkurtesti");
            // This flag only hands its argument to ParkurTesti.Calis. Nothing else in this class
            // follows that run.
            if (parkurTesti != null) StartCoroutine(ParkurTesti.Calis(parkurTesti));
        }

        /// <summary>
        /// Scans the process arguments and returns the token after the first exact, case-sensitive
        /// match. The loop stops one short of the end, so a flag in the final position is treated
        /// as absent. Example: with arguments program, -pilot, out, 90, calling Arg("-pilot")
        /// returns "out". Update calls this every frame, so the full argument list is rebuilt and
        /// scanned each frame.
        /// </summary>
        public static string Arg(string ad)
        {
            string[] a = System.Environment.GetCommandLineArgs();
            for (int i = 0; i < a.Length - 1; i++) if (a[i] == ad) return a[i + 1];
            return null;
        }

        /// <summary>
        /// Polls the keyboard every frame. It does nothing when there is no keyboard or player, or
        /// while the Ayarlar panel reports Acik, so typing in that panel cannot fire shortcuts.
        /// </summary>
        private void Update()
        {
            var k = Keyboard.current;
            var p = PlayerController.I;
            if (k == null || p == null || (Ayarlar.I && Ayarlar.I.Acik)) return;   // sohbet/ayarlar yazarken

            // The push direction is rolled every frame, left or right of the model at even odds,
            // but it is only used when F1 or F2 is pressed.
            Vector3 yon = p.Model.right * (Random.value < 0.5f ? -1f : 1f);
            // The F keys need either a development build or the -gelistirici flag anywhere with a
            // token after it, because Arg needs a following token. The R key below is not gated by
            // this check.
            bool gelistirici = Debug.isDebugBuild || Arg("-gelistirici") != null;   // geliştirici kısayolları (release'te yalnız komut satırıyla)
            // F1 push: 520 along the random side plus 200 up, second argument 0, third argument
            // taken from the bombaDussun setting.
            if (gelistirici && k.f1Key.wasPressedThisFrame) p.Savur(yon * 520f + Vector3.up * 200f, 0f, GameSettings.Aktif.bombaDussun);
            // F2 uses a stronger push (900 sideways, 500 up), a second argument of 3 and a third
            // argument of true.
            if (gelistirici && k.f2Key.wasPressedThisFrame) p.Savur(yon * 900f + Vector3.up * 500f, 3f, true);
            // Passing the target minus Kalan moves the timer to the target. For example, with
            // Kalan at 40 the call adds −34 and leaves 6. The same pattern is used for every "set
            // timer" step below.
            if (gelistirici && k.f3Key.wasPressedThisFrame && BombController.I) BombController.I.SureEkle(6f - BombController.I.Kalan);
            // Restarts the current level number and is available in every build.
            if (k.rKey.wasPressedThisFrame && GameManager.I) GameManager.I.SeviyeBasla(GameManager.I.Seviye);
        }

        // -otokare <klasor> [-tps] : koşu, zıplama, kayma, savrulma ve patlama anlarını
        // PNG olarak kaydeder; her karede kamera/bomba/el konumlarını loglar.
        private IEnumerator Oto(string klasor)
        {
            Directory.CreateDirectory(klasor);
            bool tps = System.Array.IndexOf(System.Environment.GetCommandLineArgs(), "-tps") >= 0;
            bool eskiFps = GameSettings.Aktif.fpsKamera;
            if (tps) GameSettings.Aktif.fpsKamera = false;

            var inp = PlatformInputManager.I;
            var p = PlayerController.I;
            int n = 0;
            // Each call logs one KAREOLC line and then returns the capture coroutine for the
            // caller to yield. The bomb body and the hand point are given in camera space, and "-"
            // is written when they are missing. The counter n is pre-incremented, so files are
            // named 01_baslangic.png, 02_kosu.png and so on.
            System.Func<string, IEnumerator> kare = ad =>
            {
                Transform kamT = Camera.main.transform;
                Transform govde = BombController.I ? BombController.I.Govde : null;
                CharacterRig rig = p.GetComponentInChildren<CharacterRig>();
                Debug.Log("KAREOLC " + ad + " inis=" + ThirdPersonCamera.KaymaInis.ToString("0.00") + " kam=" + kamT.position.ToString("F2") + " fov=" + Camera.main.fieldOfView.ToString("0") + " c4=" + (govde ? kamT.InverseTransformPoint(govde.position).ToString("F2") : "-") + " el=" + (rig && rig.ElNoktasi ? kamT.InverseTransformPoint(rig.ElNoktasi.position).ToString("F2") : "-") + " kok=" + (rig ? p.transform.position.ToString("F2") + " " + rig.DbgC4 : "-"));
                return Kare(Path.Combine(klasor, (++n).ToString("00") + "_" + ad + ".png"));
            };
            yield return new WaitForSeconds(1f);
            yield return kare("baslangic");
            inp.zorlaHareket = new Vector2(0f, 1f); yield return new WaitForSeconds(1.2f);
            yield return kare("kosu");
            // Only the flag is set here. Nothing in this method clears it, so any clearing happens
            // in the input manager.
            inp.zorlaZipla = true; yield return new WaitForSeconds(0.25f);
            yield return kare("zipla");
            yield return new WaitForSeconds(0.8f); inp.zorlaKay = true; yield return new WaitForSeconds(0.2f);
            yield return kare("kay");
            yield return new WaitForSeconds(0.25f);
            yield return kare("kay2");
            yield return new WaitForSeconds(0.8f);
            // bomba savrulsun:
            p.Savur(p.Model.right * 520f + Vector3.up * 200f, 0f, true);
            yield return new WaitForSeconds(0.35f);
            yield return kare("itme_bomba_dustu");
            // Zero input, not null, so the player is held still rather than handed back to real
            // input.
            inp.zorlaHareket = new Vector2(0f, 0f);
            yield return new WaitForSeconds(1.2f);
            yield return kare("bomba_yerde");
            // The bomb is handed back before the second push so that push starts with the bomb
            // held.
            BombController.I.GeriVer();
            inp.zorlaHareket = new Vector2(0f, 1f);
            yield return new WaitForSeconds(0.6f);
            // baygın savrulma: oyuncu ragdoll uçar
            p.Savur(p.Model.forward * 250f + Vector3.up * 380f, 3f, true);
            yield return new WaitForSeconds(0.4f);
            yield return kare("ragdoll_ucus");
            yield return new WaitForSeconds(1.2f);
            yield return kare("ragdoll_yerde");
            yield return new WaitForSeconds(2.4f);
            yield return kare("kalkis");
            BombController.I.GeriVer();
            yield return new WaitForSeconds(0.8f);
            // The timer is set to 4.5, and about 1 s passes before "son_saniyeler". The 3.62 s
            // wait then puts "patlama" at roughly 4.5 − 1 − 3.62 ≈ −0.1 s, just past zero, if
            // Kalan counts down in game time.
            BombController.I.SureEkle(4.5f - BombController.I.Kalan);
            yield return new WaitForSeconds(1f);
            yield return kare("son_saniyeler");
            yield return new WaitForSeconds(3.62f);
            yield return kare("patlama");
            yield return new WaitForSeconds(0.8f);
            yield return kare("patlama_sonra");
            // Null releases the forced movement, unlike the zero vector used earlier.
            inp.zorlaHareket = null;
            yield return new WaitForSeconds(2.5f);
            yield return kare("yeniden");

            // Settings are restored and saved only when -tps changed them. Without -tps nothing
            // here was modified.
            if (tps) { GameSettings.Aktif.fpsKamera = eskiFps; GameSettings.Aktif.Kaydet(); }
            Application.Quit();
        }

        // -panokare: pano reklamları her seviyede görünüyor mu; her panonun iki yüzü (a/b) çekilir.
        private IEnumerator PanoKare(string klasor)
        {
            // Takes photos of the objects named "Reklam" on levels 3 and 14, with two camera
            // positions for each.
            Directory.CreateDirectory(klasor);
            var kam = ThirdPersonCamera.I;
            yield return new WaitForSeconds(1f);
            foreach (int n in new[] { 3, 14 })
            {
                GameManager.I.SeviyeBasla(n);
                yield return new WaitForSeconds(0.8f);          // sahne kurulsun
                List<Transform> pano = new List<Transform>();
                // The search is by exact object name across the scene, so any Transform called
                // "Reklam" counts, whatever it belongs to.
                foreach (var t in FindObjectsByType<Transform>(FindObjectsSortMode.None))
                    if (t.name == "Reklam") pano.Add(t);
                // Sorting by z orders the index i along the track, which keeps file numbering
                // stable between runs.
                pano.Sort((a, b) => a.position.z.CompareTo(b.position.z));
                kam.enabled = false;
                int i = 0;
                foreach (Transform t in pano)
                {
                    // At most 8 objects are photographed per level. Any beyond the first 8 by z
                    // are skipped.
                    if (i >= 8) break;
                    // s is the side of the track. Mathf.Sign returns 1 for x = 0, so an object on
                    // the centre line is treated as being on the right.
                    float s = Mathf.Sign(t.position.x);
                    for (int yuz = 0; yuz < 2; yuz++)          // her panodan iki yüz: a ve b
                    {
                        // The two faces differ only in the z offset of the target. For s = 1, face
                        // a aims 3.2 ahead of the object in z and face b aims 1 behind it. For s =
                        // −1 the offsets swap sides.
                        float zk = yuz == 0 ? -3.2f : 1f;
                        Vector3 hedef = t.position + new Vector3(-s * 0.2f, 2.4f, -s * zk);
                        // The camera sits 6 units toward the opposite side and 4 up. Example: an
                        // object at x = 5 gives a target x of 4.8 and a camera x of −1.2, on the
                        // track side looking outward.
                        kam.transform.position = hedef + new Vector3(-s * 6f, 4f, 0f);
                        kam.transform.LookAt(hedef);
                        yield return new WaitForSeconds(0.3f);
                        // File names look like p03_0a.png, using the level number, the index and
                        // the face.
                        yield return Kare(Path.Combine(klasor, "p" + n.ToString("00") + "_" + i + (yuz == 0 ? "a" : "b") + ".png"));
                    }
                    i++;
                }
                kam.enabled = true;
            }
            Application.Quit();
        }

        // -seviyekare <klasor>: her seviyede oyun kamerasından bir bakış, yukarıdan genel bir kare
        // ve koşu sırasında bir kare alır.
        private IEnumerator SeviyeKare(string klasor)
        {
            Directory.CreateDirectory(klasor);
            var kam = ThirdPersonCamera.I;
            var inp = PlatformInputManager.I;
            yield return new WaitForSeconds(1f);
            // Level 100 formats as "100" with the "00" pattern, so its files are s100_… while the
            // others have two digits.
            foreach (int n in new[] { 1, 3, 5, 8, 11, 14, 17, 21, 25, 35, 50, 75, 100 })
            {
                GameManager.I.SeviyeBasla(n);
                // The 0.6 s wait lets the newly started level build before the first capture.
                yield return new WaitForSeconds(0.6f);     // sahne kuruluşu
                // a) oyun kamerasıyla bakış
                yield return Kare(Path.Combine(klasor, "s" + n.ToString("00") + "_a_bakis.png"));
                // b) seviyenin başından bakılan genel kare
                kam.enabled = false;
                // The overview shot is placed relative to the level's start Z0 and length, so it
                // adapts to each level. Example: with Z0 = 0 and Uzunluk = 200, the camera sits at
                // z = −14 and looks at z = 90.
                float L = LevelGenerator.I.Uzunluk;
                float z0 = LevelGenerator.I.Z0;
                kam.transform.position = new Vector3(14, 16, z0 - 14);
                kam.transform.LookAt(new Vector3(0, 0, z0 + L * 0.45f));
                yield return new WaitForSeconds(0.3f);
                yield return Kare(Path.Combine(klasor, "s" + n.ToString("00") + "_b_genel.png"));
                // The follow camera is turned back on before the run so that the third shot comes
                // from the normal game view.
                kam.enabled = true;
                inp.zorlaHareket = new Vector2(0f, 1f);
                yield return new WaitForSeconds(2.6f);
                yield return Kare(Path.Combine(klasor, "s" + n.ToString("00") + "_c_kosu.png"));
                inp.zorlaHareket = null;
            }
            Application.Quit();
        }

        // -baglantikare: açılıştaki bağlantı bildirimi ve bağlantısız oyunun akışı;
        // sonunda bağlantı durumu durum.txt'ye yazılır.
        private IEnumerator BaglantiKare(string klasor)
        {
            Directory.CreateDirectory(klasor);
            // Realtime waits are used here, so these pauses hold even if the game's time scale is
            // changed.
            yield return new WaitForSecondsRealtime(4);
            yield return Kare(Path.Combine(klasor, "00_acilis.png"));
            // Hazirim is called before forcing movement, and the twelve shots below then check
            // that play continues without a connection.
            Ayarlar.I.Hazirim();
            PlatformInputManager.I.zorlaHareket = new Vector2(0f, 1f);  // bağlantısız oyun akar mı
            // Twelve shots 2 s apart cover about 24 s of real time.
            for (int i = 1; i <= 12; i++)
            {
                yield return new WaitForSecondsRealtime(2);
                yield return Kare(Path.Combine(klasor, i.ToString("00") + "_oyun.png"));
            }
            // Status fields are read once, after the last shot, and written over any earlier
            // durum.txt.
            File.WriteAllText(Path.Combine(klasor, "durum.txt"), Baglanti.I.DurumMetni + " | bagli=" + Baglanti.I.Bagli + " | deneme=" + Baglanti.I.Deneme + " | kul=" + Baglanti.I.Kullanici);
            Application.Quit();
        }

        // -eylemkare: her eylemden / çarktan bir görüntü.
        private IEnumerator EylemKare(string klasor)
        {
            Directory.CreateDirectory(klasor);
            int n = 0;
            var inp = PlatformInputManager.I;
            var disp = EventDispatcher.I;
            // Same numbering scheme as in Oto: files are 01_acilis.png, 02_oyun_hazir.png and so
            // on, in call order.
            System.Func<string, IEnumerator> kare = ad => Kare(Path.Combine(klasor, (++n).ToString("00") + "_" + ad + ".png"));
            // All waits in this sequence use real time.
            System.Func<float, object> bek = s => new WaitForSecondsRealtime(s);
            string[] adlar = { "Elif", "Mert", "Zeynep", "Kerem", "Defne", "Burak", "Selin", "Oğuz", "Nehir", "Can", "Ece", "Tuna" };
            int ai = 0;
            // Each call takes the next name from the list and wraps around by modulo, so the 13th
            // viewer reuses the first name.
            System.Func<Izleyici> kisi = () => new Izleyici { ad = adlar[ai++ % adlar.Length] };
            yield return bek(1.5f);
            yield return kare("acilis");
            Ayarlar.I.Hazirim();
            yield return bek(0.6f);
            yield return kare("oyun_hazir");
            // AcKapa is called twice: first to open the panel for the "ayarlar" shot, then to
            // close it before play continues.
            Ayarlar.I.AcKapa();                             // menüyü aç
            yield return bek(0.4f);
            yield return kare("ayarlar");
            Ayarlar.I.AcKapa();
            // The timer is raised to 200 s so the bomb cannot go off during the long action
            // sequence that follows.
            BombController.I.SureEkle(200f - BombController.I.Kalan);
            inp.zorlaHareket = new Vector2(0f, 1f);
            yield return bek(0.8f);
            // Each action is queued through the dispatcher with the same trailing arguments 1 and
            // false, and only the action type changes between calls.
            disp.Ekle(Eylem.Saplak, kisi(), 1, false);
            yield return bek(0.55f);
            yield return kare("saplak_el");
            yield return bek(0.6f);
            yield return kare("saplak_sonra");
            yield return bek(2.5f);
            // The bomb is handed back between actions so that the next action starts with it held.
            BombController.I.GeriVer();
            disp.Ekle(Eylem.SuperTokat, kisi(), 1, false);
            yield return bek(0.9f);
            yield return kare("supertokat_a");
            yield return bek(1.2f);
            yield return kare("supertokat_b");
            yield return bek(3.5f);
            BombController.I.GeriVer();
            disp.Ekle(Eylem.Muz, kisi(), 1, false);
            yield return bek(1.6f);
            yield return kare("muz");
            yield return bek(1.5f);
            yield return kare("muz_b");
            yield return bek(2f);
            BombController.I.GeriVer();
            disp.Ekle(Eylem.Ters, kisi(), 1, false);
            yield return bek(1.2f);
            yield return kare("ters");
            disp.Ekle(Eylem.DevKafa, kisi(), 1, false);
            yield return bek(1.4f);
            yield return kare("devkafa");
            disp.Ekle(Eylem.Buz, kisi(), 1, false);
            yield return bek(1.4f);
            yield return kare("buz");
            disp.Ekle(Eylem.Kalkan, kisi(), 1, false);
            yield return bek(1.2f);
            yield return kare("kalkan");
            disp.Ekle(Eylem.Reset, kisi(), 1, false);
            yield return bek(1.4f);
            yield return kare("reset_kalkan_korudu");
            // Reset is queued twice in a row. The file names label the first shot as blocked by
            // the shield and the second as a counter reset.
            disp.Ekle(Eylem.Reset, kisi(), 1, false);
            yield return bek(1.4f);
            yield return kare("reset_sayac");
            disp.Ekle(Eylem.Cark, kisi(), 1, false);
            yield return bek(1.0f);
            yield return kare("cark_a");
            yield return bek(2.5f);
            yield return kare("cark_b");
            yield return bek(4.0f);
            yield return kare("cark_sonuc");
            yield return bek(2f);
            disp.Ekle(Eylem.SeviyeAtla, kisi(), 1, false);
            yield return bek(1f);
            yield return kare("seviye_atla");
            // Kaos modu: 100 puan ver
            inp.zorlaHareket = new Vector2(0f, 1f);
            // 100 points are added to ChaosManager before the two "kaos_modu" shots.
            ChaosManager.I.Puan(100f);
            yield return bek(1.2f);
            yield return kare("kaos_modu");
            yield return bek(3f);
            yield return kare("kaos_modu_b");
            // Six gifts cycle through the first three TABLO entries in the order 0, 1, 2, 0, 1, 2,
            // each with an amount of 1.
            for (int i = 0; i < 6; i++) Hediyeler.Hediye(kisi(), Hediyeler.TABLO[i % 3].hediye, 0L, 1, 1);
            yield return bek(2.5f);
            yield return kare("akis");
            inp.zorlaHareket = null;
            Application.Quit();
        }

        // -engelkare: her engel modülü zorlanarak seviye kurulur; yandan bir kare, koşu sırasında
        // üç kare alınır ve oyuncunun vardığı konum konum.txt'ye yazılır.
        private IEnumerator EngelKare(string klasor)
        {
            Directory.CreateDirectory(klasor);
            var kam = ThirdPersonCamera.I;
            var inp = PlatformInputManager.I;
            // ad and no are parallel arrays, so entry i names the files for the module number in
            // no[i]. They must stay the same length.
            string[] ad = { "tahterevalli", "piston", "yikim", "kutular", "havuz" };
            int[] no = { 17, 18, 19, 0, 8 };
            yield return new WaitForSecondsRealtime(1.5f);
            Ayarlar.I.Hazirim();
            yield return new WaitForSeconds(0.5f);
            for (int i = 0; i < ad.Length; i++)
            {
                LevelGenerator.ZorlaModul = no[i];
                LevelGenerator.I.Yenile();
                GameManager.I.SeviyeBasla(12);
                // The timer is raised to 200 s for each obstacle so the bomb does not go off
                // during the four shots.
                BombController.I.SureEkle(200f - BombController.I.Kalan);
                yield return new WaitForSeconds(1.2f);
                kam.enabled = false;
                float z0 = LevelGenerator.I.Z0;
                // A fixed side view from x = 11 covers the stretch from Z0 + 6 to Z0 + 18, where
                // the forced module is expected.
                kam.transform.position = new Vector3(11f, 6.5f, z0 + 6f);
                kam.transform.LookAt(new Vector3(0f, 1.2f, z0 + 18f));
                yield return new WaitForSeconds(0.2f);
                yield return Kare(Path.Combine(klasor, ad[i] + "_a_yan.png"));
                kam.enabled = true;
                inp.zorlaHareket = new Vector2(0f, 1f);
                yield return new WaitForSeconds(1.6f);
                yield return Kare(Path.Combine(klasor, ad[i] + "_b_kosu.png"));
                yield return new WaitForSeconds(1.3f);
                yield return Kare(Path.Combine(klasor, ad[i] + "_c_kosu.png"));
                yield return new WaitForSeconds(1.5f);
                yield return Kare(Path.Combine(klasor, ad[i] + "_d_kosu.png"));
                inp.zorlaHareket = null;
                Vector3 poz = PlayerController.I.transform.position;
                // z is measured from the level start. AppendAllText never truncates, so running
                // again into the same folder adds to the existing konum.txt.
                File.AppendAllText(Path.Combine(klasor, "konum.txt"), ad[i] + " z=" + (poz.z - LevelGenerator.I.Z0).ToString("0.0") + " y=" + poz.y.ToString("0.0") + System.Environment.NewLine);
            }
            LevelGenerator.ZorlaModul = -1;
            Application.Quit();
        }

        // -elkare [-tps]: dururken ve koşarken elin bombadan sapmasını ve C4'ün oynamasını ölçer,
        // ardından bombaya farklı açılardan yakın kareler alır.
        private IEnumerator ElKare(string klasor)
        {
            Directory.CreateDirectory(klasor);
            var kam = ThirdPersonCamera.I;
            var inp = PlatformInputManager.I;
            var p = PlayerController.I;
            bool eskiDemo = GameSettings.Aktif.demoIzleyici;
            bool eskiFps = GameSettings.Aktif.fpsKamera;
            GameSettings.Aktif.demoIzleyici = false;
            // First-person mode is on unless -tps is present. The previous values of both settings
            // were saved just above and are restored at the end.
            GameSettings.Aktif.fpsKamera = System.Array.IndexOf(System.Environment.GetCommandLineArgs(), "-tps") < 0;
            yield return new WaitForSecondsRealtime(1.5f);
            Ayarlar.I.Hazirim();
            yield return new WaitForSeconds(1f);
            // A 300 s timer keeps the bomb from exploding during both passes.
            BombController.I.SureEkle(300f - BombController.I.Kalan);
            string olcum = Path.Combine(klasor, "olcum.txt");
            string[] aci = { "on", "sol", "sag", "ust", "omuz" };
            // Pass 0 holds the player still with zero input and pass 1 runs forward. onek puts
            // dur_ or kosu_ in front of every file name.
            for (int kosu = 0; kosu < 2; kosu++)
            {
                string onek = kosu == 1 ? "kosu_" : "dur_";
                inp.zorlaHareket = kosu == 1 ? new Vector2(0f, 1f) : Vector2.zero;
                yield return new WaitForSeconds(1f);
                float enCok = 0f, ort = 0f;
                // The ±99 start values act as sentinels that the first sample always replaces.
                float minY = 99f, maxY = -99f, minX = 99f, maxX = -99f;
                int say = 0;
                // About 3 s of game time is sampled by adding up deltaTime, with one sample per
                // frame taken at end of frame.
                for (float t0 = 0f; t0 < 3f; t0 += Time.deltaTime)
                {
                    yield return new WaitForEndOfFrame();
                    float h = p.Rig.ElHatasi();
                    // Negative values from ElHatasi are left out of both the maximum and the
                    // average.
                    if (h >= 0f)
                    {
                        enCok = Mathf.Max(enCok, h);
                        ort += h;
                        say++;
                        // Any frame with an error above 0.05, which prints as 5.0 after the ×100
                        // conversion to cm, gets its own detail line.
                        if (h > 0.05f)
                            File.AppendAllText(olcum, "  h=" + (h * 100f).ToString("0.0") + " asim=" + (p.Rig.SonAsim * 100f).ToString("0.0") + " a=" + p.Rig.BombaAgirlik.ToString("0.00") + " yerde=" + p.Yerde + " omuz=" + p.Rig.DbgOmuz.ToString("F2") + " hedef=" + p.Rig.DbgHedef.ToString("F2") + " boy=" + p.Rig.DbgBoy.ToString("F2") + System.Environment.NewLine);
                    }
                    Transform kok = p.Rig.KokT;
                    // The bomb's offset is projected onto the root's up and right axes. The spread
                    // between the largest and smallest value is the wobble. Example: dy values
                    // between 0.92 and 0.98 give a vertical figure of 6.0 cm.
                    Vector3 fark = BombController.I.transform.position - kok.position;
                    float dy = Vector3.Dot(fark, kok.up);
                    float dx = Vector3.Dot(fark, kok.right);
                    minY = Mathf.Min(minY, dy);
                    maxY = Mathf.Max(maxY, dy);
                    minX = Mathf.Min(minX, dx);
                    maxX = Mathf.Max(maxX, dx);
                }
                // The average is divided by Mathf.Max(1, say), so a pass with no valid samples
                // prints 0 instead of dividing by zero.
                File.AppendAllText(olcum, (kosu == 1 ? "kosu" : "dur") + (ThirdPersonCamera.FpsAktif ? " fps" : " 3sahis") + ": el hatasi en cok " + (enCok * 100f).ToString("0.0") + " cm, ort " + (ort / Mathf.Max(1, say) * 100f).ToString("0.0") + " cm; C4 dikey oynama " + ((maxY - minY) * 100f).ToString("0.0") + " cm, yana " + ((maxX - minX) * 100f).ToString("0.0") + " cm; kol " + p.Rig.DbgBoy.ToString("0.00") + " omuz " + p.Rig.DbgOmuz.ToString("F2") + " hedef " + p.Rig.DbgHedef.ToString("F2") + " asim " + p.Rig.SonAsim.ToString("0.00") + System.Environment.NewLine);
                yield return Kare(Path.Combine(klasor, onek + "oyunkamerasi.png"));
                kam.enabled = false;
                // First-person mode is switched off for the close-ups that follow.
                ThirdPersonCamera.FpsAktif = false;
                for (int j = 0; j < aci.Length; j++)
                {
                    // The camera is moved on four frames in a row, each time from the current bomb
                    // position, so the close-up keeps up with a moving bomb before the capture.
                    for (int f = 0; f < 4; f++)
                    {
                        Transform m = p.Model;
                        Vector3 c4 = BombController.I.transform.position;
                        Vector3 ofs;
                        switch (j)
                        {
                            // The cases match the aci names in order: front, left, right, top and
                            // over-the-shoulder. All offsets are relative to the model's own axes.
                            case 0: ofs = m.forward * 0.9f + m.up * 0.1f; break;
                            case 1: ofs = -m.right * 0.85f + m.forward * 0.25f; break;
                            case 2: ofs = m.right * 0.85f + m.forward * 0.25f; break;
                            case 3: ofs = m.up * 0.8f + m.forward * 0.35f; break;
                            default: ofs = -m.forward * 0.55f + m.up * 0.45f + m.right * 0.25f; break;
                        }
                        Camera.main.transform.position = c4 + ofs;
                        Camera.main.transform.LookAt(c4);
                        Camera.main.nearClipPlane = 0.02f;
                        Camera.main.fieldOfView = 50f;
                        yield return null;
                    }
                    yield return Kare(Path.Combine(klasor, onek + aci[j] + ".png"));
                }
                // The follow camera is re-enabled for the next pass.
                kam.enabled = true;
            }
            inp.zorlaHareket = null;
            GameSettings.Aktif.demoIzleyici = eskiDemo;
            GameSettings.Aktif.fpsKamera = eskiFps;
            // Restored values are saved, so the session leaves both settings as they were before.
            GameSettings.Aktif.Kaydet();
            Application.Quit();
        }

        // -yolkare: seviye sonuna ışınlanarak checkpoint geçişleri, patlama sonrası aynı seviye
        // ve win sonrası seviye 1'e dönüş denetlenir; her adım yol.txt'ye yazılır.
        private IEnumerator YolKare(string klasor)
        {
            Directory.CreateDirectory(klasor);
            var inp = PlatformInputManager.I;
            var p = PlayerController.I;
            var gm = GameManager.I;
            var lg = LevelGenerator.I;
            string log = Path.Combine(klasor, "yol.txt");
            // Each log line appends the level, state, timer, player z and the generator's child
            // count. The child count shows how many pieces are built at that moment.
            System.Action<string> yaz = m => File.AppendAllText(log, m + " | seviye=" + gm.Seviye + " durum=" + gm.Durum + " kalan=" + BombController.I.Kalan.ToString("0.0") + " z=" + p.transform.position.z.ToString("0.0") + " kurulu=" + lg.transform.childCount + System.Environment.NewLine);
            GameSettings.Aktif.demoIzleyici = false;   // demo gifts would knock the bomb out at the gates
            yield return new WaitForSecondsRealtime(1.5f);
            Ayarlar.I.Hazirim();
            yield return new WaitForSeconds(2.5f);
            yaz("basla");
            for (int t = 0; t < 3; t++)
            {
                // The timer is reset to 12 s on each pass, which is enough for the short run
                // through the gate.
                BombController.I.SureEkle(12f - BombController.I.Kalan);
                // The player is teleported 14 units before the level's end and the camera is
                // aligned to face forward. Example: with Z0 = 0 and Uzunluk = 180, the player
                // lands at z = 166.
                p.Isinla(new Vector3(0f, 0.1f, lg.Z0 + lg.Uzunluk - 14f), Quaternion.identity);
                ThirdPersonCamera.I.Hizala(Quaternion.identity);
                inp.zorlaHareket = new Vector2(0f, 1f);
                yield return new WaitForSeconds(0.9f);
                yield return Kare(Path.Combine(klasor, "cp" + t + "_a_once.png"));
                yaz("cp" + t + " once");
                yield return new WaitForSeconds(1.3f);
                yield return Kare(Path.Combine(klasor, "cp" + t + "_b_sonra.png"));
                yaz("cp" + t + " sonra");
                yield return new WaitForSeconds(0.8f);
                yield return Kare(Path.Combine(klasor, "cp" + t + "_c_ileri.png"));
            }
            // After three checkpoint passes, two free-camera overview shots are framed around the
            // player's current z.
            var kam = ThirdPersonCamera.I;
            kam.enabled = false;
            Camera.main.transform.position = new Vector3(16f, 12f, p.transform.position.z - 30f);
            Camera.main.transform.LookAt(new Vector3(0f, 0f, p.transform.position.z + 60f));
            yield return new WaitForSeconds(0.2f);
            yield return Kare(Path.Combine(klasor, "genel_yan.png"));
            Camera.main.transform.position = new Vector3(0f, 9f, p.transform.position.z - 25f);
            Camera.main.transform.LookAt(new Vector3(0f, 0f, p.transform.position.z + 120f));
            yield return new WaitForSeconds(0.2f);
            yield return Kare(Path.Combine(klasor, "genel_ileri.png"));
            kam.enabled = true;
            inp.zorlaHareket = new Vector2(0f, 1f);
            yield return new WaitForSeconds(1.5f);
            // The timer is set to 1.2 s and then 2 s pass, so the bomb runs out before the
            // "patladi" log line.
            BombController.I.SureEkle(1.2f - BombController.I.Kalan);
            yield return new WaitForSeconds(2f);
            yaz("patladi");
            yield return new WaitForSeconds(3.5f);
            inp.zorlaHareket = null;
            yield return Kare(Path.Combine(klasor, "patlama_sonra.png"));
            // The label states the expected outcome. The code only records the level and does not
            // check it.
            yaz("patlama sonra (ayni seviye beklenir)");
            // Jumps to the last level so that the next run to the end triggers the win path.
            gm.SeviyeBasla(GameManager.SON_SEVIYE);
            yield return new WaitForSeconds(2.5f);
            yaz("seviye" + GameManager.SON_SEVIYE);
            BombController.I.SureEkle(20f - BombController.I.Kalan);
            // Same teleport as the checkpoint passes, now with a 20 s timer.
            p.Isinla(new Vector3(0f, 0.1f, lg.Z0 + lg.Uzunluk - 14f), Quaternion.identity);
            ThirdPersonCamera.I.Hizala(Quaternion.identity);
            inp.zorlaHareket = new Vector2(0f, 1f);
            yield return new WaitForSeconds(2f);
            yield return Kare(Path.Combine(klasor, "win.png"));
            yaz("win");
            inp.zorlaHareket = null;
            yield return new WaitForSeconds(4.5f);
            yield return Kare(Path.Combine(klasor, "win_sonra.png"));
            yaz("win sonra (seviye 1 beklenir)");
            Application.Quit();
        }

        // -yonkare: her yön girdisinde gövdenin hareket yönüne ne kadar döndüğünü ölçer,
        // sonra V tuşuyla kamera geçişini dener; sonuçlar yon.txt'ye yazılır.
        private IEnumerator YonKare(string klasor)
        {
            Directory.CreateDirectory(klasor);
            var inp = PlatformInputManager.I;
            var p = PlayerController.I;
            string log = Path.Combine(klasor, "yon.txt");
            bool eskiDemo = GameSettings.Aktif.demoIzleyici;
            bool eskiFps = GameSettings.Aktif.fpsKamera;
            GameSettings.Aktif.demoIzleyici = false;
            GameSettings.Aktif.fpsKamera = false;
            yield return new WaitForSecondsRealtime(1.5f);
            Ayarlar.I.Hazirim();
            yield return new WaitForSeconds(1f);
            BombController.I.SureEkle(300f - BombController.I.Kalan);
            // yonler and ad are parallel arrays. (1, 1) is the diagonal, and forward appears twice
            // to check that the player turns back after moving backward.
            Vector2[] yonler = { new Vector2(0f, 1f), new Vector2(1f, 0f), new Vector2(-1f, 0f), new Vector2(1f, 1f), new Vector2(0f, -1f), new Vector2(0f, 1f) };
            string[] ad = { "ileri", "sag", "sol", "capraz", "geri", "ileri2" };
            for (int i = 0; i < yonler.Length; i++)
            {
                inp.zorlaHareket = yonler[i];
                float topAci = 0f;
                int n = 0;
                // Each direction is held for 1.6 s of game time, with one sample per frame.
                for (float t0 = 0f; t0 < 1.6f; t0 += Time.deltaTime)
                {
                    yield return null;
                    Vector3 h = p.Hiz;
                    h.y = 0f;
                    // Only samples after 0.6 s and with a horizontal speed above 1 count, which
                    // leaves out the turning-in phase and standing frames.
                    if (t0 > 0.6f && h.magnitude > 1f)
                    {
                        // Vector3.Angle has no sign and ranges from 0 to 180, so the average
                        // reports how far off the body is, not which side it is turned toward.
                        topAci += Vector3.Angle(p.Model.forward, h);
                        n++;
                    }
                }
                yield return Kare(Path.Combine(klasor, (i + 1) + "_" + ad[i] + ".png"));
                File.AppendAllText(log, ad[i] + ": govde-hareket acisi ort " + (topAci / Mathf.Max(1, n)).ToString("0") + " derece, hiz " + p.Hiz.magnitude.ToString("0.0") + ", fps=" + ThirdPersonCamera.FpsAktif + System.Environment.NewLine);
            }
            inp.zorlaHareket = null;
            Keyboard kb = Keyboard.current;
            for (int i = 0; i < 2; i++)
            {
                // A synthetic keyboard state with V down is queued, held for two frames, then
                // replaced by an empty state that releases every key. The loop does this twice, so
                // the toggle should go over and come back.
                InputSystem.QueueStateEvent(kb, new KeyboardState(Key.V));
                yield return null;
                yield return null;
                InputSystem.QueueStateEvent(kb, default(KeyboardState));
                yield return new WaitForSeconds(1.2f);
                File.AppendAllText(log, "V basildi: fpsKamera=" + GameSettings.Aktif.fpsKamera + " FpsAktif=" + ThirdPersonCamera.FpsAktif + System.Environment.NewLine);
                yield return Kare(Path.Combine(klasor, "v" + i + ".png"));
            }
            GameSettings.Aktif.demoIzleyici = eskiDemo;
            GameSettings.Aktif.fpsKamera = eskiFps;
            GameSettings.Aktif.Kaydet();
            Application.Quit();
        }

        // -pilot <klasor> [sure_sn] [seviye]: oyunu kendi kendine oynatır (engelden zıplar/kayar,
        // boşluktan kaçar, düşen bombayı alır); baygınlıkları, seviye geçişlerini, FPS'i ve
        // takılmaları pilot.txt'ye yazar, 12 sn'de bir kare alır.
        private IEnumerator Pilot(string klasor)
        {
            Directory.CreateDirectory(klasor);
            var inp = PlatformInputManager.I;
            var p = PlayerController.I;
            string log = Path.Combine(klasor, "pilot.txt");
            string[] args = System.Environment.GetCommandLineArgs();
            // Positional arguments are read relative to -pilot: ai + 1 is the folder, ai + 2 the
            // duration in seconds, ai + 3 the starting level.
            int ai = System.Array.IndexOf(args, "-pilot");
            float sure = 150f;
            // A failed TryParse writes 0 into sure, so it is set back to 150. Example: "-pilot out
            // 90 12" gives 90 s starting at level 12, and "-pilot out x" gives 150 s.
            if (ai >= 0 && ai + 2 < args.Length && !float.TryParse(args[ai + 2], out sure)) sure = 150f;
            bool eskiDemo = GameSettings.Aktif.demoIzleyici;
            GameSettings.Aktif.demoIzleyici = false;
            yield return new WaitForSecondsRealtime(1.5f);
            Ayarlar.I.Hazirim();
            yield return new WaitForSeconds(1f);
            int baslaSeviye = 1;
            // A failed parse leaves baslaSeviye at 0, which skips the branch below and keeps the
            // level already running.
            if (ai >= 0 && ai + 3 < args.Length) int.TryParse(args[ai + 3], out baslaSeviye);
            if (baslaSeviye > 1)
            {
                GameManager.I.SeviyeBasla(baslaSeviye);
                yield return new WaitForSeconds(0.5f);
                // Baslat is called half a second after SeviyeBasla, once the new level has had
                // time to build.
                GameManager.I.Baslat();
            }
            float sonDurumLog = 0f;
            int dus = 0;
            int sonSev = GameManager.I.Seviye;
            int kareN = 0;
            float t0 = Time.time;
            float sonKare = 0f;
            float fpsTop = 0f;
            int fpsN = 0;
            float enDusukFps = 999f;
            bool sonBaygin = false;
            float xHedef = 0f;
            float ziplaBekle = 0f;
            while (Time.time - t0 < sure)
            {
                // Whenever fewer than 20 s remain, 60 s are added, so the bomb should never
                // explode during a pilot run.
                if (BombController.I && BombController.I.Kalan < 20f) BombController.I.SureEkle(60f);
                // FPS comes from unscaled delta time. Frames with dt = 0 are skipped, and the
                // lowest value ignores the first 3 s.
                float dt = Time.unscaledDeltaTime;
                if (dt > 0f)
                {
                    float fps = 1f / dt;
                    fpsTop += fps;
                    fpsN++;
                    if (Time.time - t0 > 3f) enDusukFps = Mathf.Min(enDusukFps, fps);
                }
                // Faints are counted on the rising edge, comparing Baygin with last frame's value,
                // so one long faint counts once.
                if (p.Baygin && !sonBaygin)
                {
                    dus++;
                    // A screenshot and a list of nearby colliders are saved for faint numbers 2,
                    // 6, 10, 14 and 18 only.
                    if (dus % 4 == 2 && dus < 20)
                    {
                        ScreenCapture.CaptureScreenshot(Path.Combine(klasor, "baygin_" + dus + ".png"));
                        var yakin = new System.Text.StringBuilder();
                        // All layers within 3 m of the player centre are listed, triggers
                        // included, as root name / object name.
                        foreach (Collider col in Physics.OverlapSphere(p.Merkez, 3f, -1, QueryTriggerInteraction.Collide))
                            yakin.Append(col.transform.root.name + "/" + col.transform.name + "; ");
                        File.AppendAllText(log, "  yakin: " + yakin + System.Environment.NewLine);
                    }
                    File.AppendAllText(log, "baygin z=" + p.transform.position.z.ToString("0") + " seviye=" + GameManager.I.Seviye + System.Environment.NewLine);
                }
                sonBaygin = p.Baygin;
                if (GameManager.I.Seviye != sonSev)
                {
                    File.AppendAllText(log, "seviye " + sonSev + " -> " + GameManager.I.Seviye + " t=" + (Time.time - t0).ToString("0") + System.Environment.NewLine);
                    sonSev = GameManager.I.Seviye;
                }

                // By default the target is 6 m straight ahead. While the bomb is not held, the
                // bomb's position becomes the target.
                Vector3 hedef = p.transform.position + Vector3.forward * 6f;
                if (BombController.I && !BombController.I.Elde) hedef = BombController.I.transform.position;
                Vector3 poz = p.transform.position;
                Vector3 ileri = Vector3.forward;
                // Two forward rays 1.8 m long, at 0.35 m and 1.5 m height, tell low obstacles from
                // high ones. Hits on the player's own colliders are ignored.
                bool altEngel = Physics.Raycast(poz + Vector3.up * 0.35f, ileri, out RaycastHit altHit, 1.8f, -1, QueryTriggerInteraction.Ignore) && !altHit.collider.GetComponentInParent<PlayerController>();
                bool ustEngel = Physics.Raycast(poz + Vector3.up * 1.5f, ileri, out RaycastHit ustHit, 1.8f, -1, QueryTriggerInteraction.Ignore) && !ustHit.collider.GetComponentInParent<PlayerController>();
                // bosluk means there is no ground within 2.5 m below a point 0.9 m ahead.
                bool bosluk = !Physics.Raycast(poz + Vector3.up * 0.5f + ileri * 0.9f, Vector3.down, 2.5f, -1, QueryTriggerInteraction.Ignore);
                // ileride zemin yoksa en yakın zeminli şeride yönel
                if (!Physics.Raycast(poz + Vector3.up * 0.5f + ileri * 3f, Vector3.down, 2.5f, -1, QueryTriggerInteraction.Ignore))
                {
                    float enIyiX = poz.x;
                    float enAz = 99f;
                    for (float x = -4.5f; x <= 4.5f; x += 0.5f)
                    {
                        if (Physics.Raycast(new Vector3(x, poz.y + 0.5f, poz.z + 3f), Vector3.down, 2.5f, -1, QueryTriggerInteraction.Ignore) && Mathf.Abs(x - poz.x) < enAz)
                        {
                            enAz = Mathf.Abs(x - poz.x);
                            enIyiX = x;
                        }
                    }
                    xHedef = enIyiX;
                }
                // One cooldown is shared by jumps (0.5 s) and slides (0.8 s). The branches are
                // checked in order: low only → jump, high only → slide, gap ahead and grounded →
                // jump, both blocked → change lane.
                ziplaBekle -= Time.deltaTime;
                if (altEngel && !ustEngel && ziplaBekle <= 0f) { inp.zorlaZipla = true; ziplaBekle = 0.5f; }
                else if (!altEngel && ustEngel && ziplaBekle <= 0f) { inp.zorlaKay = true; ziplaBekle = 0.8f; }
                else if (bosluk && ziplaBekle <= 0f && p.Yerde) { inp.zorlaZipla = true; ziplaBekle = 0.5f; }
                else if (altEngel && ustEngel)
                {
                    // önü tamamen kapalı: en açık şeridi seç
                    float enUzak = 0f;
                    float enIyiX = poz.x;
                    for (float x = -5f; x <= 5f; x++)
                    {
                        float mesafe = Physics.Raycast(new Vector3(x, poz.y + 0.8f, poz.z), ileri, out RaycastHit hit, 6f, -1, QueryTriggerInteraction.Ignore) ? hit.distance : 6f;
                        // Since && binds tighter than ||, a farther clear distance always wins.
                        // The distance to the current x only breaks ties within 0.01. Lanes are
                        // tested at whole-unit x from −5 to 5.
                        if (mesafe > enUzak + 0.01f || Mathf.Abs(mesafe - enUzak) < 0.01f && Mathf.Abs(x - poz.x) < Mathf.Abs(enIyiX - poz.x))
                        {
                            enUzak = mesafe;
                            enIyiX = x;
                        }
                    }
                    xHedef = enIyiX;
                }

                Vector3 fark = hedef - poz;
                fark.y = 0f;
                // While fetching the bomb, the sideways error is taken toward the bomb. Otherwise
                // it is taken toward the chosen lane xHedef.
                float yanal = BombController.I && !BombController.I.Elde ? fark.x : xHedef - poz.x;
                // Once the player is within 0.3 of the lane, the lane target slowly slides back
                // toward the track centre at x = 0.
                if (Mathf.Abs(xHedef - poz.x) < 0.3f) xHedef = Mathf.Lerp(xHedef, 0f, Time.deltaTime * 0.3f);
                // When fetching, both axes are clamped toward the bomb. Otherwise forward is full
                // and the sideways part is scaled by 0.8 and clamped. Example: a lane 2 to the
                // right gives 1.6, clamped to 1.
                Vector2 girdi = BombController.I && !BombController.I.Elde
                    ? new Vector2(Mathf.Clamp(fark.x, -1f, 1f), Mathf.Clamp(fark.z, -1f, 1f))
                    : new Vector2(Mathf.Clamp(yanal * 0.8f, -1f, 1f), 1f);
                // bomba eldeyken önündeki etkin lazerin önünde dur
                if (BombController.I && BombController.I.Elde)
                {
                    // With the bomb held, forward input is dropped while any laser with an enabled
                    // tetik sits between 0 and 2.5 ahead in z. Sideways input is kept.
                    foreach (Lazer lazer in FindObjectsByType<Lazer>(FindObjectsSortMode.None))
                    {
                        if (lazer.tetik && lazer.tetik.enabled)
                        {
                            float dz = lazer.transform.position.z - poz.z;
                            if (dz > 0f && dz < 2.5f) { girdi.y = 0f; break; }
                        }
                    }
                }
                // dünya yönünü kamera-göreli girdiye çevir
                Vector3 kamIleri = Vector3.ProjectOnPlane(Camera.main.transform.forward, Vector3.up).normalized;
                Vector3 kamSag = Vector3.Cross(Vector3.up, kamIleri);
                Vector3 dunyaYon = new Vector3(girdi.x, 0f, girdi.y);
                girdi = new Vector2(Vector3.Dot(dunyaYon, kamSag), Vector3.Dot(dunyaYon, kamIleri));
                // Inputs longer than 1 are normalized, so a diagonal (1, 1) becomes about (0.71,
                // 0.71).
                if (girdi.sqrMagnitude > 1f) girdi.Normalize();
                inp.zorlaHareket = girdi;

                // A status line is written at most once every 5 s of game time.
                if (Time.time - sonDurumLog > 5f)
                {
                    sonDurumLog = Time.time;
                    var bomba = BombController.I;
                    File.AppendAllText(log, "t=" + (Time.time - t0).ToString("0") + " oyuncu=" + p.transform.position.ToString("F1") + " bomba=" + (!bomba ? "-" : bomba.transform.position.ToString("F1") + (bomba.Elde ? " elde" : " yerde")) + " baygin=" + p.Baygin + " durum=" + GameManager.I.Durum + System.Environment.NewLine);
                }
                // A numbered screenshot is taken whenever more than 12 s have passed since the
                // last one. This yield pauses the loop for the capture frames.
                if (Time.time - sonKare > 12f)
                {
                    sonKare = Time.time;
                    yield return Kare(Path.Combine(klasor, (++kareN).ToString("00") + "_pilot.png"));
                }
                yield return null;
            }
            inp.zorlaHareket = null;
            // The stall and spike figures are read from TakilmaOlcer, and the longest frame is
            // converted to milliseconds.
            File.AppendAllText(log, "OZET sure=" + sure + " seviye=" + GameManager.I.Seviye + " baygin=" + dus + " takilmaKosu=" + TakilmaOlcer.Takilma + " sicramaKare=" + TakilmaOlcer.Sicrama + " enUzunKare=" + (TakilmaOlcer.EnUzun * 1000f).ToString("0") + "ms ortFps=" + (fpsTop / Mathf.Max(1, fpsN)).ToString("0") + " enDusukFps=" + enDusukFps.ToString("0") + System.Environment.NewLine);
            GameSettings.Aktif.demoIzleyici = eskiDemo;
            // Only demoIzleyici is restored before saving.
            GameSettings.Aktif.Kaydet();
            Application.Quit();
        }

        // Kare sonunda ekran görüntüsünü verilen yola kaydeder.
        private static IEnumerator Kare(string yol)
        {
            // Waiting for end of frame means the capture is requested after the frame has finished
            // rendering.
            yield return new WaitForEndOfFrame();
            ScreenCapture.CaptureScreenshot(yol);
            // One more frame passes before the caller resumes.
            yield return null;
        }

        // -hediyekare: her hediyeden sonra bir kare alır; hediyenin etkisini hediye.txt'ye yazar.
        private IEnumerator HediyeKare(string klasor)
        {
            Directory.CreateDirectory(klasor);
            string log = Path.Combine(klasor, "hediye.txt");
            var inp = PlatformInputManager.I;
            bool eskiDemo = GameSettings.Aktif.demoIzleyici;
            GameSettings.Aktif.demoIzleyici = false;
            // First-person mode is switched off for this session, and the setting is not put back
            // at the end.
            GameSettings.Aktif.fpsKamera = false;
            yield return new WaitForSecondsRealtime(1.5f);
            Ayarlar.I.Hazirim();
            yield return new WaitForSeconds(1f);
            // This adds 200 s to whatever remains, instead of setting the timer to a target value.
            BombController.I.SureEkle(200f);
            inp.zorlaHareket = new Vector2(0f, 0.6f);
            // tabela and mik are parallel arrays of gift name and amount. "Rose" appears twice, so
            // its shots and log lines repeat with different numbers.
            string[] tabela = { "Rose", "Hand Heart", "Rosa", "G.O.A.T. Busker", "Doughnut", "Hat and Mustache", "Rose", "Money Gun", "Money Rain", "Friendship Necklace", "Tiny Diny", "Perfume", "Kiss" };
            int[] mik = { 1, 100, 10, 20, 30, 99, 1, 500, 500, 10, 10, 20, 150 };
            for (int i = 0; i < tabela.Length; i++)
            {
                // The win count is read before the gift so the log can show it before and after.
                int w0 = GameManager.I.Win;
                Hediyeler.Hediye(new Izleyici { ad = "Deneme" + i }, tabela[i], 0L, 1, mik[i]);
                // Doughnut gets 2.2 s before its shot, and every other gift gets 1.3 s.
                yield return new WaitForSeconds(tabela[i] == "Doughnut" ? 2.2f : 1.3f);
                yield return Kare(Path.Combine(klasor, (i + 1).ToString("00") + "_" + Hediyeler.Sade(tabela[i]) + ".png"));
                var ea = Eylemler.I;
                // The log line records what Hediyeler.Bul returns for the same name and amount,
                // the win change, and timers from Eylemler. "-" is written when Eylemler.I is
                // missing.
                File.AppendAllText(log, tabela[i] + " -> " + Hediyeler.Bul(tabela[i], 0L, mik[i]) + " win " + w0 + "->" + GameManager.I.Win + " ters=" + (ea ? ea.TersKalan.ToString("0") : "-") + " buz=" + (ea ? ea.BuzKalan.ToString("0") : "-") + " kalkan=" + (ea ? ea.KalkanKalan.ToString("0") : "-") + " bombaKalan=" + BombController.I.Kalan.ToString("0.0") + " baygin=" + PlayerController.I.Baygin + System.Environment.NewLine);
                yield return new WaitForSeconds(1.5f);
            }
            inp.zorlaHareket = null;
            GameSettings.Aktif.demoIzleyici = eskiDemo;
            Application.Quit();
        }

        // -kalkkare [-tps]: FPS kamerada önce farklı eğimlerde kareler alır; sonra her hediyede
        // baygınlıktan kalkışı izler, kalkıştan sonra 0,5 sn arayla kareler alıp yönleri kalk.txt'ye yazar.
        private IEnumerator KalkKare(string klasor)
        {
            Directory.CreateDirectory(klasor);
            string log = Path.Combine(klasor, "kalk.txt");
            var inp = PlatformInputManager.I;
            bool tps = System.Array.IndexOf(System.Environment.GetCommandLineArgs(), "-tps") >= 0;
            GameSettings.Aktif.demoIzleyici = false;
            // First-person mode is on unless -tps is present. The previous value is not saved or
            // restored here.
            GameSettings.Aktif.fpsKamera = !tps;
            yield return new WaitForSecondsRealtime(1.5f);
            Ayarlar.I.Hazirim();
            yield return new WaitForSeconds(1f);
            BombController.I.SureEkle(200f);
            var p = PlayerController.I;
            // Only in first-person mode are shots taken at tilts of 35, 50 and 62, after which the
            // tilt goes back to 12.
            if (!tps)
            {
                inp.zorlaHareket = new Vector2(0f, 0.5f);
                foreach (float eg in new[] { 35f, 50f, 62f })
                {
                    ThirdPersonCamera.I.FpsEgim = eg;
                    yield return new WaitForSeconds(0.6f);
                    yield return Kare(Path.Combine(klasor, "asagi_" + eg + ".png"));
                }
                ThirdPersonCamera.I.FpsEgim = 12f;                                          // varsayılan geri
            }
            // Six rounds are played. Round 1 sends one Rose and the others send 30 Doughnuts.
            for (int k = 0; k < 6; k++)
            {
                inp.zorlaHareket = new Vector2(0f, 1f);
                // Forward running is logged for 1 s before the gift, but only the last five 0.1 s
                // steps are written, as ONCE lines.
                for (int kr = 0; kr < 10; kr++) { yield return new WaitForSeconds(0.1f); if (kr >= 5) File.AppendAllText(log, k + " ONCE " + p.Rig.DbgYon + System.Environment.NewLine); }
                Hediyeler.Hediye(new Izleyici { ad = "Deneme" }, k == 1 ? "Rose" : "Doughnut", 0L, 1, k == 1 ? 1 : 30);
                float t0 = Time.time;
                int kare = 0;
                bool kalkti = false; float kalkZ = 0;
                while (Time.time - t0 < 9f)
                {
                    // The stand-up moment is the first check after 0.5 s where the player is not
                    // fainted. If the gift never knocks the player down, this fires at about 0.5
                    // s.
                    if (!kalkti && !p.Baygin && Time.time - t0 > 0.5f) { kalkti = true; kalkZ = Time.time; File.AppendAllText(log, k + " KAYMA " + p.Rig.SonKayma.ToString("0.000") + " m" + System.Environment.NewLine); }
                    if (kalkti)
                    {
                        Vector3 h0 = p.Hiz; h0.y = 0;
                        // The signed yaw from the body's facing to its horizontal velocity is
                        // measured. Speeds of 0.5 or less log 0.
                        float hareketAci = h0.magnitude > 0.5f ? Vector3.SignedAngle(p.Model.forward, h0, Vector3.up) : 0;
                        File.AppendAllText(log, k + " t=" + (Time.time - kalkZ).ToString("0.00") + " kokYaw=" + p.Model.eulerAngles.y.ToString("0") + " hareket-kok=" + hareketAci.ToString("0") + " kamYaw=" + UnityEngine.Mathf.Repeat(ThirdPersonCamera.I.yaw, 360).ToString("0") + " bomba=" + (BombController.I.Elde ? 1 : 0) + " girdiYon=" + PlatformInputManager.I.Hareket.ToString("0.0") + " " + p.Rig.DbgYon + System.Environment.NewLine);
                        // Shot number k is taken once k × 0.5 s have passed since standing up, so
                        // shot 0 is taken immediately. At most 8 shots are taken, 0.5 s apart.
                        if (Time.time - kalkZ > kare * 0.5f && kare < 8) { yield return Kare(Path.Combine(klasor, k + "_" + kare.ToString("00") + ".png")); kare++; }
                        // Each round ends 4.5 s after standing up, or after 9 s in total if
                        // standing up comes late or never.
                        if (Time.time - kalkZ > 4.5f) break;
                    }
                    yield return new WaitForSeconds(0.1f);
                }
            }
            inp.zorlaHareket = null;
            Application.Quit();
        }

        // -menukare: açılış rehberi + animasyonlu oyun menüsü
        private IEnumerator MenuKare(string klasor)
        {
            Directory.CreateDirectory(klasor);
            // The rehber setting is turned on before the opening shot, which is taken after 3 s of
            // real time.
            GameSettings.Aktif.rehber = true;
            yield return new WaitForSecondsRealtime(3f);
            yield return Kare(Path.Combine(klasor, "1_acilis.png"));
            // The menu is shown for one shot and then hidden again before play starts.
            Ayarlar.I.MenuGoster(true);
            yield return new WaitForSecondsRealtime(0.6f);
            yield return Kare(Path.Combine(klasor, "2_menu.png"));
            Ayarlar.I.MenuGoster(false);
            Ayarlar.I.Hazirim();
            PlatformInputManager.I.zorlaHareket = new Vector2(0f, 0.8f);
            yield return new WaitForSeconds(2f);
            // Three gifts are sent 0.5 s apart, with amounts from the parallel h array, before the
            // two in-game shots.
            string[] hediye = { "Rose", "Money Gun", "Perfume" };
            int[] h = { 1, 500, 20 };
            for (int i = 0; i < hediye.Length; i++)
            {
                Hediyeler.Hediye(new Izleyici { ad = "Deneme" + i }, hediye[i], 0L, 1, h[i]);
                yield return new WaitForSeconds(0.5f);
            }
            yield return new WaitForSeconds(1.5f);
            yield return Kare(Path.Combine(klasor, "3_oyun.png"));
            yield return new WaitForSeconds(4f);
            yield return Kare(Path.Combine(klasor, "4_oyun.png"));
            PlatformInputManager.I.zorlaHareket = null;
            Application.Quit();
        }
    }
}
