/*
 * Builds a screen-space overlay HUD entirely in code and refreshes it every frame from other
 * singletons. Awake sets up the Canvas and CanvasScaler and a safe-area container. It then calls
 * StilKur and EkKur to create the countdown pill, level and win badges, progress bar, headline
 * texts, viewer feed root, chaos bar, settings button and connection status, building most labels
 * through Yazi. Update re-fits the safe area, adapts the layout to orientation and hides the
 * canvas while settings are open. It then runs EkGuncelle and animates the countdown, badges,
 * progress bar and headline. Akis, Bildir, Mesaj and MesajKapat let other code push feed cards,
 * toasts and headlines, and they depend on the objects Awake created.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ObneRex
{
    /// <summary>
    /// HUD: sayaç, seviye, vs/ölüm mesajları, alt krediler — TÜMÜ runtime'da üretilir.
    /// Sahneye bir GameObject'e HUD script'i eklemek yeterli.
    /// </summary>
    public class HUD : MonoBehaviour
    {
        /// <summary>
        /// Assigned to this component in Awake, so with several HUD components it refers to
        /// whichever one awoke last.
        /// </summary>
        public static HUD I;
        /// <summary>
        /// Font given to every Yazi label: the Oswald font from Resources, or an OS Arial dynamic
        /// font at size 32 when that load returns nothing.
        /// </summary>
        public Font Kalin { get; private set; }

        Text sayac, seviye, mesaj, altMesaj;
        RectTransform sayacR, mesajR;
        Gradyan sayacGr, mesajGr, altGr;
        Text seviyeRozet, winRozet;
        Image sayacPano, sayacSerit, ilerDolgu, nabiz;
        RectTransform ilerKok, ilerKosucu;
        Canvas tuval;
        /// <summary>
        /// Feed cards, newest at index 0; Akis caps the list at 6 and EkGuncelle removes entries
        /// older than 9.6 seconds.
        /// </summary>
        readonly List<AkisSatir> akis = new List<AkisSatir>();
        /// <summary>
        /// One feed card: its RectTransform, the CanvasGroup used to fade it, and its age t in
        /// unscaled seconds.
        /// </summary>
        class AkisSatir { public RectTransform r; public CanvasGroup g; public float t; }
        int sayacDurum = -1;              // YaziStil.Uygula ile her frame ColorStop çöpü üretmemek için
        /// <summary>
        /// Starts at -1 so the first frame with a GameManager always writes the win badge and
        /// triggers its pop.
        /// </summary>
        int sonWin = -1;
        /// <summary>
        /// mesajT is the time since the last Mesaj call; mesajSure is how long the headline stays
        /// before fading, with 0 or less meaning it stays until MesajKapat.
        /// </summary>
        float mesajT, mesajSure;
        /// <summary>
        /// Overwritten in Awake by GuvenliAyarla; Update compares it to Screen.safeArea each frame
        /// to detect changes.
        /// </summary>
        Rect sonGuvenli = new Rect(-1, -1, 0, 0);
        Outline sayacKenar, mesajKenar;

        public RectTransform GuvenliAlan { get; private set; }
        /// <summary>
        /// winPop is the remaining pop time of the win badge, starting at .35; ilerOran is the
        /// smoothed progress fraction from 0 to 1 shown by the progress bar.
        /// </summary>
        float winPop = 0, ilerOran = 0;
        void Awake() {
            I = this;
            Kalin = Resources.Load<Font>("Fonts/Oswald");
            if (!Kalin) Kalin = Font.CreateDynamicFontFromOSFont("Arial", 32);
            tuval = GetComponent<Canvas>();
            if (!tuval) tuval = gameObject.AddComponent<Canvas>();
            // Overlay mode needs no camera; sorting order 10 draws this canvas above overlay
            // canvases with a lower order.
            tuval.renderMode = RenderMode.ScreenSpaceOverlay;
            tuval.sortingOrder = 10;
            var sc = GetComponent<CanvasScaler>();
            if (!sc) sc = gameObject.AddComponent<CanvasScaler>();
            sc.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            // Landscape reference to start with; because sonDikey starts null, YonBak applies the
            // orientation-specific values on the first Update.
            sc.referenceResolution = new Vector2(1920, 1080);
            sc.matchWidthOrHeight = 1f; // dikeyde yükseklik → genişlik eşleme
            // Needed so the settings Button made in EkKur receives clicks; every other graphic
            // here sets raycastTarget to false.
            if (!GetComponent<GraphicRaycaster>()) gameObject.AddComponent<GraphicRaycaster>();

            // Güvenli alan: HUD'un tüm üst öğeleri buraya kurulur; çentik/Dynamic Island/Android pill'inin
            // altından güvenli bölge senkron edilir. Ekranı kaplayan şeyler (nabız) GuvenliAlan'ın DIŞINDA.
            var ga = new GameObject("GuvenliAlan", typeof(RectTransform)).GetComponent<RectTransform>();
            // With false the new object keeps its local values; GuvenliAyarla then stretches it
            // over the current safe area.
            ga.SetParent(transform, false);
            GuvenliAlan = ga;
            GuvenliAyarla();

            // Top-center countdown label; StilKur later changes its size to 108 and its offset to
            // -22.
            sayac = Yazi("Sayac", GuvenliAlan, new Vector2(.5f, 1f), new Vector2(0, -20f), new Vector2(600, 150),
                         120, TextAnchor.UpperCenter);
            sayacR = sayac.rectTransform; sayacR.pivot = new Vector2(.5f, 1f);
            seviye = Yazi("Seviye", GuvenliAlan, new Vector2(.5f, 1f), new Vector2(0, -160f), new Vector2(900, 60),
                          40, TextAnchor.UpperCenter);
            seviye.rectTransform.pivot = new Vector2(.5f, 1f);
            // The headline and its subtitle share an anchor at 58% of the safe area's height, with
            // the subtitle 100 units lower.
            mesaj = Yazi("Mesaj", GuvenliAlan, new Vector2(.5f, .58f), Vector2.zero, new Vector2(1600, 180),
                         112, TextAnchor.MiddleCenter);
            mesajR = mesaj.rectTransform;
            altMesaj = Yazi("AltMesaj", GuvenliAlan, new Vector2(.5f, .58f), new Vector2(0, -100f), new Vector2(1400, 70),
                            42, TextAnchor.MiddleCenter);
            // Empty text keeps Update's headline animation idle until Mesaj is called.
            mesaj.text = altMesaj.text = "";
            // StilKur uses sayacR and GuvenliAlan, so it has to run after they exist.
            StilKur();

            // MobileControls HUD'un çocuğu — BURADA kurarak aşağıdaki tüm referanslar garanti
            MobileControls.Kur(GuvenliAlan, Kalin);
            // EkKur creates the fields that YonBak and EkGuncelle read; EkGuncelle uses them
            // without null checks, so this call must finish before the first Update.
            EkKur();
        }

        /// <summary>Sayaç zamanı + seviye odağı: tehlike nabzı, büyüyen sayaç, şık gradyan yazı.</summary>
        void StilKur() {
            // --- ekran kenarı kırmızı/turuncu nabız (en arkada) ---
            nabiz = new GameObject("TehlikeNabzi", typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            // Placed as the first child of the HUD root, so it draws behind GuvenliAlan and
            // everything in it, and it covers the whole screen rather than just the safe area.
            nabiz.rectTransform.SetParent(transform, false); nabiz.rectTransform.SetAsFirstSibling();
            nabiz.rectTransform.anchorMin = Vector2.zero; nabiz.rectTransform.anchorMax = Vector2.one;
            nabiz.rectTransform.offsetMin = nabiz.rectTransform.offsetMax = Vector2.zero;
            nabiz.sprite = YaziStil.KenarKarartma();
            // Starts fully transparent; Update moves its alpha toward a target based on the
            // remaining time.
            nabiz.color = new Color(1f, .05f, .03f, 0f); nabiz.raycastTarget = false;

            // --- sayaç: hap şeklinde pano; aktif bombada kırmızı vuruş döngüsü ---
            sayacPano = new GameObject("SayacPano", typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            var pr = sayacPano.rectTransform;
            // Inserting the pill at the counter's sibling index shifts the counter one place
            // later, so the digits draw on top of the pill.
            pr.SetParent(GuvenliAlan, false); pr.SetSiblingIndex(sayacR.GetSiblingIndex());   // sayacın altı → yazı onun önünde
            pr.anchorMin = pr.anchorMax = new Vector2(.5f, 1f); pr.pivot = new Vector2(.5f, .5f);
            // The pivot is centered at -88 with a height of 150, so the pill spans from 13 to 163
            // units below the top of the safe area.
            pr.anchoredPosition = new Vector2(0, -88f); pr.sizeDelta = new Vector2(380, 150);
            sayacPano.sprite = YaziStil.Yuvarlak(); sayacPano.type = Image.Type.Sliced;
            sayacPano.color = new Color(1, 1, 1, .22f);
            sayacPano.raycastTarget = false;
            // içi doldurma
            var ic = new GameObject("Ic", typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            var ir = ic.rectTransform; ir.SetParent(pr, false);
            ir.anchorMin = Vector2.zero; ir.anchorMax = Vector2.one;
            // The 3-unit inset leaves the outer pill's translucent white showing as a thin border
            // around the dark fill.
            ir.offsetMin = new Vector2(3, 3); ir.offsetMax = new Vector2(-3, -3);
            ic.sprite = YaziStil.Yuvarlak(); ic.type = Image.Type.Sliced;
            ic.color = new Color(.006f, .008f, .02f, .95f); ic.raycastTarget = false;
            // alt şerit: son 5 sn kırmızı / son 10 sn altın / normal mavi
            sayacSerit = new GameObject("Serit", typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            var sr = sayacSerit.rectTransform;
            sr.SetParent(pr, false);
            sr.anchorMin = new Vector2(0, 0); sr.anchorMax = new Vector2(1, 0); sr.pivot = new Vector2(.5f, 0);
            // Anchored to the pill's bottom edge: the bottom offset 7 and top offset 15 make an
            // 8-unit-tall bar, inset 22 units on each side; Update colors it by the threshold
            // state.
            sr.offsetMin = new Vector2(22f, 7f); sr.offsetMax = new Vector2(-22f, 15f);
            sayacSerit.sprite = YaziStil.Yuvarlak(); sayacSerit.type = Image.Type.Sliced;
            sayacSerit.raycastTarget = false;
            // sayaç yazı: dev rakam, gradyan + koyu kenar
            sayac.fontSize = 108;
            sayacR.anchoredPosition = new Vector2(0, -22f);
            // Keeps the returned gradient so Update can recolor the digits when the time crosses a
            // threshold.
            sayacGr = YaziStil.Uygula(sayac, Color.white, new Color(.72f, .9f, 1f), new Color(.05f, .25f, .4f), 1f);
            // sayacKenar is the first Outline on the label; Update recolors it together with the
            // gradient.
            sayacKenar = sayac.GetComponents<Outline>()[0];
            // The two badges sit side by side just below the counter; Update scales winRozet's
            // parent transform to make the win badge pop.
            seviyeRozet = YaziStil.Rozet(this, "SeviyeRozet", GuvenliAlan, new Vector2(.5f, 1f), new Vector2(-122f, -176f),
                new Vector2(300, 62), 34, new Color(.25f, .6f, 1f), out _);
            seviyeRozet.supportRichText = true;
            winRozet = YaziStil.Rozet(this, "WinRozet", GuvenliAlan, new Vector2(.5f, 1f), new Vector2(156f, -176f),
                new Vector2(230, 62), 38, new Color(1f, .75f, .12f), out _);

            // --- ilerleme şeridi: start→finish, oyuncu konumu ---
            ilerKok = new GameObject("Ilerleme", typeof(RectTransform), typeof(Image)).GetComponent<RectTransform>();
            ilerKok.SetParent(GuvenliAlan, false);
            ilerKok.anchorMin = ilerKok.anchorMax = new Vector2(.5f, 1f); ilerKok.pivot = new Vector2(.5f, 1f);
            // Progress bar: 540 by 16 units, with its top 256 units below the top of the safe
            // area.
            ilerKok.anchoredPosition = new Vector2(0, -256f); ilerKok.sizeDelta = new Vector2(540, 16);
            var arkaPlan = ilerKok.GetComponent<Image>();
            arkaPlan.sprite = YaziStil.Yuvarlak(); arkaPlan.type = Image.Type.Sliced;
            arkaPlan.color = new Color(1, 1, 1, .28f); arkaPlan.raycastTarget = false;
            ilerDolgu = new GameObject("Dolgu", typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            var idr = ilerDolgu.rectTransform; idr.SetParent(ilerKok, false);
            // The fill's anchorMax.x starts at 0; Update sets it to ilerOran, so the fill widens
            // from left to right as the player advances.
            idr.anchorMin = Vector2.zero; idr.anchorMax = new Vector2(0, 1);
            idr.offsetMin = new Vector2(3, 3); idr.offsetMax = new Vector2(-3, -3);
            ilerDolgu.sprite = YaziStil.Yuvarlak(); ilerDolgu.type = Image.Type.Sliced;
            ilerDolgu.color = new Color(.3f, 1f, .5f); ilerDolgu.raycastTarget = false;
            // oyuncu koşucusu: şerit üzerinde yeşil halkalı daire
            ilerKosucu = new GameObject("Kosucu", typeof(RectTransform), typeof(Image)).GetComponent<RectTransform>();
            // Update sets both anchors of the runner to (ilerOran, .5), which centers it on the
            // end of the fill.
            ilerKosucu.SetParent(ilerKok, false);
            ilerKosucu.sizeDelta = new Vector2(26, 26);
            var kosucu = ilerKosucu.GetComponent<Image>();
            kosucu.sprite = MobileControls.DaireSprite();
            kosucu.color = Color.white; kosucu.raycastTarget = false;
            var halka = ilerKosucu.gameObject.AddComponent<Outline>();
            halka.effectColor = new Color(.1f, .6f, .25f, 1); halka.effectDistance = new Vector2(3, -3);
            // Label placed 30 units to the right of the bar's right end.
            var bayrak = Yazi("Bayrak", ilerKok, new Vector2(1, .5f), new Vector2(30f, 0), new Vector2(60, 40), 34, TextAnchor.MiddleCenter);
            bayrak.text = "🏁";
            bayrak.text = "▶";
            YaziStil.Uygula(bayrak, Color.white, new Color(.6f, 1f, .7f), new Color(.05f, .3f, .12f), .7f);

            // --- durum mesajları: gradyanlı büyük başlık + alt yazı ---
            mesajGr = YaziStil.Uygula(mesaj, Color.white, Color.white, Color.black, 1.1f);
            mesajKenar = mesaj.GetComponents<Outline>()[0];
            altGr = YaziStil.Uygula(altMesaj, Color.white, new Color(.85f, .9f, 1f), new Color(.05f, .05f, .15f), .9f);
        }

        // ---- EK HUD: Reset / etki / kaos / sağ üst izleyici kartları ----
        RectTransform akisKok;
        RectTransform kaosDolgu, kaosKok; Image kaosDolguImg; Text resetYazi, etkiYazi, bildirim, durumYazi, kaosYazi;
        float bildirimT = 0;
        Image durumNokta;
        bool? sonDikey = null;

        // === TELEFON MODU: dikeyde referans çözünürlüğü döner, paneller yeniden konumlanır ve boyutlanır. ===
        void YonBak() {
            // sonDikey is nullable, so the first call always applies a layout; later calls return
            // early unless the orientation has changed.
            bool d = Ekran.Dikey; if (sonDikey == d) return; sonDikey = d;
            var canvasScaler = GetComponent<CanvasScaler>();
            canvasScaler.referenceResolution = d ? new Vector2(1080, 1920) : new Vector2(1920, 1080);
            canvasScaler.matchWidthOrHeight = d ? .0f : 1f;   // dikeyde GENİŞLİĞİ referansa kilitle (telefon HUD'u)
            // In portrait, the feed root moves down to -392, below the central top stack, instead
            // of sitting in the top-right corner.
            if (akisKok) akisKok.anchoredPosition = d ? new Vector2(-14, -392f) : new Vector2(-24, -24);
            if (durumNokta) durumNokta.rectTransform.anchoredPosition = d ? new Vector2(30, -112f) : new Vector2(112, -56f);
            // In portrait, the status text gets a narrower 300-unit box, a smaller font and
            // wrapping, so long status strings break onto new lines instead of running off screen.
            if (durumYazi) {
                durumYazi.rectTransform.anchoredPosition = d ? new Vector2(48, -112f) : new Vector2(130, -56f);
                durumYazi.rectTransform.sizeDelta = d ? new Vector2(300, 40) : new Vector2(700, 40);
                durumYazi.fontSize = d ? 22 : 28;
                durumYazi.horizontalOverflow = d ? HorizontalWrapMode.Wrap : HorizontalWrapMode.Overflow;
            }
            // Narrower headline boxes in portrait fit the 1080-unit reference width used there.
            if (mesajR) mesajR.sizeDelta = d ? new Vector2(1040, 180) : new Vector2(1600, 180);
            if (altMesaj) altMesaj.rectTransform.sizeDelta = d ? new Vector2(1000, 70) : new Vector2(1400, 70);
            if (bildirim) {
                bildirim.rectTransform.sizeDelta = d ? new Vector2(1000, 60) : new Vector2(1200, 60);
                bildirim.rectTransform.anchoredPosition = d ? new Vector2(0, 110f) : new Vector2(0, 60);
            }
            if (etkiYazi) etkiYazi.rectTransform.sizeDelta = d ? new Vector2(1040, 50) : new Vector2(1200, 50);
            // The chaos bar moves up slightly in portrait.
            if (kaosKok) kaosKok.anchoredPosition = d ? new Vector2(26, -60f) : new Vector2(34, -20);
        }

        void EkKur() {
            // === sağ üstte izleyici akışı kökü ===
            akisKok = new GameObject("Akis", typeof(RectTransform)).GetComponent<RectTransform>();
            akisKok.SetParent(GuvenliAlan, false);
            akisKok.anchorMin = akisKok.anchorMax = new Vector2(1, 1); akisKok.pivot = new Vector2(1, 1);
            // A 520 by 600 container in the top-right corner; Akis parents feed cards here, each
            // anchored to its top-right corner.
            akisKok.anchoredPosition = new Vector2(-24, -24); akisKok.sizeDelta = new Vector2(520, 600);

            // üst: reset geri sayımı (ortada)
            resetYazi = Yazi("Reset", GuvenliAlan, new Vector2(.5f, 1), new Vector2(0, -330f), new Vector2(900, 70), 52, TextAnchor.UpperCenter);
            resetYazi.rectTransform.pivot = new Vector2(.5f, 1); resetYazi.color = new Color(1, .25f, .2f); resetYazi.text = "";
            // üst orta: aktif etkiler
            etkiYazi = Yazi("Etkiler", GuvenliAlan, new Vector2(.5f, 1), new Vector2(0, -300f), new Vector2(1200, 50), 36, TextAnchor.UpperCenter);
            etkiYazi.rectTransform.pivot = new Vector2(.5f, 1); etkiYazi.text = "";
            // Toast label anchored to the bottom center, 60 units above the safe area's bottom
            // edge; Bildir sets its text and EkGuncelle fades it.
            bildirim = Yazi("Bildirim", GuvenliAlan, new Vector2(.5f, 0), new Vector2(0, 60), new Vector2(1200, 60), 38, TextAnchor.LowerCenter);
            bildirim.rectTransform.pivot = new Vector2(.5f, 0); bildirim.text = "";

            // === KAOS ÇUBUĞU: dar siyah şerit + dolgu + KAOS yazısı ===
            kaosKok = new GameObject("KaosBar", typeof(RectTransform), typeof(Image)).GetComponent<RectTransform>();
            kaosKok.SetParent(GuvenliAlan, false);
            // Anchored to the middle of the left edge, so the 420-unit-tall bar is vertically
            // centered there.
            kaosKok.anchorMin = kaosKok.anchorMax = new Vector2(0, .5f); kaosKok.pivot = new Vector2(0, .5f);
            kaosKok.anchoredPosition = new Vector2(34, -20);
            kaosKok.sizeDelta = new Vector2(40, 420);
            kaosKok.GetComponent<Image>().color = new Color(0, 0, 0, .45f);
            kaosKok.GetComponent<Image>().raycastTarget = false;
            kaosDolgu = new GameObject("Dolgu", typeof(RectTransform), typeof(Image)).GetComponent<RectTransform>();
            kaosDolgu.SetParent(kaosKok, false);
            kaosDolgu.anchorMin = new Vector2(0, 0); kaosDolgu.anchorMax = new Vector2(1, 0); kaosDolgu.pivot = new Vector2(.5f, 0);
            // The fill sticks to the bar's bottom, inset 5 units at each side; EkGuncelle sets its
            // height through sizeDelta.y.
            kaosDolgu.offsetMin = new Vector2(5, 5); kaosDolgu.offsetMax = new Vector2(-5, 5);
            kaosDolguImg = kaosDolgu.GetComponent<Image>();
            kaosDolguImg.raycastTarget = false;
            // Label 30 units above the bar's top edge.
            kaosYazi = Yazi("KaosYazi", kaosKok, new Vector2(.5f, 1f), new Vector2(0, 30f), new Vector2(200, 40), 30, TextAnchor.MiddleCenter);
            kaosYazi.text = "KAOS";

            // === AYAR DÜĞMESİ: ayar panelini açar/kapatır ===
            var dugme = new GameObject("AyarDugme", typeof(RectTransform), typeof(Image), typeof(Button)).GetComponent<RectTransform>();
            dugme.SetParent(GuvenliAlan, false);
            dugme.anchorMin = dugme.anchorMax = new Vector2(0, 1); dugme.pivot = new Vector2(0, 1);
            dugme.anchoredPosition = new Vector2(24, -24); dugme.sizeDelta = new Vector2(64, 64);
            dugme.GetComponent<Image>().color = new Color(0, 0, 0, .45f);
            // Ayarlar.I is checked when the button is clicked, so the button does nothing while no
            // settings instance exists.
            dugme.GetComponent<Button>().onClick.AddListener(() => {
                if (Ayarlar.I) Ayarlar.I.AcKapa();
            });
            var simge = Yazi("Simge", dugme, new Vector2(.5f, .5f), Vector2.zero, new Vector2(64, 64), 40, TextAnchor.MiddleCenter);
            simge.text = "\u2261";

            // bağlantı durumu: renkli nokta + durum metni
            durumNokta = new GameObject("Nokta", typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            durumNokta.rectTransform.SetParent(GuvenliAlan, false);
            durumNokta.rectTransform.anchorMin = durumNokta.rectTransform.anchorMax = new Vector2(0, 1);
            durumNokta.rectTransform.anchoredPosition = new Vector2(112, -56); durumNokta.rectTransform.sizeDelta = new Vector2(18, 18);
            durumNokta.sprite = MobileControls.DaireSprite(); durumNokta.raycastTarget = false;
            // Status text just to the right of the colored dot; its left pivot makes long text
            // grow to the right.
            durumYazi = Yazi("Durum", GuvenliAlan, new Vector2(0, 1), new Vector2(130, -56f), new Vector2(700, 40), 28, TextAnchor.MiddleLeft);
            durumYazi.rectTransform.pivot = new Vector2(0, .5f);
        }

        /// <summary>Sağ üstte izleyici kartı: yuvarlak avatar + "@izleyici" + eylem.</summary>
        public void Akis(Izleyici k, string eylem) {
            // Each card is 500 by 62 and starts at anchoredPosition zero, the slot for index 0;
            // EkGuncelle then slides each card toward its own slot.
            var kart = new GameObject("Satir", typeof(RectTransform), typeof(Image)).GetComponent<RectTransform>();
            kart.SetParent(akisKok, false);
            kart.anchorMin = kart.anchorMax = new Vector2(1, 1); kart.pivot = new Vector2(1, 1);
            kart.sizeDelta = new Vector2(500, 62);
            var arkaPlan = kart.GetComponent<Image>();
            arkaPlan.color = new Color(0, 0, 0, .50f);
            arkaPlan.raycastTarget = false;
            // The CanvasGroup lets EkGuncelle fade the card and all its children with one alpha
            // value.
            var grup = kart.gameObject.AddComponent<CanvasGroup>();
            // avatar çerçevesi: yuvarlak maske
            var av = new GameObject("Maske", typeof(RectTransform), typeof(Image), typeof(Mask)).GetComponent<RectTransform>();
            av.SetParent(kart, false);
            av.anchorMin = av.anchorMax = new Vector2(0, .5f); av.anchoredPosition = new Vector2(34, 0);
            av.sizeDelta = new Vector2(50, 50);
            var halka = av.GetComponent<Image>();
            halka.sprite = MobileControls.DaireSprite();
            var res = new GameObject("Resim", typeof(RectTransform), typeof(RawImage)).GetComponent<RawImage>();
            res.rectTransform.SetParent(av, false); res.rectTransform.sizeDelta = new Vector2(50, 50);
            // A gray placeholder, shown until an avatar texture arrives or for good when there is
            // no image path.
            res.color = new Color(.35f, .35f, .4f);
            if (k != null && !string.IsNullOrEmpty(k.resim))
                AvatarLoader.Al(k.resim, (p) => { if (res) { res.texture = p; res.color = Color.white; } });
            // yazı: profil adı + renkli eylem
            var t = Yazi("Yazi", kart, new Vector2(0, .5f), new Vector2(68f, 0), new Vector2(420f, 60), 30, TextAnchor.MiddleLeft);
            t.rectTransform.pivot = new Vector2(0, .5f);
            // With no viewer or an empty name the card is labeled "Yayıncı"; otherwise it shows
            // "@" followed by k.Kisa.
            string ad = (k != null && k.ad.Length > 0) ? "@" + k.Kisa : "Yayıncı";
            t.text = ad + "  <color=#FFD54A>" + eylem + "</color>";
            t.supportRichText = true;
            // Best fit shrinks the text between 30 and 18 points so the name and action fit in the
            // 420 by 60 box.
            t.horizontalOverflow = HorizontalWrapMode.Wrap; t.resizeTextForBestFit = true;
            t.resizeTextMaxSize = 30; t.resizeTextMinSize = 18;
            // Inserting at index 0 pushes every older card one slot down, and EkGuncelle slides it
            // there.
            akis.Insert(0, new AkisSatir { r = kart, g = grup, t = 0 });
            // Once there are more than 6 cards, the oldest ones are destroyed at once instead of
            // waiting to fade out.
            while (akis.Count > 6) { Destroy(akis[akis.Count - 1].r.gameObject); akis.RemoveAt(akis.Count - 1); }
        }

        /// <summary>Alt ortada kısa süreli bildirim yazısı; sonunda solar.</summary>
        public void Bildir(string m) { bildirim.text = m; bildirimT = 2.5f; bildirim.color = Color.white; }

        void EkGuncelle() {
            // Unscaled time keeps these animations running when Time.timeScale is slowed or 0.
            float dt = Time.unscaledDeltaTime;
            // kayar akış: kartlar sırayla aşağı kayar + solar
            for (int i = 0; i < akis.Count; i++) {
                var s = akis[i]; s.t += dt;
                var hedef = new Vector2(0, -i * 68f);
                // Exponential smoothing that does not depend on frame rate: each frame covers 1 -
                // e^(-12 dt) of the remaining gap, about 18% at 60 fps.
                s.r.anchoredPosition = Vector2.Lerp(s.r.anchoredPosition, hedef, 1 - Mathf.Exp(-12f * dt));
                // Alpha over the card's life: fades in during the first .15 s, stays at 1 until 9
                // s, then fades out to 0 at 9.6 s; at t = 9.3 the alpha is .5.
                if (s.t < .15f) s.g.alpha = s.t / .15f;
                else if (s.t > 9f) s.g.alpha = Mathf.Clamp01(1 - (s.t - 9f) / .6f);
                else s.g.alpha = 1;
            }
            // Walking backward means RemoveAt does not shift any entry that has not been checked
            // yet.
            for (int i = akis.Count - 1; i >= 0; i--)
                if (akis[i].t > 9.6f) { Destroy(akis[i].r.gameObject); akis.RemoveAt(i); }
            // Reset geri sayımı / kalkan stoğu / aktif etkiler / KAOS
            var r = ResetKiyameti.I;
            if (r != null && r.Aktif) {
                // Rounding up means 0.2 seconds left still shows 1.
                resetYazi.text = "RESET  " + Mathf.CeilToInt(r.Kalan);
                // The sine is clipped at 0, so the label swells to at most 1.08 during half of
                // each cycle of about 1.05 s and stays at normal size for the other half.
                resetYazi.rectTransform.localScale = Vector3.one * (1 + Mathf.Max(0, Mathf.Sin(Time.unscaledTime * 6)) * 0.08f);
            } else resetYazi.text = r != null && r.KalkanStok > 0 ? "<color=#5FD8FF>KALKAN: " + r.KalkanStok + "</color>" : "";
            resetYazi.supportRichText = true;
            // Builds one rich-text line, adding a colored tag with its rounded-up seconds for each
            // effect whose time is still above 0.
            var ef = Eylemler.I; string et = "";
            if (ef != null) {
                if (ef.TersKalan > 0) et += "<color=#B98CFF>TERS " + Mathf.CeilToInt(ef.TersKalan) + "</color>   ";
                if (ef.DevKafaKalan > 0) et += "<color=#FFA060>DEV KAFA " + Mathf.CeilToInt(ef.DevKafaKalan) + "</color>   ";
                if (ef.KalkanKalan > 0) et += "<color=#5FD8FF>KALKAN " + Mathf.CeilToInt(ef.KalkanKalan) + "</color>   ";
                if (ef.BuzKalan > 0) et += "<color=#8CE6FF>BUZ " + Mathf.CeilToInt(ef.BuzKalan) + "</color>";
            }
            etkiYazi.supportRichText = true; etkiYazi.text = et;
            var ch = ChaosManager.I;
            if (ch != null) {
                // Fill height is the bar height minus 10, scaled by Bar on a 0 to 100 scale; with
                // Bar 50 it is (420 - 10) * .5 = 205.
                float hedef = (kaosKok.sizeDelta.y - 10) * ch.Bar / 100f;
                kaosDolgu.sizeDelta = new Vector2(kaosDolgu.sizeDelta.x, hedef);
                // In chaos mode the hue cycles every 1/1.5 ≈ .67 s; otherwise the color shifts
                // from amber toward red as Bar rises.
                kaosDolguImg.color = ch.KaosModu
                    ? Color.HSVToRGB(Mathf.Repeat(Time.unscaledTime * 1.5f, 1), .9f, 1)
                    : Color.Lerp(new Color(1f, .75f, .10f), new Color(1f, .2f, .10f), ch.Bar / 100f);
                kaosYazi.color = ch.KaosModu ? kaosDolguImg.color : Color.white;
            }
            // bildirim: süre dolarken soluş
            if (bildirimT > 0) {
                // In the last .4 s, alpha is bildirimT / .4, so .2 seconds left gives alpha .5;
                // once the time runs out, the text is cleared.
                bildirimT -= dt; if (bildirimT < .4f) bildirim.color = new Color(1, 1, 1, Mathf.Clamp01(bildirimT / .4f));
                if (bildirimT <= 0) bildirim.text = "";
            }
            // bağlantı durumu: metin + nokta rengi (bağlı / deneniyor / kopuk)
            var bag = Baglanti.I;
            if (bag != null) {
                durumYazi.text = bag.DurumMetni;
                // Green when connected, yellow while retrying, red otherwise.
                durumNokta.color = bag.Bagli ? new Color(.3f, 1, .45f) : (bag.Deneme ? new Color(1, .8f, .2f) : new Color(1, .3f, .3f));
            }
        }

        /// <summary>
        /// Shared label factory. It uses Kalin, so it needs Awake's font loaded first. Min and max
        /// anchors are both set to capa, giving a fixed-size box, and text overflow is allowed in
        /// both directions. The outline offset grows with font size, 1 unit at 22 pt and 5 units at
        /// 110 pt, and the drop shadow sits punto/12 units below the text.
        /// </summary>
        public Text Yazi(string ad, RectTransform ust, Vector2 capa, Vector2 konum, Vector2 boy, int punto, TextAnchor hiza) {
            var t = new GameObject(ad, typeof(RectTransform), typeof(Text)).GetComponent<Text>();
            t.rectTransform.SetParent(ust, false);
            t.rectTransform.anchorMin = t.rectTransform.anchorMax = capa;
            t.rectTransform.anchoredPosition = konum; t.rectTransform.sizeDelta = boy;
            t.font = Kalin; t.fontSize = punto; t.alignment = hiza;
            t.color = Color.white; t.raycastTarget = false;
            t.horizontalOverflow = HorizontalWrapMode.Overflow; t.verticalOverflow = VerticalWrapMode.Overflow;
            var kenar = t.gameObject.AddComponent<Outline>();
            kenar.effectColor = new Color(0, 0, 0, .85f); kenar.effectDistance = new Vector2(punto / 22f, -punto / 22f);
            var golge = t.gameObject.AddComponent<Shadow>();
            golge.effectColor = new Color(0, 0, 0, .5f); golge.effectDistance = new Vector2(0, -punto / 12f);
            return t;
        }

        /// <summary>
        /// Turns the pixel safe area into anchor fractions with zero offsets. For example, a screen
        /// 2000 pixels tall with a safe area starting at y = 100 gives anchorMin.y = .05.
        /// </summary>
        void GuvenliAyarla() {
            Rect kesim = Screen.safeArea;
            // The rect is stored before the size check, so a screen with zero size is not retried
            // every frame; the next try comes only when safeArea changes.
            sonGuvenli = kesim;
            if (Screen.width <= 0 || Screen.height <= 0) return;
            GuvenliAlan.anchorMin = new Vector2(kesim.xMin / Screen.width, kesim.yMin / Screen.height);
            GuvenliAlan.anchorMax = new Vector2(kesim.xMax / Screen.width, kesim.yMax / Screen.height);
            GuvenliAlan.offsetMin = GuvenliAlan.offsetMax = Vector2.zero;
        }

        /// <summary>
        /// Resetting mesajT restarts the pop animation. The gradient goes from a lighter tint of
        /// renk to renk itself, with a darker outline, and the opaque white color undoes any fade
        /// left from the previous headline.
        /// </summary>
        public void Mesaj(string baslik, string alt, Color renk, float sure = 2f) {
            mesaj.text = baslik; mesaj.color = Color.white;
            altMesaj.text = alt ?? ""; altMesaj.color = Color.white;
            mesajT = 0; mesajSure = sure;
            if (mesajGr) mesajGr.Ayarla(YaziStil.Acik(renk, .6f), renk);
            if (mesajKenar) mesajKenar.effectColor = YaziStil.Koyu(renk, .32f);
            mesaj.gameObject.SetActive(true); altMesaj.gameObject.SetActive(true);
        }
        /// <summary>
        /// Clearing the text stops Update's headline branch; the scale and rotation keep their last
        /// values until the next Mesaj call.
        /// </summary>
        public void MesajKapat() { mesaj.text = altMesaj.text = ""; mesajSure = 0; }

        void Update() {
            if (Screen.safeArea != sonGuvenli) GuvenliAyarla();
            YonBak();
            // ayar ekranı AÇIK iken HUD tuvali gizlenir; sistem mantığı kesintisiz akar
            bool ayarAcik = Ayarlar.I != null && Ayarlar.I.Acik;
            // The enabled flag is only written when it has to change.
            if (tuval.enabled == ayarAcik) tuval.enabled = !ayarAcik;
            EkGuncelle();
            // sayaç
            var b = BombController.I;
            var gm = GameManager.I;
            if (b != null)
            {
                float t = b.Kalan;
                int sn = Mathf.FloorToInt(t);
                // Whole seconds and hundredths, each padded to two digits. For example, t = 7.39
                // gives sn = 7, cs = 39 and shows "07.39".
                int cs = Mathf.FloorToInt((t - sn) * 100);
                sayac.text = sn.ToString("00") + "." + cs.ToString("00");

                // 5/10 sn eşiklerinde renk GEÇİŞİ tek seferlik uygulanır (gradyan ColorStop'lardan ufak çöp üretir)
                bool son5s = b.Isliyor && t <= 5f;
                // This local variable hides the field, so the comparison and assignment below use
                // this.sayacDurum to reach the stored state.
                int sayacDurum = son5s ? 2 : (t <= 10f && b.Isliyor ? 1 : 0);
                if (sayacDurum != this.sayacDurum)
                {
                    this.sayacDurum = sayacDurum;
                    Color renk = sayacDurum == 2 ? new Color(1f, .18f, .12f)
                               : sayacDurum == 1 ? new Color(1f, .72f, .10f) : new Color(.25f, .85f, 1f);
                    // State 0 uses a white to light-blue gradient; states 1 and 2 use a lighter
                    // tint of the threshold color fading into the color itself.
                    sayacGr.Ayarla(sayacDurum == 0 ? Color.white : YaziStil.Acik(renk, .55f),
                                   sayacDurum == 0 ? new Color(.72f, .9f, 1f) : renk);
                    if (sayacKenar) sayacKenar.effectColor = YaziStil.Koyu(renk, .35f);
                    if (sayacSerit) sayacSerit.color = renk;
                }
                // son 5 sn: sayaç ve pano ikili vuruşla büyüyüp küçülür
                float vurus = 0;
                if (son5s)
                {
                    // The phase repeats every 1/1.6 = .625 s of scaled Time.time, so the heartbeat
                    // freezes when timeScale is 0.
                    float ph = Mathf.Repeat(Time.time * 1.6f, 1f);
                    // Two decaying spikes per cycle: one peaking at 1 at phase 0, and a weaker one
                    // peaking at .6 at phase .18; at ph = .18 the value is max(e^-3.24 ≈ .04, .6)
                    // = .6.
                    vurus = Mathf.Max(Mathf.Exp(-ph * 18f), ph > .18f ? Mathf.Exp(-(ph - .18f) * 18f) * .6f : 0);
                }
                // At the peak of the beat the counter scales to 1.16 and the pill to 1.10.
                sayacR.localScale = Vector3.one * (1 + vurus * .16f);
                if (sayacPano) sayacPano.rectTransform.localScale = Vector3.one * (1 + vurus * .10f);

                // son 10 sn: ekran kenarı kırmızı nabız — son 5 sn daha sert vuruş
                if (nabiz)
                {
                    // Target alpha is 0 when the bomb is stopped, .10 to .40 following the beat in
                    // the last 5 s, and .01 to .07 as a sine between 5 and 10 s. MoveTowards
                    // changes alpha by up to 3 per second, so reaching .4 from 0 takes about .13
                    // s.
                    float hedefAlfa = !b.Isliyor ? 0
                        : son5s ? .10f + vurus * .30f
                        : t <= 10f ? .04f + .03f * Mathf.Sin(Time.time * 5f) : 0;
                    var c = nabiz.color;
                    c.a = Mathf.MoveTowards(c.a, hedefAlfa, Time.unscaledDeltaTime * 3f);
                    nabiz.color = c;
                }
            }
            if (gm != null)
            {
                // The plain level label is cleared; the level badge shows the current level out of
                // GameManager.SON_SEVIYE instead.
                seviye.text = "";
                seviyeRozet.text = "SEVİYE <size=48>" + gm.Seviye + "</size><size=30> / " + GameManager.SON_SEVIYE + "</size>";
                // The pop starts only when the win count changes. winPop then falls from .35 to 0,
                // scaling the badge from 1.28 back to 1.
                if (gm.Win != sonWin) { sonWin = gm.Win; winRozet.text = "★ WIN " + gm.Win; winPop = .35f; }
                winPop = Mathf.Max(0, winPop - Time.unscaledDeltaTime);
                winRozet.transform.parent.localScale = Vector3.one * (1 + winPop * .8f);
                // ilerleme şeridi: bitiş = oyuncunun lane'indeki parkur sonu (level.Uzunluk)
                var lvl = LevelGenerator.I; var pc = PlayerController.I;
                // The length check of more than 1 keeps the division below away from zero or
                // near-zero lengths.
                if (lvl && lvl.Baslangic && pc && lvl.Uzunluk > 1f)
                {
                    float bas = lvl.Baslangic.position.z + 2f; // ilk zemin z+2 araya başlayış mesafesi eklendi (finiş çizgisi z = bas + Uzunluk)
                    // For example, with bas = 2, player z = 52 and Uzunluk = 100 the progress is
                    // .5; Clamp01 holds it at 0 before the start and at 1 past the finish.
                    float hedef = Mathf.Clamp01((pc.transform.position.z - bas) / lvl.Uzunluk);
                    // The same exponential smoothing as the feed, at rate 10, so the bar and
                    // runner glide instead of jumping.
                    ilerOran = Mathf.Lerp(ilerOran, hedef, 1 - Mathf.Exp(-10f * Time.unscaledDeltaTime));
                    ilerDolgu.rectTransform.anchorMax = new Vector2(ilerOran, 1);
                    ilerKosucu.anchorMin = ilerKosucu.anchorMax = new Vector2(ilerOran, .5f);
                }
            }
            if (mesaj.text.Length > 0)
            {
                mesajT += Time.unscaledDeltaTime;
                // sinematik elastik pop: hızlı damgalanır, hafif sarsılıp oturur
                float u = Mathf.Clamp01(mesajT / 0.42f);
                float yay = Mathf.Exp(-u * 7f) * Mathf.Cos(u * 11f);
                mesajR.localScale = Vector3.one * (1 + 0.8f * yay);
                // The tilt is 0 at the start because of the sine, then swings by up to about 6
                // degrees and dies out.
                mesajR.localRotation = Quaternion.Euler(0, 0, Mathf.Exp(-u * 6f) * Mathf.Sin(u * 14f) * 6f);
                // The subtitle grows from scale 0 at .12 s to full size at .27 s, appearing after
                // the headline's first impact.
                altMesaj.rectTransform.localScale = Vector3.one * Mathf.Clamp01((mesajT - 0.12f) / 0.15f);
                if (mesajSure > 0 && mesajT > mesajSure)
                {
                    // Fades out over .3 s after mesajSure; with a duration of 2 and mesajT = 2.15,
                    // the alpha is .5.
                    float fl = 1 - Mathf.Clamp01((mesajT - mesajSure) / 0.3f);
                    var c = mesaj.color; c.a = fl; mesaj.color = c;
                    var ac = altMesaj.color; ac.a = fl; altMesaj.color = ac;
                    // MesajKapat ends the branch by clearing the text; the headline keeps alpha 0
                    // until the next Mesaj call sets it back to white.
                    if (fl <= 0) { MesajKapat(); altMesaj.color = Color.white; }
                }
            }
        }
    }
}
