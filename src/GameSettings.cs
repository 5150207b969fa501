/*
 * Holds the persistent settings as JSON in persistentDataPath. Aktif loads them lazily on first
 * access and falls back to defaults when the file is missing or cannot be read. Every load and
 * save clamps the values to fixed ranges. Kaydet writes nothing when automation arguments are on
 * the command line.
 */
using System.IO;
using UnityEngine;

namespace ObneRex
{
    /// <summary>Settings ekranının kalıcı ayarları.</summary>
    [System.Serializable]
    public class GameSettings
    {
        public bool mobilKontrol;
        /// <summary>
        /// Bomb timer in seconds (8–120). GameManager uses it to arm the bomb and to refill it at
        /// checkpoints.
        /// </summary>
        public int bombaSuresi = 30;
        public int seviyeUzunlugu = 4;        // kaç platform dilimi
        public float kosuHizi = 7f;
        public float kameraHassasiyeti = 1f;
        public int saplakGucu = 8;            // saplak gücü (1–20)
        public bool bombaDussun = true;
        public int kalite = 2;                // 0 Düşük, 1 Orta, 2 Yüksek
        public float anaSes = 1f;
        public float sesDuzeyi = .8f;
        public float muzikDuzeyi = .5f;       // müzik düzeyi
        public float uyariDuzeyi = .8f;       // bomba uyarı tiki/flaşı düzeyi (0 = sessiz/sabit ışık)
        public bool demoIzleyici = true;      // boşta oyun kendini oynayınca izleyici kamerası
        public bool dikey = true;             // true: telefon gibi dikey; false: yatay
        public bool rehber = true;            // true: hedef marker + yürüme okları gösterilir
        public bool isimEtiketi = true;       // herkesin üstünde isim plakası
        public bool fpsKamera = true;         // birinci şahıs kamera

        /// <summary>
        /// Cached instance; Yukle replaces it.
        /// </summary>
        static GameSettings aktif;
        public static GameSettings Aktif
        {
            get
            {
                if (aktif == null) Yukle();
                return aktif;
            }
        }

        static string Yol => Path.Combine(Application.persistentDataPath, "ayarlar.json");

        public static void Yukle()
        {
            try
            {
                // A missing file leaves aktif null, so the default object is used below.
                aktif = File.Exists(Yol) ? JsonUtility.FromJson<GameSettings>(File.ReadAllText(Yol)) : null;
            }
            catch (System.Exception e)
            {
                Debug.LogWarning("Ayar okunamadi: " + e.Message);
                aktif = null;
            }
            if (aktif == null) aktif = new GameSettings();
            else if (File.Exists(Yol) && !File.ReadAllText(Yol).Contains("anaSes"))
            {
                // Bu alanlar varsayılanlı (1 / .8) eklendi; eski ayar dosyasında yoklar.
                aktif.anaSes = 1f;
                aktif.uyariDuzeyi = .8f;
            }
            // Clamps hand-edited values too; for example, bombaSuresi 200 becomes 120.
            aktif.Sinirla();
        }

        public void Kaydet()
        {
            // Clamping happens even when the write is skipped, so the in-memory values are always
            // kept in range.
            Sinirla();
            // Otomatik denetler (-pilot/-...kare) kalıcı ayarı devirmesin.
            foreach (string a in System.Environment.GetCommandLineArgs())
                if (a == "-pilot" || (a.StartsWith("-") && a.EndsWith("kare")))
                    return;
            try { File.WriteAllText(Yol, JsonUtility.ToJson(this, true)); }
            catch (System.Exception e) { Debug.LogWarning("Ayar yazilamadi: " + e.Message); }
        }

        public void Sinirla()
        {
            // Ranges: timer 8–120 s, 1–10 slices, speed 3–14, camera sensitivity 0.2–3, slap 1–20,
            // quality 0–2, each volume 0–1.
            bombaSuresi = Mathf.Clamp(bombaSuresi, 8, 120);
            seviyeUzunlugu = Mathf.Clamp(seviyeUzunlugu, 1, 10);
            kosuHizi = Mathf.Clamp(kosuHizi, 3f, 14f);
            kameraHassasiyeti = Mathf.Clamp(kameraHassasiyeti, .2f, 3f);
            saplakGucu = Mathf.Clamp(saplakGucu, 1, 20);
            kalite = Mathf.Clamp(kalite, 0, 2);
            sesDuzeyi = Mathf.Clamp01(sesDuzeyi);
            muzikDuzeyi = Mathf.Clamp01(muzikDuzeyi);
            anaSes = Mathf.Clamp01(anaSes);
            uyariDuzeyi = Mathf.Clamp01(uyariDuzeyi);
        }
    }
}
