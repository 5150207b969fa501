/*
 * Builds a seven-slice spinning wheel UI entirely in code, then keeps it hidden until it is
 * needed. Cevir shows it, freezes scaled game time and locks input, then spins it with an ease-out
 * curve that plays a tick for each slice width passed. It then shows the landed slice, restores
 * time and input and finally hands the slice index to Uygula to apply its effect for the given
 * viewer. Kur, run from Start, must finish before Cevir, because Cevir uses the kok, teker, grup
 * and text fields that Kur creates.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

namespace ObneRex
{
    /// <summary>
    /// KAOS CARKI - 7 dilimli cark; donerken tik sesi calar, durdugu dilimin etkisini cevirene uygular.
    /// </summary>
    public class Cark : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, so it points at the most recently awakened instance.
        /// </summary>
        public static Cark I;

        /// <summary>
        /// Slice labels. The index order must match RENK and the cases in Uygula, and the array
        /// length sets the slice count.
        /// </summary>
        static readonly string[] DILIM = { "+3 SEVİYE", "-3 SEVİYE", "TERS KONTROL", "MUZ YAĞMURU", "DEV KAFA", "RESET", "KALKAN" };
        /// <summary>
        /// One color per slice, using the same index as DILIM. It needs at least DILIM.Length
        /// entries or RENK[i] throws.
        /// </summary>
        static readonly Color[] RENK =
        {
            new Color(0.20f, 0.85f, 0.40f), new Color(0.95f, 0.25f, 0.30f), new Color(0.60f, 0.35f, 1.00f),
            new Color(1.00f, 0.82f, 0.15f), new Color(1.00f, 0.55f, 0.20f), new Color(0.85f, 0.10f, 0.15f),
            new Color(0.20f, 0.70f, 1.00f)
        };

        RectTransform kok, teker;
        Text baslik, kisiYazi;
        CanvasGroup grup;
        /// <summary>
        /// True from the start of Cevir until just before the effect is applied, so callers can
        /// check it before starting another spin.
        /// </summary>
        public bool Donuyor { get; private set; }

        void Awake()
        {
            I = this;
        }

        void Start()
        {
            Kur();
            // The UI is built once and stays hidden until Cevir activates it.
            kok.gameObject.SetActive(false);
        }

        void Kur()
        {
            // HUD.I must already be set when Start runs, or this line throws.
            var f = HUD.I.Kalin;

            // ---- kok: ekranin tam ortasinda ----
            kok = new GameObject("Cark", typeof(RectTransform)).GetComponent<RectTransform>();
            kok.SetParent(HUD.I.GuvenliAlan, false);
            kok.anchorMin = kok.anchorMax = new Vector2(0.5f, 0.5f);
            kok.sizeDelta = new Vector2(700, 800);
            grup = kok.gameObject.AddComponent<CanvasGroup>();

            // A large translucent black panel covers the screen behind the wheel. It is created
            // first, so it draws beneath the later siblings.
            Resim("Karart", kok, Vector2.zero, new Vector2(4000, 4000), new Color(0f, 0f, 0f, 0.45f));

            // altin cerceve + teker
            Resim("Cerceve", kok, new Vector2(0, -20), new Vector2(640, 640), new Color(1f, 0.85f, 0.2f)).sprite = MobileControls.DaireSprite();

            teker = new GameObject("Teker", typeof(RectTransform)).GetComponent<RectTransform>();
            teker.SetParent(kok, false);
            teker.anchoredPosition = new Vector2(0, -20);
            teker.sizeDelta = new Vector2(600, 600);

            int n = DILIM.Length;
            // With 7 slices, each slice spans about 51.43 degrees.
            float ac = 360f / n;
            for (int i = 0; i < n; i++)
            {
                // dilim: yelpaze formunda, 0. dilim yukari bakacak sekilde (baslari ayni merkezden)
                var im = new GameObject("Dilim" + i, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
                im.rectTransform.SetParent(teker, false);
                im.rectTransform.sizeDelta = new Vector2(600, 600);
                im.sprite = MobileControls.DaireSprite();
                im.type = Image.Type.Filled;
                im.fillMethod = Image.FillMethod.Radial360;
                im.fillOrigin = (int)Image.Origin360.Top;
                im.fillClockwise = true;
                // Each slice is a full circle filled radially to 1/n, starting at the top and
                // running clockwise. The negative z rotation then turns slice i clockwise, so it
                // covers i*ac to (i+1)*ac measured from the top.
                im.fillAmount = 1f / n;
                im.color = RENK[i];
                im.rectTransform.localRotation = Quaternion.Euler(0, 0, -i * ac);
                im.raycastTarget = false;

                // yazi: dilimin ortasina, disariya baksin
                var t = new GameObject("Yazi", typeof(RectTransform), typeof(Text)).GetComponent<Text>();
                t.rectTransform.SetParent(teker, false);
                t.rectTransform.sizeDelta = new Vector2(260, 60);
                // The label sits at the slice's middle angle; for i=0 that is about -25.7 degrees.
                // Rotating (0,175) by it places the text inside the slice, and the extra 90
                // degrees lays the text along the radius.
                float a = -(i + 0.5f) * ac;
                t.rectTransform.localRotation = Quaternion.Euler(0, 0, a + 90f);
                t.rectTransform.anchoredPosition = Quaternion.Euler(0, 0, a) * new Vector2(0f, 175f);
                t.font = f;
                t.fontSize = 36;
                t.alignment = TextAnchor.MiddleCenter;
                t.color = Color.white;
                t.text = DILIM[i];
                t.raycastTarget = false;
                var to = t.gameObject.AddComponent<Outline>();
                to.effectColor = new Color(0, 0, 0, 0.7f);
                to.effectDistance = new Vector2(2, -2);
            }

            // gobek + ok (sabit)
            Resim("Gobek", kok, new Vector2(0, -20), new Vector2(110, 110), new Color(0.1f, 0.1f, 0.12f)).sprite = MobileControls.DaireSprite();
            // The pointer is parented to kok, not teker, so it stays fixed at the top while the
            // wheel turns beneath it.
            var ok = new GameObject("Ok", typeof(RectTransform), typeof(Text)).GetComponent<Text>();
            ok.rectTransform.SetParent(kok, false);
            ok.rectTransform.anchoredPosition = new Vector2(0, 300);
            ok.rectTransform.sizeDelta = new Vector2(120, 120);
            ok.font = f;
            ok.fontSize = 110; ok.text = "▼"; ok.alignment = TextAnchor.MiddleCenter; ok.color = Color.white;
            var ol = ok.gameObject.AddComponent<Outline>(); ol.effectColor = Color.black; ol.effectDistance = new Vector2(4, -4);

            baslik = Yazi("Baslik", kok, new Vector2(0, 380), 72, f);
            baslik.text = "KAOS ÇARKI";
            baslik.color = new Color(1f, 0.85f, 0.2f);

            kisiYazi = Yazi("Kisi", kok, new Vector2(0, -360), 44, f);
        }

        static Image Resim(string ad, RectTransform ust, Vector2 p, Vector2 b, Color c)
        {
            var im = new GameObject(ad, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            im.rectTransform.SetParent(ust, false);
            im.rectTransform.anchoredPosition = p;
            im.rectTransform.sizeDelta = b;
            im.color = c;
            im.raycastTarget = false;
            return im;
        }

        /// <summary>
        /// Overflow lets text wider than the 900-unit box run past its edges instead of wrapping.
        /// </summary>
        static Text Yazi(string ad, RectTransform ust, Vector2 p, int boy, Font f)
        {
            var t = new GameObject(ad, typeof(RectTransform), typeof(Text)).GetComponent<Text>();
            t.rectTransform.SetParent(ust, false);
            t.rectTransform.anchoredPosition = p;
            t.rectTransform.sizeDelta = new Vector2(900, 100);
            t.font = f; t.fontSize = boy; t.alignment = TextAnchor.MiddleCenter; t.color = Color.white;
            t.horizontalOverflow = HorizontalWrapMode.Overflow; t.raycastTarget = false;
            var o = t.gameObject.AddComponent<Outline>(); o.effectColor = new Color(0, 0, 0, 0.85f); o.effectDistance = new Vector2(3, -3);
            return t;
        }

        /// <summary>
        /// This is a coroutine, so it must be started with StartCoroutine. It returns only after
        /// the effect has been applied.
        /// </summary>
        public IEnumerator Cevir(Izleyici kisi)
        {
            Donuyor = true;
            kok.gameObject.SetActive(true);
            // Shows the viewer's short name only when ad is non-empty; a null kisi throws here.
            kisiYazi.text = kisi.ad.Length > 0 ? "@" + kisi.Kisa + " çevirdi" : "";
            float onceki = Time.timeScale;
            // Scaled time is stopped, so every animation below uses unscaledDeltaTime and
            // WaitForSecondsRealtime to keep the wheel moving.
            Time.timeScale = 0f;
            if (PlatformInputManager.I) PlatformInputManager.I.GirdiKilitli = true;

            // The integer overload's upper bound is exclusive, so the result is 0 to 6.
            int sonuc = Random.Range(0, DILIM.Length);
            float ac = 360f / DILIM.Length;
            float bas = teker.localEulerAngles.z % 360f;
            // Five full turns plus the centre of the chosen slice, with jitter under 35% of a
            // slice width so the wheel stays inside that slice. For sonuc=2 this gives
            // 1800+2.5*51.43 = about 1928.6, plus or minus 18. Because d ends exactly at hedef,
            // the slice under the top pointer is sonuc whatever bas was.
            float hedef = 1800f + (sonuc + 0.5f) * ac + Random.Range(-ac * 0.35f, ac * 0.35f);
            float sure = 3.6f;

            // buyume
            float t = 0;
            // sonTik holds the angle at which the last tick was counted.
            float sonTik = bas;
            while (t < 0.2f)
            {
                // Fades in and scales from 0.6 to 1 over 0.2 seconds of real time.
                grup.alpha = t / 0.2f;
                kok.localScale = Vector3.one * Mathf.Lerp(0.6f, 1f, t / 0.2f);
                yield return null;
                t += Time.unscaledDeltaTime;
            }
            // Snaps to the final values, because the loop can exit before t reaches exactly 0.2.
            grup.alpha = 1f; kok.localScale = Vector3.one;

            t = 0;
            while (t < sure)
            {
                t += Time.unscaledDeltaTime;
                float u = Mathf.Clamp01(t / sure);
                // Ease-out curve that starts fast and slows to a stop; at u=0.5, e is about 0.89.
                float e = 1f - Mathf.Pow(1f - u, 3.2f);
                float d = bas + (hedef - bas) * e;
                teker.localEulerAngles = new Vector3(0, 0, d);
                // At most one tick plays per frame, but sonTik advances by whole slice widths. For
                // example, with sonTik=0 and d=120, it moves to 102.86 and the remainder carries
                // over.
                if (d - sonTik >= ac)
                {
                    sonTik += ac * Mathf.Floor((d - sonTik) / ac);
                    Ses.Cal("tik", Vector3.zero, 0.5f, 1f);
                }
                yield return null;
            }

            // sonuc
            Ses.Cal("seviye", Vector3.zero, 0.9f, 1f);
            // The result stays on screen in the slice's color for 1.1 seconds of real time.
            baslik.text = DILIM[sonuc];
            baslik.color = RENK[sonuc];
            yield return new WaitForSecondsRealtime(1.1f);

            t = 0;
            while (t < 0.2f) { grup.alpha = 1f - t / 0.2f; yield return null; t += Time.unscaledDeltaTime; }
            kok.gameObject.SetActive(false);
            baslik.text = "KAOS ÇARKI";
            baslik.color = new Color(1f, 0.85f, 0.2f);
            // If time was already stopped before the spin, it resumes at 1 rather than staying
            // frozen.
            Time.timeScale = onceki <= 0 ? 1f : onceki;
            if (PlatformInputManager.I) PlatformInputManager.I.GirdiKilitli = false;
            Donuyor = false;

            // The effect runs only after the panel is hidden, input is unlocked and Donuyor is
            // cleared.
            Uygula(sonuc, kisi);
        }

        // 0:+3  1:-3  2:ters  3:muz  4:dev kafa  5:RESET  6:kalkan
        void Uygula(int s, Izleyici kisi)
        {
            // Eylemler.I must be set, or any case below throws.
            var e = Eylemler.I;
            // Values outside 0 to 6 do nothing, but the range in Cevir never produces them.
            switch (s)
            {
                case 0: e.SeviyeAtla(3, kisi); break;
                case 1: e.SeviyeAtla(-3, kisi); break;
                case 2: e.Ters(10); break;
                // The rain coroutine is started on Eylemler, so it runs on that object rather than
                // on the wheel.
                case 3: e.StartCoroutine(e.MuzYagmuru(kisi, 6)); break;
                case 4: e.DevKafa(15); break;
                case 5: ResetKiyameti.I.Reset(kisi); break;
                case 6: ResetKiyameti.I.Kalkan(kisi); break;
            }
        }
    }
}
