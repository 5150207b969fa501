/*
 * Builds a touch overlay entirely in code under a given safe-area RectTransform: a joystick zone
 * on the lower left, a look zone on the lower right, and three round buttons anchored to the
 * bottom-right corner, all drawn with one generated circle sprite. Kur must create the controls,
 * because it sets kok before Olustur parents everything to it. The pointer handlers on the zones
 * and buttons feed PlatformInputManager.I: JoystickAlani drives JoystickBas, JoystickSurukle and
 * JoystickBirak, BakisAlani adds scaled drag deltas, and BasiliDugme runs press and release
 * actions. Update shows or hides kok whenever PlatformInputManager.I.MobilKip changes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace ObneRex
{
    /// <summary>Dokunmatik kontroller: sol yarıda joystick, sağ yarıda bakış alanı ve düğmeler;
    /// arayüz öğeleri prosedürel üretilir (asset yok). Yalnızca mobil kipte görünür.</summary>
    public class MobileControls : MonoBehaviour
    {
        /// <summary>
        /// kok is the root of every generated element and the object Update toggles; tabanR is the
        /// joystick base that appears under the finger, and topuzR is the knob moved inside it.
        /// </summary>
        private RectTransform kok, tabanR, topuzR;
        private Image taban, topuz;
        /// <summary>
        /// Last mode applied to kok, so SetActive runs only when the mode changes.
        /// </summary>
        private bool sonKip;
        /// <summary>
        /// Static cache, so every instance and every circle shares one texture that DaireSprite
        /// builds once.
        /// </summary>
        private static Sprite daireSprite;
        /// <summary>
        /// Local point in the joystick zone where the touch went down; every drag offset is
        /// measured from here.
        /// </summary>
        private Vector2 merkez;
        /// <summary>
        /// Maximum knob travel in UI units, and also the divisor that maps the offset into a vector
        /// of length at most 1. A drag of 220 units to the right clamps to 110 and gives (1, 0); a
        /// drag of 55 gives (0.5, 0). The same value is the knob's diameter.
        /// </summary>
        private const float YARICAP = 110;

        public static MobileControls Kur(RectTransform guvenliAlan, Font yazi)
        {
            GameObject go = new GameObject("MobilKontroller", typeof(RectTransform));
            RectTransform rt = go.GetComponent<RectTransform>();
            rt.SetParent(guvenliAlan, false); Tam(rt);
            // On the safe area, not on the controls' own object: Update hides and shows that
            // object, and it could not show it again from inside it.
            MobileControls m = guvenliAlan.gameObject.AddComponent<MobileControls>();
            m.kok = rt; m.Olustur(yazi);
            return m;
        }

        /// <summary>
        /// Stretches r over its whole parent with zero margins.
        /// </summary>
        private static void Tam(RectTransform r)
        {
            r.anchorMin = Vector2.zero; r.anchorMax = Vector2.one;
            r.offsetMin = r.offsetMax = Vector2.zero;
        }

        private void Olustur(Font yazi)
        {
            // The joystick zone covers x 0–0.5 and y 0–0.75 of the root. The base is 240 units
            // across and starts hidden. The knob is its child, so it moves with the base.
            RectTransform jAl = Alan("JoystickAlani", new Vector2(0, 0), new Vector2(0.5f, 0.75f));
            JoystickAlani ja = jAl.gameObject.AddComponent<JoystickAlani>();
            ja.sahip = this;
            tabanR = Daire("Taban", jAl, 240, new Color(1, 1, 1, 0.18f));
            taban = tabanR.GetComponent<Image>();
            topuzR = Daire("Topuz", tabanR, YARICAP, new Color(1, 1, 1, 0.55f));
            topuz = topuzR.GetComponent<Image>();
            tabanR.gameObject.SetActive(false);

            // The buttons are created after both zones, so as later siblings they draw on top and
            // receive touches before the transparent zones under them.
            RectTransform bAl = Alan("BakisAlani", new Vector2(0.5f, 0), new Vector2(1, 0.75f));
            bAl.gameObject.AddComponent<BakisAlani>();

            // ZIPLA and KAY act only on press. DEPAR keeps mobilDepar true while held and clears
            // it on release.
            Dugme("ZIPLA", new Vector2(-150, 170), 190, new Color(0.15f, 0.75f, 1f, 0.75f), yazi, () => PlatformInputManager.I.MobilZipla(), null);
            Dugme("KAY", new Vector2(-370, 110), 150, new Color(1f, 0.6f, 0.1f, 0.75f), yazi, () => PlatformInputManager.I.MobilKay(), null);
            Dugme("DEPAR", new Vector2(-180, 400), 150, new Color(1f, 0.25f, 0.35f, 0.75f), yazi, () => PlatformInputManager.I.mobilDepar = true, () => PlatformInputManager.I.mobilDepar = false);
        }

        /// <summary>
        /// Creates a child of kok that fills the given anchor range, with a transparent Image so it
        /// still catches pointer events.
        /// </summary>
        private RectTransform Alan(string ad, Vector2 min, Vector2 max)
        {
            GameObject go = new GameObject(ad, typeof(RectTransform), typeof(Image));
            RectTransform rt = go.GetComponent<RectTransform>();
            rt.SetParent(kok, false); rt.anchorMin = min; rt.anchorMax = max; rt.offsetMin = rt.offsetMax = Vector2.zero;
            go.GetComponent<Image>().color = new Color(0, 0, 0, 0); // tıklanabilir ama görünmez
            return rt;
        }

        /// <summary>
        /// Builds a 128×128 white disc. d is each pixel's distance from the centre divided by the
        /// radius. Alpha (1−d)·40, clamped, stays fully opaque until d reaches 0.975, then fades
        /// over a thin rim; for example, d = 0.99 gives 0.4·255 = 102. Pixels outside the circle
        /// clamp to 0 and are transparent.
        /// </summary>
        public static Sprite DaireSprite()
        {
            if (daireSprite) { return daireSprite; }
            int k = 128;
            Texture2D t = new Texture2D(k, k, TextureFormat.RGBA32, false);
            Color32[] px = new Color32[k * k];
            for (int y = 0; y < k; y++)
            {
                for (int x = 0; x < k; x++)
                {
                    float d = Vector2.Distance(new Vector2(x + 0.5f, y + 0.5f), new Vector2(k / 2f, k / 2f)) / (k / 2f);
                    byte a = (byte)(Mathf.Clamp01((1 - d) * 40) * 255);
                    px[y * k + x] = new Color32(255, 255, 255, a);
                }
            }
            t.SetPixels32(px); t.Apply();
            daireSprite = Sprite.Create(t, new Rect(0, 0, k, k), new Vector2(0.5f, 0.5f));
            return daireSprite;
        }

        /// <summary>
        /// Centred circle of diameter boy. raycastTarget is off, so touches fall through to the
        /// zone beneath it.
        /// </summary>
        private RectTransform Daire(string ad, RectTransform ust, float boy, Color c)
        {
            GameObject go = new GameObject(ad, typeof(RectTransform), typeof(Image));
            RectTransform rt = go.GetComponent<RectTransform>();
            rt.SetParent(ust, false); rt.sizeDelta = new Vector2(boy, boy);
            Image im = go.GetComponent<Image>();
            im.sprite = DaireSprite(); im.color = c; im.raycastTarget = false;
            return rt;
        }

        /// <summary>
        /// Buttons are anchored at the bottom-right corner, so a negative x in konum moves left
        /// from the right edge and y moves up. The label size is 24% of the diameter: 190 gives 45
        /// and 150 gives 36.
        /// </summary>
        private void Dugme(string yaziMetni, Vector2 konum, float boy, Color c, Font yazi, System.Action bas, System.Action birak)
        {
            GameObject go = new GameObject("Dugme_" + yaziMetni, typeof(RectTransform), typeof(Image));
            RectTransform rt = go.GetComponent<RectTransform>();
            rt.SetParent(kok, false); rt.anchorMin = rt.anchorMax = new Vector2(1, 0);
            rt.anchoredPosition = konum; rt.sizeDelta = new Vector2(boy, boy);
            Image im = go.GetComponent<Image>();
            im.sprite = DaireSprite(); im.color = c;
            BasiliDugme bd = go.AddComponent<BasiliDugme>();
            bd.bas = bas; bd.birak = birak;
            GameObject yg = new GameObject("Yazi", typeof(RectTransform), typeof(Text));
            yg.GetComponent<RectTransform>().SetParent(rt, false); Tam(yg.GetComponent<RectTransform>());
            Text t = yg.GetComponent<Text>();
            t.font = yazi; t.text = yaziMetni; t.fontSize = (int)(boy * 0.24f);
            t.alignment = TextAnchor.MiddleCenter; t.color = Color.white; t.raycastTarget = false;
        }

        /// <summary>
        /// Converts the touch to the zone's local space and moves the base's centre anchor to that
        /// point, then recentres the knob.
        /// </summary>
        public void JoystickBas(PointerEventData e, RectTransform alan)
        {
            RectTransformUtility.ScreenPointToLocalPointInRectangle(alan, e.position, e.pressEventCamera, out merkez);
            tabanR.gameObject.SetActive(true); tabanR.anchoredPosition = Vector2.zero;
            tabanR.anchorMin = tabanR.anchorMax = new Vector2(0.5f, 0.5f); tabanR.localPosition = merkez;
            topuzR.anchoredPosition = Vector2.zero;
        }

        /// <summary>
        /// The offset from merkez is clamped to YARICAP, shown on the knob, and written as the
        /// normalised movement vector.
        /// </summary>
        public void JoystickSurukle(PointerEventData e, RectTransform alan)
        {
            RectTransformUtility.ScreenPointToLocalPointInRectangle(alan, e.position, e.pressEventCamera, out Vector2 p);
            Vector2 d = Vector2.ClampMagnitude(p - merkez, YARICAP);
            topuzR.anchoredPosition = d;
            PlatformInputManager.I.mobilHareket = d / YARICAP;
        }

        /// <summary>
        /// Hides the base and zeroes movement, so nothing keeps moving after release.
        /// </summary>
        public void JoystickBirak()
        {
            tabanR.gameObject.SetActive(false);
            PlatformInputManager.I.mobilHareket = Vector2.zero;
        }

        private void Update()
        {
            // A missing manager counts as non-mobile mode, so the controls are hidden.
            bool kip = PlatformInputManager.I != null && PlatformInputManager.I.MobilKip;
            if (kip != sonKip) { sonKip = kip; kok.gameObject.SetActive(kip); }
        }

        /// <summary>
        /// Seeds sonKip with the opposite of the current mode so the first Update always applies
        /// SetActive. Otherwise, with the default false and a non-mobile start, kok would stay
        /// visible.
        /// </summary>
        private void Start() { sonKip = PlatformInputManager.I == null || !PlatformInputManager.I.MobilKip; Update(); }
    }

    public class JoystickAlani : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
    {
        public MobileControls sahip;
        /// <summary>
        /// Press also runs a drag step, so the knob and movement are set at once; at the press
        /// point the offset is zero.
        /// </summary>
        public void OnPointerDown(PointerEventData e) { sahip.JoystickBas(e, (RectTransform)transform); sahip.JoystickSurukle(e, (RectTransform)transform); }
        public void OnDrag(PointerEventData e) { sahip.JoystickSurukle(e, (RectTransform)transform); }
        public void OnPointerUp(PointerEventData e) { sahip.JoystickBirak(); }
    }

    public class BakisAlani : MonoBehaviour, IDragHandler
    {
        /// <summary>
        /// Accumulates scaled pixel deltas; a drag of (10, 0) adds (1.8, 0) to mobilBakis.
        /// </summary>
        public void OnDrag(PointerEventData e) { if (PlatformInputManager.I) { PlatformInputManager.I.mobilBakis += e.delta * 0.18f; } }
    }

    public class BasiliDugme : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public System.Action bas, birak;
        /// <summary>
        /// Shrinks to 90% while held as visual feedback; null actions are skipped.
        /// </summary>
        public void OnPointerDown(PointerEventData e) { transform.localScale = Vector3.one * 0.9f; bas?.Invoke(); }
        public void OnPointerUp(PointerEventData e) { transform.localScale = Vector3.one; birak?.Invoke(); }
    }
}
