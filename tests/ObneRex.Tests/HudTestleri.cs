using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.LowLevel;
using UnityEngine.UI;
using Xunit;

namespace ObneRex.Tests
{
    /// <summary>The HUD, the gift list, the window's orientation, the run input, the mobile controls and the show around the run.</summary>
    public class HudTestleri
    {
        /// <summary>A start with the demo audience turned off in the menu, so no gift comes unasked, then the run.</summary>
        static void Kos()
        {
            Oyun.Baslat();
            Ayarlar.I.Degistir(nameof(GameSettings.demoIzleyici));
            Assert.False(GameSettings.Aktif.demoIzleyici);
            Oyun.Hazir();
        }

        static Transform Hud(string yol) => HUD.I.transform.Find("GuvenliAlan/" + yol);
        static T Hud<T>(string yol) where T : Component => Hud(yol).GetComponent<T>();
        static string Yazi(string yol) => Hud<Text>(yol).text;
        static PlatformInputManager Girdi => PlatformInputManager.I;
        static Vector3 Konum => PlayerController.I.transform.position;

        static void Yakin(Color beklenen, Color c) =>
            Assert.True(Mathf.Abs(beklenen.r - c.r) + Mathf.Abs(beklenen.g - c.g) + Mathf.Abs(beklenen.b - c.b) < 0.01f, beklenen + " " + c);

        static void Klavye(params Key[] tuslar) => InputSystem.QueueStateEvent(Keyboard.current, new KeyboardState(tuslar));

        [Fact]
        public void SayacRozetlerIlerlemeVeMesajlar()
        {
            Kos();
            var serit = Hud<Image>("SayacPano/Serit");
            var nabiz = HUD.I.transform.Find("TehlikeNabzi").GetComponent<Image>();
            Yakin(new Color(.25f, .85f, 1f), serit.color);
            Assert.Equal("SEVİYE <size=48>1</size><size=30> / 100</size>", Yazi("SeviyeRozet/SeviyeRozetYazi"));
            Assert.Equal("★ WIN 0", Yazi("WinRozet/WinRozetYazi"));

            // The progress bar follows the runner along the track.
            Klavye(Key.W);
            Oyun.Sure(1.5f);
            Klavye();
            Oyun.Sure(1f);
            var lvl = LevelGenerator.I;
            float oran = (Konum.z - lvl.Baslangic.position.z - 2f) / lvl.Uzunluk;
            Oyun.Sure(0.5f);
            Assert.True(oran > 0.02f, "oran " + oran);
            Assert.Equal(oran, Hud<RectTransform>("Ilerleme/Dolgu").anchorMax.x, 2);
            Assert.Equal(oran, Hud<RectTransform>("Ilerleme/Kosucu").anchorMin.x, 2);

            // A level-up gift and the +50 win key show in the badges; the win message fades after its 2.4 s.
            Hediyeler.Hediye(new Izleyici { ad = "Ada" }, "Rose", 0, 1, 1);
            EventDispatcher.I.Ekle(Eylem.SeviyeAtla, null);
            Assert.True(Oyun.Bekle(() => Yazi("SeviyeRozet/SeviyeRozetYazi").Contains("<size=48>2</size>"), 2f));
            Oyun.Tus(Key.Digit7);
            Assert.True(Oyun.Bekle(() => GameManager.I.Win == 50, 2f));
            Oyun.Kare();
            Assert.Equal("★ WIN 50", Yazi("WinRozet/WinRozetYazi"));
            Assert.True(Hud("WinRozet").localScale.x > 1.1f);
            Assert.Equal("+50 WIN!", Yazi("Mesaj"));
            Oyun.Sure(2.55f);
            Assert.InRange(Hud<Text>("Mesaj").color.a, 0.01f, 0.99f);
            Oyun.Sure(0.3f);
            Assert.Equal("", Yazi("Mesaj"));
            Assert.Equal(1f, Hud("WinRozet").localScale.x);

            // A host key's notice at the bottom fades out after 2.5 s.
            Oyun.Tus(Key.Digit0);
            Assert.StartsWith("Şaplak gücü", Yazi("Bildirim"));
            Oyun.Sure(2.3f);
            Assert.InRange(Hud<Text>("Bildirim").color.a, 0.01f, 0.99f);
            Oyun.Sure(0.3f);
            Assert.Equal("", Yazi("Bildirim"));

            // The timer turns gold at 10 s and red at 5 s, when the screen's edge starts to pulse.
            Yakin(new Color(.25f, .85f, 1f), serit.color);
            Assert.Equal(0f, nabiz.color.a);
            BombController.I.SureEkle(9.5f - BombController.I.Kalan);
            Oyun.Kare();
            Yakin(new Color(1f, .72f, .10f), serit.color);
            BombController.I.SureEkle(4.5f - BombController.I.Kalan);
            Oyun.Kare(10);
            Yakin(new Color(1f, .18f, .12f), serit.color);
            Assert.True(nabiz.color.a > 0.05f);
            Assert.Equal("04.", Yazi("Sayac").Substring(0, 3));
            Assert.Empty(Oyun.Hatalar());
        }

        [Fact]
        public void AkisEtkilerResetVeKaosCubugu()
        {
            Kos();
            // Seven gifts: the feed keeps the newest six cards, the newest on top.
            string[] hediyeler = { "Hand Heart", "Hat and Mustache", "G.O.A.T. Busker", "Friendship Necklace", "Lion", "Rosa", "Hand Heart" };
            for (int i = 0; i < hediyeler.Length; i++)
                Hediyeler.Hediye(new Izleyici { ad = "izleyici" + i }, hediyeler[i], 0, 1, 1);
            Oyun.Kare();
            var akis = Hud("Akis");
            Assert.Equal(6, akis.childCount);
            Assert.Contains("@izleyici6", akis.GetChild(6 - 1).Find("Yazi").GetComponent<Text>().text);
            Assert.Contains("ASLAN", akis.GetChild(6 - 3).Find("Yazi").GetComponent<Text>().text);

            // The chaos bar fills by the actions' points (10 + 12 + 10 + 6 + 10 + 10; the unknown gift gives none).
            Assert.Equal(58f, ChaosManager.I.Bar);
            Assert.Equal(410f * 0.58f, Hud<RectTransform>("KaosBar/Dolgu").sizeDelta.y, 1);

            // The actions play one by one; the timed ones count down in the HUD.
            Assert.True(Oyun.Bekle(() => Eylemler.I.BuzKalan > 0f, 4f));
            Oyun.Sure(1f);
            string etki = Yazi("Etkiler");
            foreach (var ad in new[] { "TERS", "KALKAN", "BUZ" }) Assert.Contains(ad, etki);
            Assert.Contains("TERS " + Mathf.CeilToInt(Eylemler.I.TersKalan), etki);

            // Feed cards fade out after 9 s and are gone at 9.6 s.
            Oyun.Sure(9.25f - Time.unscaledTime + Time.unscaledTime % 1f);
            Assert.True(akis.GetComponentsInChildren<CanvasGroup>().Any(g => g.alpha < 1f && g.alpha > 0f));
            Assert.True(Oyun.Bekle(() => akis.childCount == 0, 1f));

            // Reset countdown, a shield stops it, a shield outside a countdown is kept in stock.
            EventDispatcher.I.Ekle(Eylem.Reset, null);
            Assert.True(Oyun.Bekle(() => ResetKiyameti.I.Aktif, 2f));
            Oyun.Kare();
            Assert.Equal("RESET  60", Yazi("Reset"));
            ResetKiyameti.I.Kalkan(Izleyici.Yayinci);
            Oyun.Kare();
            Assert.Equal("", Yazi("Reset"));
            ResetKiyameti.I.Kalkan(Izleyici.Yayinci);
            Oyun.Kare();
            Assert.Contains("KALKAN: 1", Yazi("Reset"));

            // The full bar starts chaos mode: the message, the coloured bar, then it drains.
            EventDispatcher.I.Ekle(Eylem.Reset, null);
            EventDispatcher.I.Ekle(Eylem.Reset, null);
            Assert.True(ChaosManager.I.KaosModu);
            Assert.Equal("KAOS MODU!", Yazi("Mesaj"));
            Oyun.Sure(1f);
            Assert.True(Hud<RectTransform>("KaosBar/Dolgu").sizeDelta.y < 410f * 0.95f);
            Assert.Equal(Hud<Image>("KaosBar/Dolgu").color, Hud<Text>("KaosBar/KaosYazi").color);
            Assert.Empty(Oyun.Hatalar());
        }

        [Fact]
        public void HediyeListesiEkranYonuVeBaglantiDurumu()
        {
            Oyun.Baslat();
            // The gift list: a card per gift of the table with its action, in two columns.
            var liste = Hud("NasilOynanir");
            Assert.True(liste.gameObject.activeInHierarchy);
            var yazilar = liste.GetComponentsInChildren<Text>().Select(t => t.text).ToList();
            foreach (var s in Hediyeler.TABLO)
            {
                Assert.Contains(Hediyeler.TrAd(s.hediye), yazilar);
                Assert.Contains(EventDispatcher.AD[s.e], yazilar);
            }
            // The open menu hides the list and the HUD.
            Ayarlar.I.AcKapa();
            Oyun.Sure(0.3f);
            Assert.False(liste.gameObject.activeSelf);
            Assert.False(HUD.I.GetComponent<Canvas>().enabled);
            Ayarlar.I.AcKapa();
            Oyun.Sure(0.3f);
            Assert.True(liste.gameObject.activeSelf);
            Assert.True(HUD.I.GetComponent<Canvas>().enabled);

            // Portrait by default; the setting turns the window to landscape and the HUD is laid out again.
            var olcek = HUD.I.GetComponent<CanvasScaler>();
            Assert.Equal(new Vector2(1080, 1920), olcek.referenceResolution);
            Assert.Equal(new Vector2(-14, -392), Hud<RectTransform>("Akis").anchoredPosition);
            Ayarlar.I.Degistir(nameof(GameSettings.dikey));
            Assert.Equal((1600, 900), (Screen.width, Screen.height));
            Oyun.Sure(0.3f);
            Assert.Equal(new Vector2(1920, 1080), olcek.referenceResolution);
            Assert.Equal(1f, olcek.matchWidthOrHeight);
            Assert.Equal(new Vector2(-24, -24), Hud<RectTransform>("Akis").anchoredPosition);
            Assert.Equal(new Vector2(92, -20), Hud<RectTransform>("NasilOynanir/Sol").anchoredPosition);
            Ayarlar.I.Degistir(nameof(GameSettings.dikey));
            Assert.Equal((540, 960), (Screen.width, Screen.height));
            Oyun.Sure(0.3f);
            Assert.Equal(new Vector2(1080, 1920), olcek.referenceResolution);
            Assert.Equal(new Vector2(84, -100), Hud<RectTransform>("NasilOynanir/Sol").anchoredPosition);

            // The link's status: the demo without a code, then a code of the wrong form, which also hides the list.
            Assert.StartsWith("DEMO", Yazi("Durum"));
            Yakin(new Color(1, .8f, .2f), Hud<Image>("Nokta").color);
            Ayarlar.I.KodGir("AB-123");
            Oyun.Sure(0.3f);
            Assert.Equal("Oyun kodu KS- ile başlar", Yazi("Durum"));
            Yakin(new Color(1, .3f, .3f), Hud<Image>("Nokta").color);
            Assert.False(Hud("NasilOynanir").gameObject.activeSelf);
            Assert.Empty(Oyun.Hatalar());
        }
    }
}
