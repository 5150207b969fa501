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

        /// <summary>The obstacles that hit are taken off the track, so only the input moves him.</summary>
        static void EngelleriKaldir()
        {
            foreach (var e in Object.FindObjectsByType<Engel>(FindObjectsSortMode.None)) Object.Destroy(e.gameObject);
            Oyun.Kare();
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
            // Seven gifts, one unknown: the feed keeps the newest six cards.
            string[] hediyeler = { "Hand Heart", "Hat and Mustache", "G.O.A.T. Busker", "Friendship Necklace", "Lion", "Rosa", "Hand Heart" };
            for (int i = 0; i < hediyeler.Length; i++)
                Hediyeler.Hediye(new Izleyici { ad = "izleyici" + i }, hediyeler[i], 0, 1, 1);
            float t0 = Time.unscaledTime;
            Oyun.Kare();
            var akis = Hud("Akis");
            Assert.Equal(6, akis.childCount);
            Assert.Contains("@izleyici6", akis.GetChild(6 - 1).Find("Yazi").GetComponent<Text>().text);
            Assert.Contains("LİON", akis.GetChild(6 - 3).Find("Yazi").GetComponent<Text>().text);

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
            Oyun.Sure(9.25f - (Time.unscaledTime - t0));
            Assert.All(akis.GetComponentsInChildren<CanvasGroup>(), g => Assert.InRange(g.alpha, 0.01f, 0.99f));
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

            // The full bar starts chaos mode: the message, the faster music loop, the coloured bar, then it drains.
            var muzik = Muzik.I.GetComponent<AudioSource>();
            Assert.Equal(1f, muzik.pitch);
            EventDispatcher.I.Ekle(Eylem.Reset, null);
            EventDispatcher.I.Ekle(Eylem.Reset, null);
            Assert.True(ChaosManager.I.KaosModu);
            Assert.Equal("KAOS MODU!", Yazi("Mesaj"));
            Oyun.Sure(1f);
            Assert.True(muzik.isPlaying);
            Assert.Equal(1.15f, muzik.pitch, 3);
            Assert.True(Hud<RectTransform>("KaosBar/Dolgu").sizeDelta.y < 410f * 0.95f);
            Assert.Equal(Hud<Image>("KaosBar/Dolgu").color, Hud<Text>("KaosBar/KaosYazi").color);
            Assert.Empty(Oyun.Hatalar());
        }

        [Fact]
        public void KlavyeGamepadVeFareKosucuyuSurer()
        {
            Kos();
            EngelleriKaldir();
            var pc = PlayerController.I;
            var kam = ThirdPersonCamera.I;
            float hiz = GameSettings.Aktif.kosuHizi;

            // Keyboard: W runs forward, Shift sprints, Space jumps, C and Ctrl slide; diagonals are capped at 1.
            Klavye(Key.W, Key.RightArrow);
            Oyun.Kare();
            Assert.Equal(1f, Girdi.Hareket.magnitude, 3);
            Assert.True(Girdi.Hareket.x > 0.7f && Girdi.Hareket.y > 0.7f);
            Klavye(Key.UpArrow);
            float z = Konum.z;
            Oyun.Sure(0.8f);
            Assert.Equal(new Vector2(0, 1), Girdi.Hareket);
            Assert.True(Konum.z > z + 3f, "z " + z + " -> " + Konum.z);
            Klavye(Key.W, Key.LeftShift);
            Oyun.Sure(0.5f);
            Assert.True(Girdi.Depar);
            Assert.True(pc.Hiz.z > hiz * 1.3f, "hiz " + pc.Hiz);
            Klavye(Key.W, Key.Space);
            Oyun.Kare();
            Assert.True(Girdi.ZiplaBasildi);
            float y = Konum.y;
            Oyun.Sure(0.2f);
            Assert.False(Girdi.ZiplaBasildi);
            Assert.True(Konum.y > y + 0.5f, "y " + y + " -> " + Konum.y);
            Assert.True(Oyun.Bekle(() => pc.Yerde, 2f));
            foreach (var kay in new[] { Key.C, Key.LeftCtrl })
            {
                Klavye(Key.W, kay);
                Oyun.Kare(2);
                Assert.True(pc.Kayiyor);
                Assert.True(Oyun.Bekle(() => !pc.Kayiyor, 2f));
                Klavye(Key.W);
                Oyun.Kare();
            }
            // S runs back.
            Klavye(Key.S);
            Oyun.Sure(1f);
            Assert.True(pc.Hiz.z < -hiz * 0.9f, "hiz " + pc.Hiz);
            Klavye();
            Oyun.Sure(0.5f);

            // A gamepad: the left stick runs, the right stick turns the camera, south jumps, east slides, the left trigger sprints.
            var gp = InputSystem.AddDevice<Gamepad>();
            InputSystem.QueueStateEvent(gp, new GamepadState { leftStick = new Vector2(0, 1), leftTrigger = 1f });
            Oyun.Sure(1f);
            Assert.Equal(new Vector2(0, 1), Girdi.Hareket);
            Assert.True(Girdi.Depar);
            Assert.True(pc.Hiz.z > hiz * 1.3f, "hiz " + pc.Hiz);
            InputSystem.QueueStateEvent(gp, new GamepadState { leftStick = new Vector2(0, 1) }.WithButton(GamepadButton.East));
            Oyun.Kare();
            Assert.True(Girdi.KayBasildi);
            Assert.True(pc.Kayiyor);
            Assert.True(Oyun.Bekle(() => !pc.Kayiyor, 2f));
            InputSystem.QueueStateEvent(gp, new GamepadState().WithButton(GamepadButton.South));
            Oyun.Kare();
            Assert.True(Girdi.ZiplaBasildi);
            y = Konum.y;
            Oyun.Sure(0.2f);
            Assert.True(Konum.y > y + 0.5f);
            Assert.True(Oyun.Bekle(() => pc.Yerde, 2f));
            float yaw = kam.yaw;
            InputSystem.QueueStateEvent(gp, new GamepadState { rightStick = new Vector2(1, 0) });
            Oyun.Kare(30);
            Assert.Equal(3f, Girdi.Bakis.x, 2);
            Assert.Equal(yaw + 90f, kam.yaw, 1);
            // Facing +x now, the stick runs the runner that way.
            InputSystem.QueueStateEvent(gp, new GamepadState { leftStick = new Vector2(0, 1) });
            float x = Konum.x;
            Oyun.Sure(0.4f);
            Assert.True(Konum.x > x + 1f, "x " + x + " -> " + Konum.x);
            InputSystem.QueueStateEvent(gp, new GamepadState());
            InputSystem.RemoveDevice(gp);
            Oyun.Kare();

            // The mouse looks while its right button is held, and always once a click has locked the cursor.
            yaw = kam.yaw;
            InputSystem.QueueStateEvent(Mouse.current, new MouseState { delta = new Vector2(-50, 0) }.WithButton(MouseButton.Right));
            Oyun.Kare();
            Assert.Equal(-6f, Girdi.Bakis.x, 3);
            Assert.Equal(yaw - 6f, kam.yaw, 2);
            InputSystem.QueueStateEvent(Mouse.current, new MouseState { delta = new Vector2(-50, 0) });
            Oyun.Kare();
            Assert.Equal(Vector2.zero, Girdi.Bakis);
            InputSystem.QueueStateEvent(Mouse.current, new MouseState().WithButton(MouseButton.Left));
            Oyun.Kare();
            Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
            InputSystem.QueueStateEvent(Mouse.current, new MouseState { delta = new Vector2(0, 25) });
            Oyun.Kare();
            Assert.Equal(3f, Girdi.Bakis.y, 3);
            Assert.Empty(Oyun.Hatalar());
        }

        [Fact]
        public void MobilKontrollerKosucuyuSurer()
        {
            Kos();
            EngelleriKaldir();
            var kontroller = Hud("MobilKontroller");
            Assert.False(kontroller.gameObject.activeSelf);
            // The menu's setting turns mobile mode on; the touch controls show.
            Ayarlar.I.Degistir(nameof(GameSettings.mobilKontrol));
            Assert.True(Girdi.MobilKip);
            Oyun.Kare();
            Assert.True(kontroller.gameObject.activeSelf);
            var pc = PlayerController.I;
            var kam = ThirdPersonCamera.I;
            var ekran = new PointerEventData(EventSystem.current);
            IPointerDownHandler Dugme(string ad) => kontroller.Find("Dugme_" + ad).GetComponent<BasiliDugme>();

            // The joystick: a touch in its area and a drag up runs forward; letting go stops.
            var joystick = kontroller.Find("JoystickAlani").GetComponent<JoystickAlani>();
            var taban = joystick.transform.Find("Taban");
            ekran.position = new Vector2(200, 300);
            joystick.OnPointerDown(ekran);
            Assert.True(taban.gameObject.activeSelf);
            Assert.Equal(Vector2.zero, Girdi.mobilHareket);
            ekran.position = new Vector2(200, 300 + 500);
            joystick.OnDrag(ekran);
            Assert.Equal(new Vector2(0, 1), Girdi.mobilHareket);
            float z = Konum.z;
            Oyun.Sure(1f);
            Assert.Equal(new Vector2(0, 1), Girdi.Hareket);
            Assert.True(Konum.z > z + 3f, "z " + z + " -> " + Konum.z);

            // DEPAR sprints while held.
            var depar = Dugme("DEPAR");
            depar.OnPointerDown(ekran);
            Oyun.Sure(0.5f);
            Assert.True(Girdi.Depar);
            Assert.True(pc.Hiz.z > GameSettings.Aktif.kosuHizi * 1.3f, "hiz " + pc.Hiz);
            ((IPointerUpHandler)depar).OnPointerUp(ekran);
            Oyun.Kare();
            Assert.False(Girdi.Depar);

            // ZIPLA jumps, KAY slides.
            Dugme("ZIPLA").OnPointerDown(ekran);
            float y = Konum.y;
            Oyun.Kare();
            Assert.True(Girdi.ZiplaBasildi);
            Oyun.Sure(0.2f);
            Assert.True(Konum.y > y + 0.5f, "y " + y + " -> " + Konum.y);
            Assert.True(Oyun.Bekle(() => pc.Yerde, 2f));
            Oyun.Kare(5);
            Dugme("KAY").OnPointerDown(ekran);
            Oyun.Kare();
            Assert.True(Girdi.KayBasildi);
            Assert.True(pc.Kayiyor);
            joystick.OnPointerUp(ekran);
            Assert.False(taban.gameObject.activeSelf);
            Oyun.Kare();
            Assert.Equal(Vector2.zero, Girdi.Hareket);

            // A drag over the look area turns the camera, for that frame only.
            float yaw = kam.yaw;
            ekran.delta = new Vector2(100, 0);
            kontroller.Find("BakisAlani").GetComponent<BakisAlani>().OnDrag(ekran);
            Oyun.Kare();
            Assert.Equal(18f, Girdi.Bakis.x, 3);
            Assert.Equal(yaw + 18f, kam.yaw, 2);
            Oyun.Kare();
            Assert.Equal(Vector2.zero, Girdi.Bakis);
            Assert.Empty(Oyun.Hatalar());
        }

        static int Say(string ad) => Object.FindObjectsByType<Transform>(FindObjectsSortMode.None).Count(t => t.name == ad);

        [Fact]
        public void KutlamaKalabalikSeslerVeTakilmaOlcer()
        {
            Kos();
            var pc = PlayerController.I;
            AudioSource[] Havuz() => GameObject.Find("SesHavuzu")?.GetComponents<AudioSource>() ?? new AudioSource[0];
            var cosku = typeof(Stadyum).GetField("cosku", BindingFlags.NonPublic | BindingFlags.Instance);
            float Cosku() => (float)cosku.GetValue(Stadyum.I);

            // Fireworks go up by themselves 3 s into the run.
            Assert.Equal(0, Say("FisekRoket"));
            Assert.True(Oyun.Bekle(() => Say("FisekRoket") > 0, 3.5f));
            Assert.True(Oyun.Bekle(() => Say("FisekPatlama") > 0 && Say("FisekIsik") > 0, 1.5f));
            float sakin = Cosku();
            Assert.InRange(sakin, 0.05f, 0.3f);

            // Through the checkpoint with the bomb: confetti, four rockets, the crowd's cheer and the level sound.
            var kapi = Object.FindObjectsByType<FinishGate>(FindObjectsSortMode.None).First(g => g.seviye == 1).transform;
            pc.Isinla(new Vector3(0, kapi.position.y - 2.5f, kapi.position.z - 3f), Quaternion.identity);
            Oyun.Sure(0.5f);
            int roket = Say("FisekRoket");
            foreach (var s in Havuz()) s.Stop();
            Klavye(Key.W);
            Assert.True(Oyun.Bekle(() => GameManager.I.Seviye == 2, 2f));
            Klavye();
            Assert.Equal("CHECKPOINT!", Yazi("Mesaj"));
            Assert.True(Say("FisekRoket") >= roket + 4);
            Assert.Equal(2, Say("Konfeti"));
            Assert.Contains(Havuz(), s => s.isPlaying);
            Oyun.Sure(0.4f);
            Assert.True(Cosku() > 0.9f);
            // The cheer dies down again.
            Oyun.Sure(1.5f);
            Assert.InRange(Cosku(), sakin, 0.85f);

            // The stall meter: a long frame, and running into a wall.
            Time.captureDeltaTime = 0.05f;
            Oyun.Kare();
            Time.captureDeltaTime = 0f;
            Assert.Contains(Oyun.Log, l => l.StartsWith("TAKILMA_KARE 50 ms") && l.Contains("seviye=2"));
            Assert.True(Oyun.Bekle(() => pc.Yerde, 2f));
            var duvar = GameObject.CreatePrimitive(PrimitiveType.Cube);
            duvar.name = "Duvar";
            duvar.transform.position = Konum + new Vector3(0, 1f, 1.2f);
            duvar.transform.localScale = new Vector3(6f, 2f, 0.5f);
            Klavye(Key.W);
            Assert.True(Oyun.Bekle(() => Oyun.Log.Any(l => l.StartsWith("TAKILMA_KOSU")), 2f));
            Klavye();
            Assert.Contains(Oyun.Log, l => l.StartsWith("TAKILMA_KOSU") && l.Contains("onunde=Duvar y=0.10 ust=2.") && l.EndsWith("seviye=2"));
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
