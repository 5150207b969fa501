/*
 * Checks MiniJson against server-style messages and broken input, then starts the game through
 * Oyun and drives the opening panel and settings menu as a player would. Opening the menu must
 * stop time and the bomb. Menu buttons must change, save and apply settings, and a pasted code
 * must reach Baglanti in its normalized form.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace ObneRex.Tests
{
    /// <summary>MiniJson on the server's messages, the opening panel and the settings menu.</summary>
    public class AyarlarTestleri
    {
        [Fact]
        public void MiniJsonSunucuMesajlariniOkur()
        {
            var d = MiniJson.Nesne("{\"type\":\"gift\",\"user\":{\"name\":\"ali\",\"avatar\":\"\"},\"giftName\":\"Rose\",\"giftId\":5655,\"count\":3,\"diamonds\":1}");
            Assert.Equal("gift", MiniJson.Metin(d, "type"));
            Assert.Equal("ali", MiniJson.Metin((System.Collections.Generic.Dictionary<string, object>)d["user"], "name"));
            Assert.Equal(3, MiniJson.Sayi(d, "count", 1));
            var a = MiniJson.Nesne("{\"type\":\"ayarlar\",\"ayarlar\":{\"hediyeler\":[{\"hediye\":\"Rose\",\"aksiyon\":\"saplak\"}],\"eylemler\":\"acik\"}}");
            var h = (System.Collections.Generic.List<object>)((System.Collections.Generic.Dictionary<string, object>)a["ayarlar"])["hediyeler"];
            Assert.Single(h);
            Assert.True(MiniJson.Bool(MiniJson.Nesne("{\"type\":\"status\",\"ok\":true}"), "ok"));

            // Each of these inputs must give null: empty text, a cut-off literal, an unclosed
            // object, an array at the top level, and null itself.
            foreach (var bozuk in new[] { "", "nul", "{", "[1,2]", null }) Assert.Null(MiniJson.Nesne(bozuk));
            var g = MiniJson.Nesne("{\"type\":5,\"user\":null,\"count\":\"abc\",\"diamonds\":-5,\"ad\":\"\\u011f\"}");
            Assert.Equal("", MiniJson.Metin(g, "type"));
            Assert.Equal("", MiniJson.Metin(g, "user"));
            Assert.Equal("", MiniJson.Metin(null, "type"));
            Assert.Equal(1, MiniJson.Sayi(g, "count", 1));
            Assert.Equal(-5, MiniJson.Sayi(g, "diamonds", 0));
            Assert.Equal("ğ", MiniJson.Metin(g, "ad"));
            Assert.False(MiniJson.Bool(g, "yok"));
        }

        [Fact]
        public void AcilisVeMenuZamaniDurdurur()
        {
            Oyun.Baslat();
            Assert.Equal(0f, Time.timeScale);
            Assert.False(Ayarlar.I.Acik);
            Oyun.Hazir();
            Ayarlar.I.AcKapa();
            Assert.True(Ayarlar.I.Acik);
            Assert.Equal(0f, Time.timeScale);
            // While the menu is open, a second of simulated time must leave Kalan unchanged. After
            // the menu closes, timeScale is back at 1 and another second must take more than 0.5
            // off the bomb.
            float kalan = BombController.I.Kalan;
            Oyun.Sure(1f);
            Assert.Equal(kalan, BombController.I.Kalan);
            Ayarlar.I.AcKapa();
            Assert.Equal(1f, Time.timeScale);
            Oyun.Sure(1f);
            Assert.True(BombController.I.Kalan < kalan - 0.5f);
        }

        [Fact]
        public void MenudenAyarKaydedilirVeUygulanir()
        {
            Oyun.Baslat();
            Ayarlar.I.MenuGoster(true);
            int sure = GameSettings.Aktif.bombaSuresi;
            // Pressing Arti in the bombaSuresi row raises the value by 5, and the test expects
            // ayarlar.json to hold the new value at once, in the "key": value form.
            GameObject.Find("bombaSuresi").transform.Find("Arti").GetComponent<Button>().onClick.Invoke();
            Assert.Equal(sure + 5, GameSettings.Aktif.bombaSuresi);
            Assert.Contains("\"bombaSuresi\": " + (sure + 5), File.ReadAllText(Oyun.Dosya("ayarlar.json")));
            Assert.False(PlatformInputManager.I.MobilKip);
            GameObject.Find("mobilKontrol").transform.Find("Deger").GetComponent<Button>().onClick.Invoke();
            Assert.True(PlatformInputManager.I.MobilKip);
            Ayarlar.I.Degistir(nameof(GameSettings.kalite), -1);
            Assert.Equal(1, QualitySettings.GetQualityLevel());
        }

        [Fact]
        public void MenudenGirilenKodBaglantiyaGider()
        {
            Oyun.Baslat("-sunucu", "http://127.0.0.1:9");
            Ayarlar.I.MenuGoster(true);
            // The pasted "ks ab12 cd34" must come back upper-cased and joined by dashes as
            // KS-AB12-CD34, and it must appear on screen. A code without the KS- prefix is refused
            // with the status text checked below.
            GUIUtility.systemCopyBuffer = "ks ab12 cd34";
            GameObject.Find("Yapistir").GetComponent<Button>().onClick.Invoke();
            Assert.Equal("KS-AB12-CD34", Baglanti.I.Kod);
            Assert.Contains("KS-AB12-CD34", Oyun.Metinler());
            Ayarlar.I.KodGir("AB12");
            Assert.Equal("Oyun kodu KS- ile başlar", Baglanti.I.DurumMetni);
        }
    }
}
