/*
 * Runs the game start as the scene set-up does and steps simulated time and frames through Oyun.
 * The opening panel holds time still until Hazirim. After that, the run starts on its own after a
 * short wait, or at once on input. Other tests let the bomb explode and check the level restart,
 * keep wins and settings across a restart, and press each host key to check the action or setting
 * it changes.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace ObneRex.Tests
{
    /// <summary>The start as the scene set-up runs it, the explosion, the kept win count and the host keys.</summary>
    public class BaslangicTestleri
    {
        [Fact]
        public void AcilisBekletirHazirdanSonraKosuBaslar()
        {
            Oyun.Baslat();
            // After the start, the log must hold one SEVIYE_KUR line for each of levels 1 to 3.
            for (int n = 1; n <= 3; n++) Assert.Contains(Oyun.Log, l => l.StartsWith("SEVIYE_KUR " + n + " "));
            Assert.Contains("SEVİYE 1", Oyun.Metinler());
            Assert.Contains("HAZIR OL… SAYAÇ BAŞLIYOR", Oyun.Metinler());
            // The opening panel holds time still.
            Oyun.Sure(3f);
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal(OyunDurumu.Bekliyor, GameManager.I.Durum);

            Ayarlar.I.Hazirim();
            Assert.Equal(1f, Time.timeScale);
            Oyun.Sure(1f);
            // The state is still Bekliyor 1 s after Hazirim and must be Kosuyor by 2.2 s, so the
            // run starts by itself somewhere in that window.
            Assert.Equal(OyunDurumu.Bekliyor, GameManager.I.Durum);
            Oyun.Sure(1.2f);
            Assert.Equal(OyunDurumu.Kosuyor, GameManager.I.Durum);
            float kalan = BombController.I.Kalan;
            Oyun.Sure(2f);
            Assert.True(BombController.I.Kalan < kalan - 1.5f);
            var sayac = GameObject.Find("Sayac").GetComponent<UnityEngine.UI.Text>().text;
            // The counter text, parsed with the invariant culture, must match Kalan when both are
            // rounded to one decimal.
            Assert.Equal(BombController.I.Kalan, float.Parse(sayac, System.Globalization.CultureInfo.InvariantCulture), 1);
            Assert.Empty(Oyun.Hatalar());
        }

        [Fact]
        public void GirdiKosuyuHemenBaslatir()
        {
            Oyun.Baslat();
            Ayarlar.I.Hazirim();
            // Five frames are too few for the run to start by itself, so the Space press alone
            // must start it.
            Oyun.Kare(5);
            Assert.Equal(OyunDurumu.Bekliyor, GameManager.I.Durum);
            Oyun.Tus(Key.Space);
            Assert.Equal(OyunDurumu.Kosuyor, GameManager.I.Durum);
        }

        [Fact]
        public void BombaPatlayincaSeviyeBastanBaslar()
        {
            Oyun.Baslat();
            Oyun.Hazir();
            GameManager.I.SeviyeDegistir(1);
            // Adding 0.5 minus Kalan leaves half a second on the bomb: for example, Kalan 60 adds
            // -59.5.
            BombController.I.SureEkle(0.5f - BombController.I.Kalan);
            Assert.True(Oyun.Bekle(() => GameManager.I.Durum == OyunDurumu.Patladi, 2f));
            Assert.Contains("BOOOM!", Oyun.Metinler());
            // Time runs slowed during the explosion. Once the game is back in Bekliyor, the test
            // expects level 2, a timeScale of 1, and the bomb refilled to bombaSuresi.
            Assert.True(Time.timeScale < 1f);
            Assert.True(Oyun.Bekle(() => GameManager.I.Durum == OyunDurumu.Bekliyor, 8f));
            Assert.Equal(2, GameManager.I.Seviye);
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(GameSettings.Aktif.bombaSuresi, BombController.I.Kalan, 1);
        }

        [Fact]
        public void WinVeAyarlarSonrakiAcilistaGelir()
        {
            Oyun.Baslat();
            GameManager.I.WinEkle(3);
            GameSettings.Aktif.bombaSuresi = 50;
            GameSettings.Aktif.Kaydet();
            // The win count and the saved bomb time must both survive YenidenBaslat.
            Oyun.YenidenBaslat();
            Assert.Equal(3, GameManager.I.Win);
            Assert.Equal(50, GameSettings.Aktif.bombaSuresi);
        }

        [Fact]
        public void YayinciTuslari()
        {
            Oyun.Baslat();
            Oyun.Hazir();
            var g = GameSettings.Aktif;
            // Keys 1 to 8 map in order to these actions, and each press must put the action's name
            // from EventDispatcher.AD on screen.
            var tuslar = new[] { Key.Digit1, Key.Digit2, Key.Digit3, Key.Digit4, Key.Digit5, Key.Digit6, Key.Digit7, Key.Digit8 };
            var eylemler = new[] { Eylem.Saplak, Eylem.SuperTokat, Eylem.Ters, Eylem.Muz, Eylem.Buz, Eylem.Kalkan, Eylem.Win50, Eylem.WinSil };
            for (int i = 0; i < tuslar.Length; i++)
            {
                Oyun.Tus(tuslar[i]);
                Assert.Contains(EventDispatcher.AD[eylemler[i]], Oyun.Metinler());
            }

            int guc = g.saplakGucu;
            // Each key pair below moves its setting by one step each way and returns it to its
            // start: 9 and 0 change saplakGucu, the numpad plus and minus change bombaSuresi, and
            // the numpad multiply and divide change seviyeUzunlugu. B flips bombaDussun.
            Oyun.Tus(Key.Digit9);
            Assert.Equal(guc - 1, g.saplakGucu);
            Oyun.Tus(Key.Digit0);
            Assert.Equal(guc, g.saplakGucu);
            bool dus = g.bombaDussun;
            Oyun.Tus(Key.B);
            Assert.Equal(!dus, g.bombaDussun);
            int sure = g.bombaSuresi;
            Oyun.Tus(Key.NumpadPlus);
            Assert.Equal(sure + 1, g.bombaSuresi);
            Oyun.Tus(Key.NumpadMinus);
            Assert.Equal(sure, g.bombaSuresi);
            int uzunluk = g.seviyeUzunlugu;
            Oyun.Tus(Key.NumpadMultiply);
            Assert.Equal(uzunluk + 1, g.seviyeUzunlugu);
            Oyun.Tus(Key.NumpadDivide);
            Assert.Equal(uzunluk, g.seviyeUzunlugu);

            GameManager.I.SeviyeDegistir(2);
            // After R, the test expects level 3 and the game waiting again in Bekliyor.
            Oyun.Tus(Key.R);
            Assert.Equal(3, GameManager.I.Seviye);
            Assert.Equal(OyunDurumu.Bekliyor, GameManager.I.Durum);

            // F3 sets the bomb to 6 s only with -gelistirici.
            Oyun.Tus(Key.Space);
            // Space starts the run first. Without the flag, F3 must leave more than 10 s on the
            // bomb. After Oyun.Komut adds -gelistirici, F3 must give 6 s, compared after rounding
            // to a whole number.
            Oyun.Tus(Key.F3);
            Assert.True(BombController.I.Kalan > 10f);
            Oyun.Komut("-gelistirici", "1");
            Oyun.Tus(Key.F3);
            Assert.Equal(6f, BombController.I.Kalan, 0);

            bool fps = GameSettings.Aktif.fpsKamera;
            // V flips fpsKamera.
            Oyun.Tus(Key.V);
            Assert.Equal(!fps, GameSettings.Aktif.fpsKamera);
        }
    }
}
