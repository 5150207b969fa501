using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace ObneRex.Tests
{
    /// <summary>The relay link against the server stand-in: the code check, the version, the demo audience, the gift images and the server's messages.</summary>
    public class BaglantiTestleri
    {
        static int BosPort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int p = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return p;
        }

        static IDisposable Sunucu(int port) => ObneRex.Sunucu.SunucuProgram.Baslat("127.0.0.1", port, "9.9.9");

        static Transform Hud(string yol) => HUD.I.transform.Find("GuvenliAlan/" + yol);
        static string HudYazi(string yol) => Hud(yol).GetComponent<Text>().text;
        static Color Nokta => Hud("Nokta").GetComponent<Image>().color;

        /// <summary>The newest viewer feed card, null when there is none.</summary>
        static Transform SonKart()
        {
            var akis = Hud("Akis");
            return akis.childCount > 0 ? akis.GetChild(akis.childCount - 1) : null;
        }

        static string SonKartYazi() => SonKart().Find("Yazi").GetComponent<Text>().text;

        /// <summary>The how-to-play cards' gift images.</summary>
        static RawImage[] KartResimleri() =>
            UnityEngine.Object.FindObjectsByType<RawImage>(FindObjectsSortMode.None).Where(r => r.name == "R").ToArray();

        [Fact]
        public void KodSunucudaDenetlenirReddiVeYeniSurumGorunur()
        {
            int port = BosPort();
            var sunucu = Sunucu(port);
            try
            {
                Oyun.Baslat("-sunucu", "http://127.0.0.1:" + port, "-kod", "ks aaaa bbbb");
                Assert.Equal("KS-AAAA-BBBB", Baglanti.I.Kod);
                Assert.True(Oyun.AgBekle(() => HudYazi("Durum") == "Oyun kodu geçerli değil", 10f));
                Assert.False(Baglanti.I.Bagli);
                Assert.False(Baglanti.I.Deneme);
                Assert.Equal(new Color(1, .3f, .3f), Nokta);
                Assert.True(Oyun.AgBekle(() => Baglanti.I.YeniSurum != null, 10f));
                Ayarlar.I.MenuGoster(true);
                Assert.Contains("Yeni sürüm var: 9.9.9", Oyun.Metinler());

                // With the server stopped the check says it retries, and it does after 10 s.
                sunucu.Dispose();
                Ayarlar.I.KodGir("KS-AAAA-BBBB");
                Assert.True(Oyun.AgBekle(() => Baglanti.I.DurumMetni == "İnternet bağlantısı yok, yeniden deneniyor…", 10f));
                Oyun.Kare();
                Assert.Contains("İnternet bağlantısı yok, yeniden deneniyor…", Oyun.Metinler());
                sunucu = Sunucu(port);
                Assert.True(Oyun.AgBekle(() => Baglanti.I.DurumMetni == "Oyun kodu geçerli değil", 15f));
            }
            finally { sunucu.Dispose(); }
        }

        [Fact]
        public void DemoIzleyiciHazirdanSonraHediyeGonderir()
        {
            int port = BosPort();
            using var sunucu = Sunucu(port);
            Oyun.Baslat("-sunucu", "http://127.0.0.1:" + port);
            Oyun.Kare();
            Assert.Equal("DEMO · kod girilmedi (≡ menüsünden gir)", HudYazi("Durum"));
            Assert.Equal(new Color(1, .8f, .2f), Nokta);

            // The how-to-play cards get the server's gift images; a rebuilt list takes them from the cache at once.
            Assert.True(Oyun.AgBekle(() => KartResimleri().Length == 10 && KartResimleri().All(r => r.texture != null), 10f));
            var eski = KartResimleri();
            NasilOynanir.I.Yenile();
            var yeni = KartResimleri().Except(eski).ToArray();
            Assert.Equal(10, yeni.Length);
            Assert.All(yeni, r => Assert.NotNull(r.texture));

            // Before ready: no gift.
            Oyun.Sure(10f);
            Assert.Null(SonKart());

            // After ready: the first gift at 3 s, then one every 4 to 8 s (a tick that draws a win gift sends none).
            Ayarlar.I.Hazirim();
            float onceki = Time.time;
            for (int n = 0; n < 2; n++)
            {
                var kart = SonKart();
                Assert.True(Oyun.Bekle(() => SonKart() != kart, 17f));
                float ara = Time.time - onceki;
                onceki = Time.time;
                if (n == 0) Assert.InRange(ara, 2.9f, 3.1f);
                else Assert.InRange(ara, 3.9f, 16.1f);
                Assert.Matches("^@.+  <color=#FFD54A>.+</color>$", SonKartYazi());
                // The action plays: a message, or the giant hand of a slap.
                Assert.True(Oyun.Bekle(() => HudYazi("Mesaj").Length > 0 || GameObject.Find("DevEl"), 1.5f));
            }
            Assert.Empty(Oyun.Hatalar());
        }

        [Fact]
        public void SunucuMesajlariIslenir()
        {
            int port = BosPort();
            using var sunucu = Sunucu(port);
            Oyun.Baslat("-sunucu", "http://127.0.0.1:" + port, "-kod", "KS-AAAA-BBBB");
            var b = Baglanti.I;
            Assert.True(Oyun.AgBekle(() => b.DurumMetni == "Oyun kodu geçerli değil", 10f));

            // A gift before ready is dropped.
            const string gul = "{\"type\":\"gift\",\"user\":{\"name\":\"ali\",\"avatar\":\"ali.png\"},\"giftName\":\"Rose\",\"giftId\":5655,\"count\":3,\"diamonds\":1}";
            b.Isle(gul);
            Assert.Null(SonKart());
            Oyun.Hazir();

            b.Isle("{\"type\":\"status\",\"ok\":true,\"durum\":\"bagli\",\"text\":\"Bağlı\"}");
            Oyun.Kare();
            Assert.True(b.Bagli);
            Assert.Equal("Bağlı", HudYazi("Durum"));
            Assert.Equal(new Color(.3f, 1, .45f), Nokta);
            b.Isle("{\"type\":\"lisans\",\"demo\":true,\"kullanici\":\"ayse\"}");
            Assert.True(b.Deneme);
            Assert.Equal("ayse", b.Kullanici);

            // A gift: the count multiplies the action, the sender's avatar loads into the feed card.
            b.Isle(gul);
            Assert.Equal("@ali  <color=#FFD54A>ŞAPLAK</color>", SonKartYazi());
            Assert.Equal(18f, ChaosManager.I.Bar);
            var avatar = SonKart().Find("Maske/Resim").GetComponent<RawImage>();
            Assert.True(Oyun.AgBekle(() => avatar.texture != null, 10f));

            // The server's draft: by name, by id, the unknown-gift fallback; the list follows it.
            b.Isle("{\"type\":\"ayarlar\",\"ayarlar\":{\"hediyeler\":[{\"hediye\":\"Rose\",\"aksiyon\":\"ice\"},"
                   + "{\"hediye\":\"Universe\",\"hediyeId\":777,\"aksiyon\":\"kalkan\"}],\"bilinmeyenHediye\":\"muz\"}}");
            b.Isle("{\"type\":\"gift\",\"user\":{\"name\":\"ali\"},\"giftName\":\"Rose\",\"count\":1,\"coins\":1}");
            Assert.EndsWith("BUZ PİSTİ</color>", SonKartYazi());
            b.Isle("{\"type\":\"gift\",\"user\":{\"id\":\"42\"},\"giftName\":\"Başka\",\"giftId\":777}");
            Assert.Equal("@42  <color=#FFD54A>KALKAN</color>", SonKartYazi());
            b.Isle("{\"type\":\"gift\",\"user\":{\"name\":\"ali\"},\"giftName\":\"Lion\"}");
            Assert.EndsWith("MUZ YAĞMURU</color>", SonKartYazi());
            Assert.Equal(18f + 10 + 12 + 10, ChaosManager.I.Bar);
            Assert.True(Oyun.Bekle(() => Eylemler.I.KalkanKalan > 0f && Eylemler.I.BuzKalan > 0f, 5f));
            Assert.DoesNotContain("Şapka ve Bıyık", Oyun.Metinler());
            Assert.Contains("universe", Oyun.Metinler());

            // Actions turned off: the feed line only.
            b.Isle("{\"type\":\"ayarlar\",\"ayarlar\":{\"hediyeler\":[{\"hediye\":\"Universe\",\"aksiyon\":\"kalkan\"}],\"eylemler\":\"kapali\"}}");
            b.Isle("{\"type\":\"gift\",\"user\":{\"name\":\"ali\"},\"giftName\":\"Universe\"}");
            Assert.EndsWith("KALKAN</color>", SonKartYazi());
            Assert.Equal(50f, ChaosManager.I.Bar);

            // The gift list gives the card its image.
            Oyun.Kare();
            Assert.Empty(KartResimleri());
            b.Isle("{\"type\":\"giftlist\",\"gifts\":[{\"giftName\":\"Universe\",\"giftImage\":\"universe.png\"}]}");
            Oyun.Kare();
            Assert.True(Oyun.AgBekle(() => KartResimleri().Length == 1 && KartResimleri()[0].texture != null, 10f));
            Assert.Empty(Oyun.Hatalar());
        }
    }
}
