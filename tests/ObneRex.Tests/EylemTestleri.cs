/*
 * Drives the game through its own frame stepping and checks what viewers' gifts and queued actions
 * do to the run. Each test starts the game, queues actions through the event dispatcher or gifts
 * through Hediyeler, advances frames or seconds, then reads the singletons' state, the on-screen
 * texts and the runner's knock events. Actions play one at a time, so several tests queue two or
 * three and time when each one lands. Every test ends by requiring that no errors were logged.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.LowLevel;
using UnityEngine.UI;
using Xunit;

namespace ObneRex.Tests
{
    /// <summary>Levels 1–100, gifts into actions, the actions one at a time and the chaos meter.</summary>
    public class EylemTestleri
    {
        static readonly Izleyici Elif = new Izleyici { ad = "Elif" };

        static EventDispatcher Sira => EventDispatcher.I;
        static Eylemler Ey => Eylemler.I;
        static BombController Bomba => BombController.I;

        /// <summary>Every knock the runner takes: the hit, the knock-down time and the unscaled time.</summary>
        static List<(Vector3 darbe, float baygin, float t)> Darbeler()
        {
            // Subscribes to the runner's knock event and records each knock with the unscaled
            // time, so gaps between knocks stay measurable while slow motion scales game time down
            // to 0.3. The handler is never removed, so it belongs after the game is started, as
            // each test here does.
            var l = new List<(Vector3, float, float)>();
            PlayerController.I.Savruldu += (d, b, _) => l.Add((d, b, Time.unscaledTime));
            return l;
        }

        /// <summary>
        /// Horizontal length only: a hit of (3, 9, 4) gives 5, leaving out the upward part.
        /// </summary>
        static float Yatay(Vector3 v) => new Vector3(v.x, 0f, v.z).magnitude;

        /// <summary>
        /// Builds the exact card text for a viewer and action, with two spaces before the coloured
        /// action name; texts are compared whole, so any change in spacing or markup breaks the
        /// matches.
        /// </summary>
        static string Kart(string ad, string eylem) => "@" + ad + "  <color=#FFD54A>" + eylem + "</color>";

        // Names of the parts every level has; what else stands in a module's stretch is the module.
        static readonly string[] ORTAK = { "Dikme", "Taban", "Direk", "Reklam", "KenarProfil", "Cizgi", "Zemin", "Alt",
            "PlatformSerit", "ReklamDuvar", "Korkuluk", "AltKorkuluk", "Duvar", "Kemer", "Bitis", "Baslangic", "Kusak", "Capraz" };

        // One part of each module that level 1 cannot have, with the level the module opens at.
        static readonly Dictionary<string, int> ACILIS = new()
        {
            { "AlcakCubuk", 3 }, { "CekicMil", 4 }, { "Supurge", 6 }, { "Platform", 2 }, { "LazerTetik", 9 },
            { "PresCati", 14 }, { "TopAtici", 18 }, { "SuIsik", 5 }, { "IticiYuva", 11 }, { "BantKasa", 8 },
            { "PervaneMil", 7 }, { "Trambolin", 3 }, { "KutukAtici", 10 }, { "Karo", 12 }, { "KapanDuvar", 16 },
            { "Mafsal", 6 }, { "Piston", 5 }
        };

        /// <summary>
        /// Names of the level generator's active children, sorted; Pencere sorts the same way, so
        /// the two arrays match whatever order the levels sit in, even though "Seviye_10" sorts
        /// before "Seviye_9" as text.
        /// </summary>
        static string[] Kurulu() => LevelGenerator.I.transform.Cast<Transform>()
            .Where(t => t.gameObject.activeSelf).Select(t => t.name).OrderBy(a => a).ToArray();

        /// <summary>
        /// Expected level roots from alt to ust inclusive: Pencere(98, 100) gives Seviye_98,
        /// Seviye_99 and Seviye_100.
        /// </summary>
        static string[] Pencere(int alt, int ust) =>
            Enumerable.Range(alt, ust - alt + 1).Select(s => "Seviye_" + s).OrderBy(a => a).ToArray();

        /// <summary>Checks level n as built with the given module count and returns its parts' names.</summary>
        static HashSet<string> SeviyeDenetle(int n, int modul)
        {
            // Level n's root; if that level is not built, the lines below throw instead of failing
            // an assertion.
            var kok = LevelGenerator.I.transform.Find("Seviye_" + n);
            // Levels are laid end to end, 28 units plus 18 per module each: with 4 modules a level
            // is 100 long, so level 3 starts at z = 200.
            Assert.Equal((n - 1) * (28f + modul * 18f), kok.localPosition.z);
            var bas = kok.Find("Baslangic");
            Assert.Equal(new Vector3(0f, 0.05f, -2f), bas.localPosition);
            // The game's start point has to be this very level's start transform, not another
            // object at the same place.
            Assert.Same(bas, GameManager.I.baslangic);
            var kapi = kok.GetComponentInChildren<FinishGate>();
            Assert.Equal(n, kapi.seviye);
            Assert.True(kapi.GetComponent<BoxCollider>().isTrigger);
            // The gate's parent sits after an 8-unit lead-in, the module stretches and 8 more
            // units: 8 + 4 × 18 + 8 = 88 for four modules.
            Assert.Equal(8f + modul * 18f + 8f, kapi.transform.parent.localPosition.z);
            Assert.Equal(n == 100 ? "BİTİŞ" : "CHECKPOINT", kok.Find("Bitis").GetComponentInChildren<TextMesh>().text);
            // Every child whose name is not in ORTAK is taken as a module part.
            var parcalar = kok.Cast<Transform>().Where(c => !ORTAK.Contains(c.name)).ToList();
            // Module i owns the stretch from 8 + 18i up to but not including 26 + 18i, so for i =
            // 2 that is 44 to 62; each stretch must hold at least one part, or the level has an
            // empty slot.
            for (int i = 0; i < modul; i++)
                Assert.Contains(parcalar, c => c.localPosition.z >= 8f + 18f * i && c.localPosition.z < 26f + 18f * i);
            // The names let the caller see which modules this level used.
            return parcalar.Select(c => c.name).ToHashSet();
        }

        [Fact]
        public void SeviyelerKurulurPencereIlerlerUzunlukDegisinceYenidenKurulur()
        {
            Oyun.Baslat();
            // First level at which each module's marker part was seen.
            var ilk = new Dictionary<string, int>();
            for (int n = 1; n <= 100; n++)
            {
                if (n > 1)
                {
                    // Moves one level on and lets one frame pass so the window is rebuilt before
                    // it is checked.
                    GameManager.I.SeviyeDegistir(1);
                    Oyun.Kare();
                }
                Assert.Equal(n, GameManager.I.Seviye);
                // Only the level before, the current one and the two after stay built, clipped to
                // 1..100: level 1 keeps 1–3, level 50 keeps 49–52, level 100 keeps 99–100.
                Assert.Equal(Pencere(Mathf.Max(1, n - 1), Mathf.Min(100, n + 2)), Kurulu());
                foreach (var ad in SeviyeDenetle(n, 4))
                    if (ACILIS.ContainsKey(ad) && !ilk.ContainsKey(ad)) ilk[ad] = n;
                // After each level change the runner stands within 0.3 of the new start.
                Assert.True((PlayerController.I.transform.position - GameManager.I.baslangic.position).magnitude < 0.3f);
            }
            // Each module comes in on the way, never before the level it opens at.
            Assert.All(ACILIS, kv => Assert.InRange(ilk.GetValueOrDefault(kv.Key), kv.Value, 100));

            // A longer track from the host keys rebuilds the window with six modules a level.
            Oyun.Tus(Key.NumpadMultiply);
            // After the two presses the track is checked with six modules a level instead of four.
            Oyun.Tus(Key.NumpadMultiply);
            // Clears the log so only the rebuild lines caused by the next change are counted.
            Oyun.Log.Clear();
            // From 100 back to 99, whose window is 98–100.
            GameManager.I.SeviyeDegistir(-1);
            Oyun.Kare();
            Assert.Equal(Pencere(98, 100), Kurulu());
            // Each rebuild logs a line starting with SEVIYE_KUR and the level; only the first two
            // words are compared, and exactly these three in this order are allowed, so every
            // level in the window was rebuilt for the longer track.
            Assert.Equal(new[] { "SEVIYE_KUR 98", "SEVIYE_KUR 99", "SEVIYE_KUR 100" },
                Oyun.Log.Where(l => l.StartsWith("SEVIYE_KUR")).Select(l => string.Join(" ", l.Split(' ').Take(2))));
            // With six modules level 99 starts at 98 × (28 + 108) = 13328 and its gate stands at 8
            // + 108 + 8 = 124.
            SeviyeDenetle(99, 6);
            Assert.Empty(Oyun.Hatalar());
        }

        [Fact]
        public void HediyeTablodanVeTaslaktanEylemOlurBilinmeyenYalnizKart()
        {
            Oyun.DemosuzBaslat();
            var darbeler = Darbeler();

            // The local table: a rose slaps, the busker ices the track whatever its spelling.
            Hediyeler.Hediye(Elif, "Rose", 0, 1, 1);
            // The card appears at once, while the slap itself lands within the next second.
            Assert.Contains(Kart("Elif", "ŞAPLAK"), Oyun.Metinler());
            Assert.True(Oyun.Bekle(() => darbeler.Count == 1, 1f));
            // The lower-case name still maps to the ice action, which lasts 10 s.
            Hediyeler.Hediye(Elif, "goat busker", 0, 1, 20);
            Assert.True(Oyun.Bekle(() => Ey.BuzKalan > 0f, 1f));
            Assert.Equal(10f, Ey.BuzKalan, 0.1f);

            // An unknown gift is only a card, under its Turkish name.
            float bar = ChaosManager.I.Bar;
            // Kiss is not in the local table: it shows a card under its Turkish name but queues no
            // action, so the chaos bar does not move.
            Hediyeler.Hediye(Elif, "Kiss", 0, 3, 1);
            Assert.Contains(Kart("Elif", "ÖPÜCÜK"), Oyun.Metinler());
            Assert.Equal(bar, ChaosManager.I.Bar);

            // The server's draft by name and by id, with its multipliers; a gift outside the draft
            // keeps the local table's action. 2.5 is not a duration step, so it counts as 1.
            Baglanti.I.Isle("{\"type\":\"ayarlar\",\"ayarlar\":{\"hediyeler\":[{\"aksiyon\":\"shield\",\"hediye\":\"Rose\"}," +
                "{\"aksiyon\":\"DevKafa\",\"hediye\":\"\",\"hediyeId\":7934}]," +
                "\"eylemAyar\":{\"Kalkan\":{\"sure\":2},\"DevKafa\":{\"sure\":2.5},\"Win50\":{\"guc\":1.5}}}}");
            // The settings message mapped Rose to the shield by name; the shield's duration step 2
            // doubles 15 s to 30 s.
            Hediyeler.Hediye(Elif, "Rose", 0, 1, 1);
            Assert.Contains(Kart("Elif", "KALKAN"), Oyun.Metinler());
            Assert.True(Oyun.Bekle(() => Ey.KalkanKalan > 0f, 1f));
            Assert.Equal(30f, Ey.KalkanKalan, 0.1f);
            // Matched by id alone, since the draft entry's name is empty; the 2.5 step counts as
            // 1, so big head keeps its 15 s.
            Hediyeler.Hediye(Elif, "Yeni Hediye", 7934, 1, 1);
            Assert.True(Oyun.Bekle(() => Ey.DevKafaKalan > 0f, 1f));
            Assert.Equal(15f, Ey.DevKafaKalan, 0.1f);
            int win = GameManager.I.Win;
            // Money Gun is outside the draft and keeps its local action, +50 wins, which the
            // strength 1.5 raises to 75.
            Hediyeler.Hediye(Elif, "Money Gun", 0, 1, 500);
            Assert.True(Oyun.Bekle(() => GameManager.I.Win != win, 1f));
            Assert.Equal(win + 75, GameManager.I.Win);
            // Rose now gives a shield, so the only knock is still the first slap.
            Assert.Single(darbeler);

            // Actions turned off: the card under the action's name, and nothing else.
            Baglanti.I.Isle("{\"type\":\"ayarlar\",\"ayarlar\":{\"eylemler\":\"kapali\"}}");
            // The bar is read after actions are turned off; it must stay the same.
            bar = ChaosManager.I.Bar;
            Hediyeler.Hediye(new Izleyici { ad = "Mert" }, "Rose", 0, 1, 1);
            // With actions off, Rose's card reads ŞAPLAK rather than KALKAN, and a second later
            // there is still no new knock and no bar change.
            Assert.Contains(Kart("Mert", "ŞAPLAK"), Oyun.Metinler());
            Oyun.Sure(1f);
            Assert.Single(darbeler);
            Assert.Equal(bar, ChaosManager.I.Bar);
            Assert.Empty(Oyun.Hatalar());
        }

        [Fact]
        public void SaplakVeSuperTokatFirlatirSiradakiBekler()
        {
            Oyun.DemosuzBaslat();
            var darbeler = Darbeler();
            // The super slap is queued first, so it plays first and the slap waits behind it.
            Sira.Ekle(Eylem.SuperTokat, Elif);
            Sira.Ekle(Eylem.Saplak, Elif);
            Oyun.Kare();
            // The super slap plays in slow motion and keeps the slap behind it waiting.
            Assert.True(Ey.Mesgul);
            // Game time runs at 0.3 while the super slap plays.
            Assert.Equal(0.3f, Time.timeScale);
            Assert.Contains("SÜPER TOKAT!", Oyun.Metinler());
            Assert.Contains("@Elif", Oyun.Metinler());
            Assert.True(Oyun.Bekle(() => darbeler.Count == 1, 1f));
            // The super slap knocks him down for 3 s, with a horizontal hit of 26 × 70 = 1820 and
            // an upward part of 9 × 70 = 630.
            Assert.Equal(3f, darbeler[0].baygin);
            Assert.Equal(26f * 70f, Yatay(darbeler[0].darbe), 0.5f);
            Assert.Equal(9f * 70f, darbeler[0].darbe.y, 0.5f);
            Assert.True(PlayerController.I.Baygin);
            // The knock also costs him the bomb.
            Assert.False(Bomba.Elde);
            Oyun.Kare();
            // One frame later Rig.KalcaHizi points along the hit, its dot product with it being
            // positive.
            Assert.True(Vector3.Dot(PlayerController.I.Rig.KalcaHizi, darbeler[0].darbe) > 0f);

            Assert.True(Oyun.Bekle(() => !Ey.Mesgul, 2f));
            // Unscaled time at which the super slap let go of the queue; the slap's delay is
            // measured from here.
            float serbest = Time.unscaledTime;
            Assert.Equal(1f, Time.timeScale);
            Assert.Single(darbeler);
            // Then the plain slap, after the super slap's retreat (0.5 s) and cooldown (0.4 s).
            Assert.True(Oyun.Bekle(() => darbeler.Count == 2, 2f));
            // 0.5 s retreat plus 0.4 s cooldown is 0.9 s; the accepted window starts 0.2 s beyond
            // that and ends at 1.5 s.
            Assert.InRange(darbeler[1].t - serbest, 1.1f, 1.5f);
            Assert.Equal(1.4f, darbeler[1].baygin);
            Assert.Contains(Kart("Elif", "ŞAPLAK"), Oyun.Metinler());
            // A plain slap knocks for 1.4 s with horizontal force (8 + 0.9 × saplakGucu) × 70;
            // with saplakGucu 10 that is 17 × 70 = 1190.
            Assert.Equal((8f + GameSettings.Aktif.saplakGucu * 0.9f) * 70f, Yatay(darbeler[1].darbe), 0.5f);
            Assert.Empty(Oyun.Hatalar());
        }

        [Fact]
        public void SeviyeSureVeWinEylemleri()
        {
            Oyun.DemosuzBaslat();
            // Three seconds of running so the bomb is counting down before the level actions.
            Oyun.Sure(3f);
            // Level up and down keep the bomb's remaining time, one per 0.8 s cooldown.
            float kalan = Bomba.Kalan;
            // Two level-ups and one level-down: the first plays on the next frame and each later
            // one waits out a 0.8 s cooldown.
            Sira.Ekle(Eylem.SeviyeAtla, Elif);
            Sira.Ekle(Eylem.SeviyeAtla, Elif);
            Sira.Ekle(Eylem.SeviyeDus, Elif);
            Oyun.Kare();
            // From level 1 to 2 without stopping the run.
            Assert.Equal(2, GameManager.I.Seviye);
            Assert.Equal(OyunDurumu.Kosuyor, GameManager.I.Durum);
            Assert.Equal(kalan, Bomba.Kalan, 0.05f);
            Assert.Contains("+1 SEVİYE", Oyun.Metinler());
            // 0.75 s is inside the 0.8 s cooldown, so the second level-up has not played; 0.1 s
            // more and it has.
            Oyun.Sure(0.75f);
            Assert.Equal(2, GameManager.I.Seviye);
            Oyun.Sure(0.1f);
            Assert.Equal(3, GameManager.I.Seviye);
            Assert.True(Oyun.Bekle(() => GameManager.I.Seviye == 2, 1f));
            Assert.Contains("-1 SEVİYE", Oyun.Metinler());
            // The bomb kept counting through all three changes: about 1.7 s passed since kalan was
            // read, and none of the changes refilled it.
            Assert.Equal(kalan - 1.7f, Bomba.Kalan, 0.1f);
            Assert.True(Bomba.Isliyor);

            // +5 s, and -5 s never below 2 s left.
            Oyun.Sure(1f);
            // Read after a further second, past the level-down's cooldown.
            kalan = Bomba.Kalan;
            Sira.Ekle(Eylem.SureEkle, Elif);
            Oyun.Kare();
            // +5 s lands on the next frame.
            Assert.Equal(kalan + 5f, Bomba.Kalan, 0.05f);
            Assert.Contains("+5 SN", Oyun.Metinler());
            // Sets the bomb to exactly 4 s left, whatever it held.
            Bomba.SureEkle(4f - Bomba.Kalan);
            Sira.Ekle(Eylem.SureAzalt, Elif);
            Sira.Ekle(Eylem.SureAzalt, Elif);
            Oyun.Sure(0.4f);
            // 4 − 5 would be −1, so the floor holds the bomb at 2 s.
            Assert.Equal(2f, Bomba.Kalan, 0.05f);
            Assert.Contains("SÜRE AZALDI!", Oyun.Metinler());
            Oyun.Sure(0.3f);
            // It then counts down as usual, 2 → 1.7 over 0.3 s.
            Assert.Equal(1.7f, Bomba.Kalan, 0.05f);
            // Adds 20 s so the bomb cannot run out, and lets 0.4 s pass before the win actions are
            // queued.
            Bomba.SureEkle(20f);
            Oyun.Sure(0.4f);

            // +50 win and the win reset, both kept in PlayerPrefs.
            int win = GameManager.I.Win;
            Sira.Ekle(Eylem.Win50, Elif);
            Sira.Ekle(Eylem.WinSil, Elif);
            Oyun.Kare();
            Assert.Equal(win + 50, GameManager.I.Win);
            // The new total is written to PlayerPrefs under "win" at once.
            Assert.Equal(win + 50, PlayerPrefs.GetInt("win"));
            Assert.Contains("+50 WIN!", Oyun.Metinler());
            // The reset waits its turn behind +50, then sets both the game's count and the stored
            // value to 0.
            Assert.True(Oyun.Bekle(() => GameManager.I.Win == 0, 1f));
            Assert.Equal(0, PlayerPrefs.GetInt("win"));
            Assert.Contains("WIN SIFIR!", Oyun.Metinler());
            Assert.Empty(Oyun.Hatalar());
        }

        [Fact]
        public void ResetGeriSayimiKalkanlaDururSonundaSeviyeBir()
        {
            Oyun.DemosuzBaslat();
            // 200 extra seconds keep the bomb from running out during the 60 s countdown.
            Bomba.SureEkle(200f);
            // Moves to level 5, so the reset's return to level 1 can be told apart.
            GameManager.I.SeviyeDegistir(4);
            var r = ResetKiyameti.I;

            // A shield won with no countdown running is stocked and takes the next reset.
            r.Kalkan(Elif);
            // A shield with no countdown running goes into stock, shown as KALKAN: 1.
            Oyun.Kare();
            Assert.Equal(1, r.KalkanStok);
            Assert.Contains("KALKAN: 1", Oyun.Metinler());
            // The stocked shield is spent on this reset, which never starts.
            Sira.Ekle(Eylem.Reset, Elif);
            Oyun.Kare();
            Assert.Contains("RESET ENGELLENDİ", Oyun.Metinler());
            Assert.False(r.Aktif);
            Assert.Equal(0, r.KalkanStok);

            // A shield during the countdown stops it.
            Sira.Ekle(Eylem.Reset, Elif);
            // With no stock left, the reset starts its countdown.
            Assert.True(Oyun.Bekle(() => r.Aktif, 1f));
            Assert.Contains("RESET KIYAMETİ!", Oyun.Metinler());
            // A shield during the countdown stops it straight away and is not stocked.
            r.Kalkan(Elif);
            Assert.False(r.Aktif);
            Assert.Equal(0, r.KalkanStok);
            Assert.Contains("RESET DURDURULDU", Oyun.Metinler());

            // Unchecked, 60 s later the run is back at level 1.
            Oyun.Sure(0.6f);
            Sira.Ekle(Eylem.Reset, Elif);
            // Two frames let the countdown start and show 60.
            Oyun.Kare(2);
            Assert.Contains("RESET  60", Oyun.Metinler());
            // Each frame now advances exactly 0.1 s, so frame counts become seconds: 590 frames
            // are 59 s.
            Time.captureDeltaTime = 0.1f;
            Oyun.Kare(590);
            Assert.Equal(5, GameManager.I.Seviye);
            // About 1 s of the 60 is left, and the run is still on level 5.
            Assert.InRange(r.Kalan, 0.5f, 1.5f);
            Assert.Contains("RESET  ", Oyun.Metinler());
            // 12 more frames (1.2 s) run the countdown out: back to level 1, the run waiting and
            // the countdown text gone.
            Oyun.Kare(12);
            Assert.Equal(1, GameManager.I.Seviye);
            Assert.Equal(OyunDurumu.Bekliyor, GameManager.I.Durum);
            Assert.False(r.Aktif);
            Assert.DoesNotContain("RESET  ", Oyun.Metinler());
            Assert.Empty(Oyun.Hatalar());
        }

        /// <summary>
        /// Every slice title the wheel can show; the test waits for a Baslik text holding one of
        /// them.
        /// </summary>
        static readonly string[] DILIM = { "+3 SEVİYE", "-3 SEVİYE", "TERS KONTROL", "MUZ YAĞMURU", "DEV KAFA", "RESET", "KALKAN" };

        [Fact]
        public void KaosCarkiZamaniDurdururDilimininEtkisiniUygular()
        {
            Oyun.DemosuzBaslat();
            // Level 5, so +3 and −3 land on 8 and 2.
            GameManager.I.SeviyeDegistir(4);
            int win = GameManager.I.Win;
            // A +50 queued behind the wheel shows whether the wheel holds the queue.
            Sira.Ekle(Eylem.Cark, Elif);
            Sira.Ekle(Eylem.Win50, Elif);
            Oyun.Kare();
            Assert.True(Cark.I.Donuyor);
            // The wheel stops game time entirely while it spins.
            Assert.Equal(0f, Time.timeScale);
            Assert.Contains("@Elif çevirdi", Oyun.Metinler());
            float kalan = Bomba.Kalan;
            // Two seconds pass with time stopped: the bomb's time has not moved and the +50 has
            // not played.
            Oyun.Sure(2f);
            // Time stands and the next action waits while the wheel spins.
            Assert.Equal(kalan, Bomba.Kalan);
            Assert.Equal(win, GameManager.I.Win);
            Text baslik = null;
            // Waits until the title shows the slice the wheel landed on; its text is kept because
            // the switch below depends on it.
            Assert.True(Oyun.Bekle(() => (baslik = Object.FindObjectsByType<Text>(FindObjectsSortMode.None)
                .FirstOrDefault(t => t.name == "Baslik" && DILIM.Contains(t.text))) != null, 3f));
            string dilim = baslik.text;
            Assert.True(Oyun.Bekle(() => !Cark.I.Donuyor, 2f));
            Assert.Equal(1f, Time.timeScale);
            // Each slice has its own check: reversed controls last 10 s and big head 15 s, the
            // wheel's banana rain drops 6 peels against the action's 5, a reset starts at 60 s and
            // a shield goes into stock.
            switch (dilim)
            {
                case "+3 SEVİYE": Assert.Equal(8, GameManager.I.Seviye); break;
                case "-3 SEVİYE": Assert.Equal(2, GameManager.I.Seviye); break;
                case "TERS KONTROL": Assert.Equal(10f, Ey.TersKalan, 0.1f); break;
                case "MUZ YAĞMURU": Assert.True(Oyun.Bekle(() => Object.FindObjectsByType<Muz>(FindObjectsSortMode.None).Length == 6, 1f)); break;
                case "DEV KAFA": Assert.Equal(15f, Ey.DevKafaKalan, 0.1f); break;
                case "RESET": Assert.Equal(60f, ResetKiyameti.I.Kalan, 0.1f); break;
                case "KALKAN": Assert.Equal(1, ResetKiyameti.I.KalkanStok); break;
            }
            // Once the wheel has finished, the waiting +50 plays.
            Assert.True(Oyun.Bekle(() => GameManager.I.Win == win + 50, 1f));
            Assert.Empty(Oyun.Hatalar());
        }

        /// <summary>
        /// Counts every banana peel in the scene, including ones left from earlier actions.
        /// </summary>
        static int Muzlar() => Object.FindObjectsByType<Muz>(FindObjectsSortMode.None).Length;

        [Fact]
        public void SureliEtkilerTrolVeMuzYagmuru()
        {
            Oyun.DemosuzBaslat();
            Bomba.SureEkle(200f);
            var darbeler = Darbeler();
            var o = PlayerController.I;

            // The troll plays one of banana rain, reversed controls or ice.
            Sira.Ekle(Eylem.Trol, Elif);
            Oyun.Sure(1f);
            // Exactly one of the three effects is on: five peels, reversed controls or ice.
            Assert.Equal(1, (Muzlar() == 5 ? 1 : 0) + (Ey.TersKalan > 0f ? 1 : 0) + (Ey.BuzKalan > 0f ? 1 : 0));
            Time.captureDeltaTime = 0.1f;
            // 110 frames of 0.1 s are 11 s, past the 10 s of ice or reversed controls, so the
            // troll's effect is over before the next checks; fixed frame time is then turned off.
            Oyun.Kare(110);
            Time.captureDeltaTime = 0f;

            // Shield: no knock while it lasts.
            Sira.Ekle(Eylem.Kalkan, Elif);
            // The slap queued behind the shield must be blocked.
            Sira.Ekle(Eylem.Saplak, Elif);
            Oyun.Kare(2);
            Assert.True(o.Kalkan);
            Assert.Contains("15 SANİYE DARBE YOK", Oyun.Metinler());
            Assert.True(Oyun.Bekle(() => Oyun.Metinler().Contains("KALKAN KORUDU!"), 1.5f));
            // The shield's message was shown, no knock arrived, he stayed up and kept the bomb.
            Assert.Empty(darbeler);
            Assert.False(o.Baygin);
            Assert.True(Bomba.Elde);

            // Reversed controls: W runs backwards.
            Sira.Ekle(Eylem.Ters, Elif);
            Assert.True(Oyun.Bekle(() => Ey.TersKalan > 0f, 1f));
            Assert.Contains("TERS KONTROL!", Oyun.Metinler());
            // Holds W through a queued keyboard state; with reversed controls the forward input
            // comes out negative.
            InputSystem.QueueStateEvent(Keyboard.current, new KeyboardState(Key.W));
            Oyun.Kare();
            Assert.True(PlatformInputManager.I.Hareket.y < 0f);
            // Releases all keys so W does not stay held for the rest of the test.
            InputSystem.QueueStateEvent(Keyboard.current, new KeyboardState());

            // Big head and the ice track.
            var zemin = LevelGenerator.I.transform.Find("Seviye_1/Zemin").GetComponent<MeshRenderer>();
            // Level 1's floor material is kept to check that ice swaps it and that the end
            // restores this same instance.
            var pist = zemin.sharedMaterial;
            Sira.Ekle(Eylem.DevKafa, Elif);
            Sira.Ekle(Eylem.Buz, Elif);
            Assert.True(Oyun.Bekle(() => Ey.BuzKalan > 0f, 1.5f));
            Oyun.Kare();
            // Big head scales the head by 3; ice drops grip from 1 to 0.07 and swaps the floor's
            // material.
            Assert.Equal(3f, o.Rig.KafaOlcegi);
            Assert.Equal(0.07f, o.zeminTutusu);
            Assert.NotSame(pist, zemin.sharedMaterial);

            // Banana rain: five peels from the sky.
            int muz = Muzlar();
            // Peels already present were counted first, so the rain is checked as five more.
            Sira.Ekle(Eylem.Muz, Elif);
            Assert.True(Oyun.Bekle(() => Muzlar() == muz + 5, 1.5f));
            Assert.Contains("MUZ YAĞMURU!", Oyun.Metinler());

            // All of them run out.
            Time.captureDeltaTime = 0.1f;
            // 160 frames of 0.1 s are 16 s, past the shield's 15 s and the other effects' times;
            // everything goes back to normal and the floor gets its original material back.
            Oyun.Kare(160);
            Assert.False(o.Kalkan);
            Assert.False(PlatformInputManager.I.TersKontrol);
            Assert.Equal(1f, o.Rig.KafaOlcegi);
            Assert.Equal(1f, o.zeminTutusu);
            Assert.Same(pist, zemin.sharedMaterial);
            Assert.Empty(Oyun.Hatalar());
        }

        [Fact]
        public void KaosModuEylemlerleDolarSaplakBirBucukKat()
        {
            Oyun.DemosuzBaslat();
            var darbeler = Darbeler();
            var k = ChaosManager.I;
            Sira.Ekle(Eylem.Saplak, Elif);
            // Queuing a slap adds 6 to the bar at once, before the slap even plays.
            Assert.Equal(6f, k.Bar);
            Assert.True(Oyun.Bekle(() => darbeler.Count == 1, 1f));

            // Four +50 wins fill the bar: chaos mode, faster music.
            Sira.Ekle(Eylem.Win50, Elif, 4);
            // Four +50 wins queued in one call fill the bar as they are queued, switching chaos
            // mode on straight away.
            Assert.True(k.KaosModu);
            Assert.Contains("KAOS MODU!", Oyun.Metinler());
            // The bar drains while the mode runs, and actions add nothing to it then.
            Oyun.Kare();
            // One frame in, the bar has started to drain below 100.
            float bar = k.Bar;
            Assert.True(bar < 100f);
            Sira.Ekle(Eylem.Saplak, Elif);
            // Queuing during chaos mode adds nothing to the bar.
            Assert.Equal(bar, k.Bar);
            Assert.True(Oyun.Bekle(() => darbeler.Count == 2, 4f));
            // In chaos mode a slap hits 1.5 times as hard sideways as the first one did.
            Assert.Equal(1.5f, Yatay(darbeler[1].darbe) / Yatay(darbeler[0].darbe), 3);
            // Music plays at pitch 1.15 during chaos mode.
            Assert.Equal(1.15f, Muzik.I.GetComponent<AudioSource>().pitch, 2);

            // It drains in 12 s.
            Assert.True(Oyun.Bekle(() => !k.KaosModu, 12f));
            // Within 12 s the bar is empty and the mode off; a second later the pitch is back to
            // 1.
            Assert.Equal(0f, k.Bar);
            Oyun.Sure(1f);
            Assert.Equal(1f, Muzik.I.GetComponent<AudioSource>().pitch, 2);
            Assert.Empty(Oyun.Hatalar());
        }
    }
}
