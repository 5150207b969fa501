using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ObneRex
{
    /// <summary>Ayarlar menüsü (≡) ve açılış paneli: oyun ayarları, oyun kodu ve HAZIRIM düğmesi.</summary>
    public class Ayarlar : MonoBehaviour
    {
        public static Ayarlar I;

        /// <summary>True while the settings menu is open; the opening panel does not count.</summary>
        public bool Acik { get; private set; }

        static readonly string[] KALITE = { "DÜŞÜK", "ORTA", "YÜKSEK" };
        static GameSettings A => GameSettings.Aktif;

        class Satir { public Action<int> degis; public Func<string> yaz; public Action uygula; public Text deger; }
        readonly Dictionary<string, Satir> satirlar = new Dictionary<string, Satir>();

        GameObject tuval, acilis, menu;
        RectTransform kart;
        CanvasScaler olcek;
        Text kodYazi, durumYazi;
        Font font;
        bool bekliyor, durdu;
        bool? sonDikey;
        float onceki = 1f;

        void Awake()
        {
            I = this;
            // Capture runs start at once without the panel, as Baglanti.Start skips its checks
            // for the same three.
            bekliyor = OtoDeneme.Arg("-otokare") == null && OtoDeneme.Arg("-seviyekare") == null
                       && OtoDeneme.Arg("-panokare") == null;
            if (bekliyor) Durdur();
            Kur();
        }

        void Start()
        {
            Kalite();
        }

        void OnDestroy()
        {
            if (tuval) Destroy(tuval);
        }

        /// <summary>The HUD's ≡ button: opens or closes the menu.</summary>
        public void AcKapa() => MenuGoster(!Acik);

        /// <summary>Shows or hides the menu; time stands still while it is open.</summary>
        public void MenuGoster(bool ac)
        {
            if (ac == Acik) return;
            Acik = ac;
            menu.SetActive(ac);
            if (ac)
            {
                Yenile();
                Durdur();
                return;
            }
            if (LevelGenerator.I) LevelGenerator.I.Yenile();
            if (!bekliyor) Surdur();
        }

        /// <summary>The opening panel's ready button: closes it, lets time run and tells the relay link.</summary>
        public void Hazirim()
        {
            bekliyor = false;
            acilis.SetActive(false);
            if (!Acik) Surdur();
            if (Baglanti.I) Baglanti.I.HazirGonder();
        }

        /// <summary>
        /// A row's buttons: steps the GameSettings field named alan by yon (a toggle flips), then
        /// saves and applies it.
        /// </summary>
        public void Degistir(string alan, int yon = 1)
        {
            if (!satirlar.TryGetValue(alan, out var s)) return;
            s.degis(yon);
            // Kaydet also clamps the value into range before it is applied.
            A.Kaydet();
            s.uygula?.Invoke();
            Yenile();
        }

        /// <summary>The code field: hands a new game code to the relay link.</summary>
        public void KodGir(string kod)
        {
            if (Baglanti.I) Baglanti.I.KodAyarla(kod);
            KodYenile();
        }

        // ---- time: the panel and the menu hold it at 0 ----

        void Durdur()
        {
            if (!durdu) { onceki = Time.timeScale; durdu = true; }
            Time.timeScale = 0f;
        }

        void Surdur()
        {
            if (!durdu) return;
            durdu = false;
            // The wheel and the super slap bring back their own scale when they end, so theirs is
            // kept; anything else resumes at normal speed.
            bool tutuyor = (Cark.I && Cark.I.Donuyor) || (Eylemler.I && Eylemler.I.Mesgul);
            Time.timeScale = tutuyor ? onceki : 1f;
            if (!tutuyor) Time.fixedDeltaTime = 0.02f;
        }

        void LateUpdate()
        {
            // Something that restored its scale while paused (the wheel ending) is kept for
            // resuming, and time stays still.
            if (durdu && Time.timeScale > 0f) { onceki = Time.timeScale; Time.timeScale = 0f; }
        }

        void Update()
        {
            // Same layout switch as the HUD: portrait locks the width, landscape the height.
            bool d = Ekran.Dikey;
            if (sonDikey != d)
            {
                sonDikey = d;
                olcek.referenceResolution = d ? new Vector2(1080, 1920) : new Vector2(1920, 1080);
                olcek.matchWidthOrHeight = d ? 0f : 1f;
            }
            if (Acik) KodYenile();
        }

        static void Kalite()
        {
            // Changing the level can change vSync in Unity; GameManager's setting is kept.
            int v = QualitySettings.vSyncCount;
            QualitySettings.SetQualityLevel(A.kalite);
            QualitySettings.vSyncCount = v;
        }

        void Yenile()
        {
            foreach (var s in satirlar.Values) s.deger.text = s.yaz();
            KodYenile();
        }

        void KodYenile()
        {
            var b = Baglanti.I;
            kodYazi.text = b && b.Kod.Length > 0 ? b.Kod : "—";
            durumYazi.text = !b ? "" : b.DurumMetni
                + (string.IsNullOrEmpty(b.YeniSurum) ? "" : "\nYeni sürüm var: " + b.YeniSurum);
        }

        // ---- UI, built at run time on its own canvas: the HUD hides its canvas while the menu is open ----

        void Kur()
        {
            font = Resources.Load<Font>("Fonts/Oswald");
            if (!font) font = Font.CreateDynamicFontFromOSFont("Arial", 32);
            tuval = new GameObject("AyarlarTuval", typeof(RectTransform));
            var c = tuval.AddComponent<Canvas>();
            c.renderMode = RenderMode.ScreenSpaceOverlay;
            // Above the HUD's 10.
            c.sortingOrder = 20;
            olcek = tuval.AddComponent<CanvasScaler>();
            olcek.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            tuval.AddComponent<GraphicRaycaster>();
            var kok = tuval.transform;
            var altin = new Color(1f, 0.75f, 0.12f);

            // --- opening panel: the HUD's ≡ button stays clickable beside the card ---
            acilis = Perde("Acilis", kok, 0.55f);
            var ak = Kutu("Kart", acilis.transform, Vector2.zero, new Vector2(860, 440), new Color(0.006f, 0.008f, 0.02f, 0.95f));
            var baslik = Yazi("Baslik", ak.transform, new Vector2(0, 140), new Vector2(840, 100), 80);
            baslik.text = "KAOS KOŞUCUSU";
            YaziStil.Uygula(baslik, Color.white, altin, YaziStil.Koyu(altin, 0.3f));
            Yazi("Bilgi", ak.transform, new Vector2(0, 40), new Vector2(840, 50), 32).text = "Bombayı elinde tut, süre bitmeden bitişe ulaş!";
            Yazi("Kod", ak.transform, new Vector2(0, -10), new Vector2(840, 40), 26).text = "Oyun kodunu ≡ menüsünden gir";
            Dugme("Hazirim", ak.transform, new Vector2(0, -125), new Vector2(380, 100), "HAZIRIM", new Color(0.2f, 0.75f, 0.35f), Hazirim);
            acilis.SetActive(bekliyor);

            // --- settings menu: two columns of rows, the code field and a close button ---
            menu = Perde("Menu", kok, 0.7f);
            kart = Kutu("Kart", menu.transform, Vector2.zero, new Vector2(1040, 1000), new Color(0.006f, 0.008f, 0.02f, 0.95f)).rectTransform;
            var mb = Yazi("Baslik", kart, new Vector2(0, 445), new Vector2(1000, 80), 60);
            mb.text = "AYARLAR";
            YaziStil.Uygula(mb, Color.white, altin, YaziStil.Koyu(altin, 0.3f));

            Sayi(nameof(GameSettings.bombaSuresi), "Bomba süresi", y => A.bombaSuresi += 5 * y, () => A.bombaSuresi + " sn");
            Sayi(nameof(GameSettings.seviyeUzunlugu), "Pist uzunluğu", y => A.seviyeUzunlugu += y, () => A.seviyeUzunlugu + " parça");
            Sayi(nameof(GameSettings.kosuHizi), "Koşu hızı", y => A.kosuHizi = Adim(A.kosuHizi, 0.5f, y), () => A.kosuHizi.ToString("0.0"));
            Sayi(nameof(GameSettings.kameraHassasiyeti), "Kamera hassasiyeti",
                y => A.kameraHassasiyeti = Adim(A.kameraHassasiyeti, 0.1f, y), () => A.kameraHassasiyeti.ToString("0.0"));
            Sayi(nameof(GameSettings.saplakGucu), "Şaplak gücü", y => A.saplakGucu += y, () => A.saplakGucu.ToString());
            Anahtar(nameof(GameSettings.bombaDussun), "Darbede bomba düşsün", () => A.bombaDussun, v => A.bombaDussun = v);
            Sayi(nameof(GameSettings.kalite), "Görüntü kalitesi", y => A.kalite += y, () => KALITE[Mathf.Clamp(A.kalite, 0, 2)], Kalite);
            Sayi(nameof(GameSettings.anaSes), "Ana ses", y => A.anaSes = Adim(A.anaSes, 0.1f, y), () => Yuzde(A.anaSes));
            Sayi(nameof(GameSettings.sesDuzeyi), "Efekt sesi", y => A.sesDuzeyi = Adim(A.sesDuzeyi, 0.1f, y), () => Yuzde(A.sesDuzeyi));
            Sayi(nameof(GameSettings.muzikDuzeyi), "Müzik", y => A.muzikDuzeyi = Adim(A.muzikDuzeyi, 0.1f, y), () => Yuzde(A.muzikDuzeyi));
            Sayi(nameof(GameSettings.uyariDuzeyi), "Bomba uyarısı", y => A.uyariDuzeyi = Adim(A.uyariDuzeyi, 0.1f, y), () => Yuzde(A.uyariDuzeyi));
            Anahtar(nameof(GameSettings.demoIzleyici), "Demo izleyici", () => A.demoIzleyici, v => A.demoIzleyici = v);
            Anahtar(nameof(GameSettings.dikey), "Dikey pencere", () => A.dikey, v => A.dikey = v, () => Ekran.Uygula(true));
            Anahtar(nameof(GameSettings.rehber), "Hediye rehberi", () => A.rehber, v => A.rehber = v);
            Anahtar(nameof(GameSettings.isimEtiketi), "İsim etiketleri", () => A.isimEtiketi, v => A.isimEtiketi = v);
            Anahtar(nameof(GameSettings.fpsKamera), "Birinci şahıs kamera", () => A.fpsKamera, v => A.fpsKamera = v);
            Anahtar(nameof(GameSettings.mobilKontrol), "Mobil kontroller", () => A.mobilKontrol, v => A.mobilKontrol = v,
                () => { if (PlatformInputManager.I) PlatformInputManager.I.MobilKipAyarla(A.mobilKontrol); });

            // game code: shown as text, entered by pasting it from the clipboard
            Yazi("KodAd", kart, new Vector2(-390, -225), new Vector2(220, 60), 30, TextAnchor.MiddleLeft).text = "OYUN KODU";
            kodYazi = Yazi("KodYazi", kart, new Vector2(20, -225), new Vector2(440, 60), 40);
            Dugme("Yapistir", kart, new Vector2(380, -225), new Vector2(220, 64), "YAPIŞTIR", new Color(0.25f, 0.6f, 1f),
                () => KodGir(GUIUtility.systemCopyBuffer));
            durumYazi = Yazi("Durum", kart, new Vector2(0, -310), new Vector2(980, 90), 26);
            durumYazi.horizontalOverflow = HorizontalWrapMode.Wrap;
            Dugme("Kapat", kart, new Vector2(0, -430), new Vector2(340, 80), "KAPAT", new Color(1f, 0.3f, 0.25f), () => MenuGoster(false));
            menu.SetActive(false);
        }

        void Sayi(string alan, string ad, Action<int> degis, Func<string> yaz, Action uygula = null)
        {
            var r = SatirKur(alan, ad, degis, yaz, uygula);
            Dugme("Eksi", r, new Vector2(80, 0), new Vector2(44, 44), "−", new Color(1, 1, 1, 0.15f), () => Degistir(alan, -1));
            satirlar[alan].deger = Yazi("Deger", r, new Vector2(150, 0), new Vector2(90, 50), 26);
            Dugme("Arti", r, new Vector2(216, 0), new Vector2(44, 44), "+", new Color(1, 1, 1, 0.15f), () => Degistir(alan, 1));
        }

        void Anahtar(string alan, string ad, Func<bool> al, Action<bool> ver, Action uygula = null)
        {
            var r = SatirKur(alan, ad, y => ver(!al()), () => al() ? "AÇIK" : "KAPALI", uygula);
            satirlar[alan].deger = Dugme("Deger", r, new Vector2(165, 0), new Vector2(130, 44), "",
                new Color(0.25f, 0.6f, 1f, 0.9f), () => Degistir(alan));
        }

        RectTransform SatirKur(string alan, string ad, Action<int> degis, Func<string> yaz, Action uygula)
        {
            int i = satirlar.Count;
            // Nine rows in the left column, the rest in the right.
            var konum = new Vector2(i < 9 ? -255f : 255f, 360f - (i % 9) * 62f);
            var r = Kutu(alan, kart, konum, new Vector2(480, 54), new Color(1, 1, 1, 0.07f)).rectTransform;
            Yazi("Ad", r, new Vector2(-90, 0), new Vector2(280, 54), 26, TextAnchor.MiddleLeft).text = ad;
            satirlar[alan] = new Satir { degis = degis, yaz = yaz, uygula = uygula };
            return r;
        }

        // Rounds to the step so repeated presses do not drift (0.8 + 0.1 stays 0.9).
        static float Adim(float v, float adim, int yon) => Mathf.Round(v / adim + yon) * adim;

        static string Yuzde(float v) => "%" + Mathf.RoundToInt(v * 100f);

        GameObject Perde(string ad, Transform ust, float alfa)
        {
            var im = new GameObject(ad, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            im.rectTransform.SetParent(ust, false);
            im.rectTransform.anchorMin = Vector2.zero; im.rectTransform.anchorMax = Vector2.one;
            im.rectTransform.offsetMin = im.rectTransform.offsetMax = Vector2.zero;
            im.color = new Color(0, 0, 0, alfa); im.raycastTarget = false;
            return im.gameObject;
        }

        Image Kutu(string ad, Transform ust, Vector2 konum, Vector2 boy, Color renk)
        {
            var im = new GameObject(ad, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            im.rectTransform.SetParent(ust, false);
            im.rectTransform.anchoredPosition = konum; im.rectTransform.sizeDelta = boy;
            im.sprite = YaziStil.Yuvarlak(); im.type = Image.Type.Sliced; im.color = renk;
            return im;
        }

        Text Dugme(string ad, Transform ust, Vector2 konum, Vector2 boy, string yazi, Color renk, Action tik)
        {
            var im = Kutu(ad, ust, konum, boy, renk);
            im.gameObject.AddComponent<Button>().onClick.AddListener(() => tik());
            var t = Yazi("Yazi", im.transform, Vector2.zero, boy, Mathf.RoundToInt(boy.y * 0.55f));
            t.text = yazi;
            return t;
        }

        /// <summary>White outlined text like the HUD's, ignoring raycasts.</summary>
        Text Yazi(string ad, Transform ust, Vector2 konum, Vector2 boy, int punto, TextAnchor hiza = TextAnchor.MiddleCenter)
        {
            var t = new GameObject(ad, typeof(RectTransform), typeof(Text)).GetComponent<Text>();
            t.rectTransform.SetParent(ust, false);
            t.rectTransform.anchoredPosition = konum; t.rectTransform.sizeDelta = boy;
            t.font = font; t.fontSize = punto; t.alignment = hiza;
            t.color = Color.white; t.raycastTarget = false;
            t.horizontalOverflow = HorizontalWrapMode.Overflow; t.verticalOverflow = VerticalWrapMode.Overflow;
            var kenar = t.gameObject.AddComponent<Outline>();
            kenar.effectColor = new Color(0, 0, 0, 0.85f); kenar.effectDistance = new Vector2(punto / 22f, -punto / 22f);
            return t;
        }
    }
}
