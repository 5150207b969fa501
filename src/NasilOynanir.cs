/*
 * Builds an on-screen legend of gift-to-effect cards inside the HUD's safe area and keeps it
 * current. Yenile destroys and rebuilds the whole tree from Hediyeler.Gecerli, split into two
 * columns, and Kart adds an optional remote image and two styled texts per entry. Image addresses
 * sit in a static map filled by ResimEkle and, at Start, by one server request that triggers a
 * rebuild only when it adds entries. Update polls every quarter second of unscaled time,
 * rebuilding when orientation changes and toggling visibility.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace ObneRex
{
    // "{hediye} → {efekt}" listesi: izleyiciye hangi hediyenin ne yaptığını gösterir.
    // FİLTRE: GameSettings.Aktif.rehber + o an bağlı/deneme olmalı; ayar ekranı
    // açıkken de gizle.
    public class NasilOynanir : MonoBehaviour
    {
        // Hediye resim adresleri (sade hediye adı → adres).
        static readonly System.Collections.Generic.Dictionary<string, string> resimler =
            new System.Collections.Generic.Dictionary<string, string>();
        /// <summary>
        /// Set in Awake to the most recently awoken instance; nothing here clears it.
        /// </summary>
        public static NasilOynanir I;

        /// <summary>
        /// kok is the root of the current legend tree, bak counts down to the next poll, and
        /// sonDikey is the orientation used for the last build, which Update compares against.
        /// </summary>
        RectTransform kok;
        float bak;
        bool sonDikey;

        public static void ResimEkle(string hediye, string adres)
        {
            // Empty gift or address is ignored; keys go through Hediyeler.Sade so the lookup in
            // Kart matches, and a later call for the same gift overwrites the address.
            if (string.IsNullOrEmpty(hediye) || string.IsNullOrEmpty(adres)) return;
            resimler[Hediyeler.Sade(hediye)] = adres;
        }

        void Awake() { I = this; }

        void Start()
        {
            // Builds once with the images already known, then fetches more in the background.
            Yenile();
            StartCoroutine(ResimleriAl());
        }

        // Sunucudaki hediye resimleri; zaten bilinenler ezilmez.
        System.Collections.IEnumerator ResimleriAl()
        {
            // Ten-second timeout; on a failed request or unparsable JSON the coroutine just ends
            // and the legend keeps its current images.
            using (UnityWebRequest r = UnityWebRequest.Get(Baglanti.Sunucu + "/api/hediye-resimleri"))
            {
                r.timeout = 10;
                yield return r.SendWebRequest();
                if (r.result != UnityWebRequest.Result.Success) yield break;
                var d = MiniJson.Nesne(r.downloadHandler.text);
                if (d == null) yield break;
                bool eklendi = false;
                // Only non-empty string values whose key is not yet present are added, so
                // addresses from ResimEkle win; server keys are stored as received.
                foreach (var kv in d)
                    if (kv.Value is string u && !string.IsNullOrEmpty(u) && !resimler.ContainsKey(kv.Key))
                    { resimler[kv.Key] = u; eklendi = true; }
                // Rebuilds only when the map grew.
                if (eklendi) Yenile();
            }
        }

        public void Yenile()
        {
            // Without the HUD there is no parent, so kok stays null and Gorunurluk also does
            // nothing.
            if (HUD.I == null) return;
            // Destroy takes effect at the end of the frame, so the old root is still alive
            // briefly; the new one is always built from scratch.
            if (kok) Object.Destroy(kok.gameObject);
            sonDikey = Ekran.Dikey;
            kok = new GameObject("NasilOynanir", typeof(RectTransform)).GetComponent<RectTransform>();
            kok.SetParent(HUD.I.GuvenliAlan, false);
            kok.anchorMin = Vector2.zero; kok.anchorMax = Vector2.one;
            kok.offsetMin = kok.offsetMax = Vector2.zero;
            // ÖNCE topla, SONRA böl.
            var satir = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, Eylem>>();
            var gorulen = new System.Collections.Generic.HashSet<string>();
            foreach (var kv in Hediyeler.Gecerli())
            {
                // Eylem.Yok entries and repeated keys are dropped, so each gift yields at most one
                // card.
                if (kv.Value == Eylem.Yok || gorulen.Contains(kv.Key)) continue;
                gorulen.Add(kv.Key); satir.Add(kv);
            }
            // İlk yarı sola, kalanı sağa.
            int ikinci = (satir.Count + 1) / 2;
            // Left column is anchored at x 0 with a positive offset, right at x 1 with a negative
            // one; portrait uses different margins.
            var sol = Sutun("Sol", 0f, sonDikey ? 84f : 92f);
            var sag = Sutun("Sag", 1f, sonDikey ? -14f : -20f);
            for (int i = 0; i < satir.Count; i++)
                Kart(i < ikinci ? sol : sag, satir[i].Key, satir[i].Value);
            // Applied at once so a rebuilt root does not stay visible for up to a poll interval
            // when it should be hidden.
            Gorunurluk();
        }

        /// <summary>
        /// Creates a column that sizes itself to its children; pivot x equals anchor x, so kay is
        /// measured from that screen edge inward, and portrait lowers it by 100 instead of 20.
        /// </summary>
        RectTransform Sutun(string ad, float x, float kay)
        {
            var s = new GameObject(ad, typeof(RectTransform),
                typeof(VerticalLayoutGroup), typeof(ContentSizeFitter)).GetComponent<RectTransform>();
            s.SetParent(kok, false);
            Vector2 cp = new Vector2(x, 0.5f);
            s.anchorMax = cp; s.anchorMin = cp;
            s.pivot = new Vector2(x, 0.5f);                        // sağ kolon sağa yaslanır
            s.anchoredPosition = new Vector2(kay, sonDikey ? -100f : -20f);
            var v = s.GetComponent<VerticalLayoutGroup>(); v.spacing = 8f;
            v.childAlignment = TextAnchor.MiddleCenter;
            v.childControlHeight = v.childControlWidth = true;
            v.childForceExpandHeight = v.childForceExpandWidth = false;
            var f = s.GetComponent<ContentSizeFitter>();
            f.horizontalFit = f.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
            return s;
        }

        void Kart(RectTransform sutun, string hediye, Eylem e)
        {
            Color renk = Renk(e);
            // TEK genişlik, resimli ya da resimsiz
            float genislik = 160f;
            var kart = new GameObject("Kart", typeof(RectTransform), typeof(Image), typeof(VerticalLayoutGroup), typeof(LayoutElement)).GetComponent<RectTransform>();
            kart.SetParent(sutun, false);
            var bg = kart.GetComponent<Image>();
            bg.sprite = YaziStil.Yuvarlak();
            bg.type = Image.Type.Sliced;
            bg.raycastTarget = false;
            bg.enabled = false;                                     // zemin çizilmez
            var vg = kart.GetComponent<VerticalLayoutGroup>();
            vg.padding = new RectOffset(8, 8, 9, 9); vg.spacing = 2f;
            vg.childAlignment = TextAnchor.UpperCenter;
            vg.childControlHeight = vg.childControlWidth = true;
            vg.childForceExpandHeight = vg.childForceExpandWidth = false;
            kart.GetComponent<LayoutElement>().preferredWidth = genislik;
            // Lookup uses the Sade form, as ResimEkle does; a missing key leaves resim null and no
            // image container is made.
            string resim; resimler.TryGetValue(Hediyeler.Sade(hediye), out resim);
            if (!string.IsNullOrEmpty(resim))
            {
                // Resim bir LayoutElement kabının içinde ortalanır.
                var kap = new GameObject("Resim", typeof(RectTransform), typeof(LayoutElement)).GetComponent<RectTransform>();
                kap.SetParent(kart, false);
                var kapE = kap.GetComponent<LayoutElement>();
                kapE.preferredWidth = kapE.preferredHeight = 64f; kapE.minHeight = 64f;
                var res = new GameObject("R", typeof(RectTransform), typeof(RawImage)).GetComponent<RawImage>();
                res.rectTransform.SetParent(kap, false);
                res.rectTransform.anchorMin = res.rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
                res.rectTransform.sizeDelta = new Vector2(64f, 64f);
                res.raycastTarget = false;
                // Starts fully transparent and turns white only when the texture arrives; the
                // callback checks res because a rebuild may have destroyed the card meanwhile.
                res.color = new Color(1, 1, 1, 0);
                AvatarLoader.Al(Baglanti.ResimAdresi(resim), t => { if (res) { res.texture = t; res.color = Color.white; } });
            }
            var ad = Yazi(kart, Hediyeler.TrAd(hediye), 23, 15, Color.white, 28f);
            var efekt = Yazi(kart, EventDispatcher.AD[e], 27, 15, renk, 32f);   // efekt biraz daha büyük — asıl mesaj bu
            foreach (var t in new[] { ad, efekt })
            {
                // Both texts get a near-opaque 2-unit outline plus a softer Shadow.
                var o = t.gameObject.AddComponent<Outline>();
                o.effectColor = new Color(0, 0, 0, 0.95f); o.effectDistance = new Vector2(2f, -2f);
                t.gameObject.AddComponent<Shadow>().effectColor = new Color(0, 0, 0, 0.7f);
            }
        }

        /// <summary>
        /// Best fit shrinks the text from boy down to enAz inside a 146-wide box of height yuk,
        /// truncating anything taller; the LayoutElement hands those sizes to the card's layout
        /// group.
        /// </summary>
        Text Yazi(RectTransform ust, string m, int boy, int enAz, Color c, float yuk)
        {
            var t = HUD.I.Yazi("Y", ust, new Vector2(0.5f, 0.5f), Vector2.zero, new Vector2(146f, yuk), boy, TextAnchor.MiddleCenter);
            t.text = m; t.color = c; t.resizeTextForBestFit = true; t.resizeTextMaxSize = boy; t.resizeTextMinSize = enAz;
            t.horizontalOverflow = HorizontalWrapMode.Wrap; t.verticalOverflow = VerticalWrapMode.Truncate;
            var la = t.gameObject.AddComponent<LayoutElement>();
            la.preferredHeight = yuk;
            la.preferredWidth = 146f;
            return t;
        }

        /// <summary>
        /// Any action not listed falls back to white.
        /// </summary>
        static Color Renk(Eylem e)
        {
            switch (e)
            {
                case Eylem.Kalkan: return new Color(0.4f, 0.85f, 1f);
                case Eylem.SeviyeAtla: case Eylem.SureEkle: return new Color(0.45f, 1f, 0.55f);
                case Eylem.SeviyeDus: case Eylem.Reset: return new Color(1f, 0.4f, 0.35f);
                case Eylem.Cark: case Eylem.Win50: return new Color(1f, 0.8f, 0.2f);
                case Eylem.SuperTokat: case Eylem.WinSil: case Eylem.SureAzalt: return new Color(1f, 0.35f, 0.3f);
                case Eylem.Ters: return new Color(0.85f, 0.55f, 1f);
                case Eylem.Buz: return new Color(0.6f, 0.9f, 1f);                     // buz rozeti
                case Eylem.Muz: return new Color(1f, 0.92f, 0.35f);                  // muz rozeti
                default: return Color.white;
            }
        }

        void Gorunurluk()
        {
            if (!kok) return;           // HUD henüz kurulmamış
            var baglanti = Baglanti.I;
            // Hidden while the settings panel is open, when the guide setting is off, or when a
            // connection object exists that is neither Bagli nor Deneme; with no Baglanti at all
            // the legend shows.
            bool ac = Ayarlar.I && Ayarlar.I.Acik;
            bool goster = GameSettings.Aktif.rehber && !ac
                          && (baglanti == null || baglanti.Bagli || baglanti.Deneme);
            // Yalnızca değer değişince SetActive.
            if (kok.gameObject.activeSelf != goster) kok.gameObject.SetActive(goster);
        }

        void Update()
        {
            // deltaTime DEĞİL unscaled: timeScale'den bağımsız.
            bak -= Time.unscaledDeltaTime;
            // bak counts down and is reset after each pass, so the body runs at most every 0.25 s
            // and an orientation change is picked up up to a quarter second late.
            if (bak > 0f) return;
            bak = 0.25f;
            if (Ekran.Dikey != sonDikey) Yenile();
            Gorunurluk();
        }
    }
}
