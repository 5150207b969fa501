/*
 * Builds a world-space canvas tag showing a viewer's @name and round avatar above a target
 * transform. Ekle creates the canvas, builds the visuals through Olustur and calls LateUpdate once
 * so the tag is placed before its first rendered frame. After that LateUpdate follows the target,
 * turns toward the main camera, scales with distance and sets alpha. Sondur fades the tag through
 * sonAlfa and then destroys it; losing the target destroys it too.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace ObneRex
{
    // İzleyicinin adı+avatarı hedefin üzerinde, kameraya dönük world-space etiket.
    public class ViewerTagBillboard : MonoBehaviour
    {
        RawImage resim;
        Text ad;
        Transform hedef;
        Vector3 ofset;
        CanvasGroup grup;
        float olcek;

        public static ViewerTagBillboard Ekle(Transform hedef, Izleyici kisi, Vector3 ofset, float olcek = 1f)
        {
            // Returns null and creates nothing when there is no viewer, no name, or name tags are
            // off in settings, so callers must handle null.
            if (kisi == null || string.IsNullOrEmpty(kisi.ad) || !GameSettings.Aktif.isimEtiketi) return null;
            var g = new GameObject("IzleyiciEtiketi", typeof(RectTransform));
            var c = g.AddComponent<Canvas>();
            c.renderMode = RenderMode.WorldSpace;
            c.sortingOrder = 5;
            g.GetComponent<RectTransform>().sizeDelta = new Vector2(520, 170);
            var b = g.AddComponent<ViewerTagBillboard>();
            // Base world scale is 0.01 per canvas unit times the caller's factor, so at factor 1
            // the 520-unit canvas is 5.2 units wide before distance scaling.
            b.hedef = hedef; b.ofset = ofset; b.olcek = 0.01f * olcek;
            g.transform.localScale = Vector3.one * b.olcek;
            b.grup = g.AddComponent<CanvasGroup>();
            b.Olustur(kisi);
            b.LateUpdate();
            return b;
        }

        void Olustur(Izleyici kisi)
        {
            // HUD yoksa Resources/Fonts/Oswald.
            var f = HUD.I ? HUD.I.Kalin : Resources.Load<Font>("Fonts/Oswald");
            Img("Arka", transform, new Vector2(0, 0), new Vector2(520, 150), new Color(0, 0, 0, 0.55f));
            // Mask and frame share the centre at x -180; the frame is 14 units larger and moved to
            // sibling index 1, right after Arka, so it draws behind the mask and shows as a ring.
            var maske = Img("Maske", transform, new Vector2(-180, 0), new Vector2(140, 140), Color.white);
            maske.sprite = MobileControls.DaireSprite();
            maske.gameObject.AddComponent<Mask>().showMaskGraphic = true;
            var cerceve = Img("Cerceve", transform, new Vector2(-180, 0), new Vector2(154, 154), new Color(1f, 0.85f, 0.2f));
            cerceve.sprite = MobileControls.DaireSprite();
            cerceve.transform.SetSiblingIndex(1);
            resim = new GameObject("Resim", typeof(RectTransform), typeof(RawImage)).GetComponent<RawImage>();
            resim.rectTransform.SetParent(maske.transform, false);
            resim.rectTransform.sizeDelta = new Vector2(140, 140);
            // Grey placeholder until the avatar loads; the callback checks resim because the tag
            // may be destroyed first.
            resim.color = new Color(0.35f, 0.35f, 0.4f);
            ad = new GameObject("Ad", typeof(RectTransform), typeof(Text)).GetComponent<Text>();
            ad.rectTransform.SetParent(transform, false);
            ad.rectTransform.anchoredPosition = new Vector2(70, 0);
            ad.rectTransform.sizeDelta = new Vector2(340, 140);
            ad.font = f; ad.fontSize = 58; ad.alignment = TextAnchor.MiddleLeft; ad.color = Color.white;
            ad.text = "@" + kisi.Kisa;
            ad.horizontalOverflow = HorizontalWrapMode.Overflow;
            ad.resizeTextForBestFit = true; ad.resizeTextMaxSize = 58; ad.resizeTextMinSize = 24;
            // The later assignment wins, so the name wraps while best fit shrinks it between 58
            // and 24.
            ad.horizontalOverflow = HorizontalWrapMode.Wrap;
            var ol = ad.gameObject.AddComponent<Outline>();
            ol.effectColor = new Color(0, 0, 0, 0.8f); ol.effectDistance = new Vector2(3f, -3f);
            if (!string.IsNullOrEmpty(kisi.resim))
                AvatarLoader.Al(kisi.resim, t => { if (resim) { resim.texture = t; resim.color = Color.white; } });
        }

        static Image Img(string ad, Transform ust, Vector2 p, Vector2 boy, Color c)
        {
            var i = new GameObject(ad, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            i.rectTransform.SetParent(ust, false);
            i.rectTransform.anchoredPosition = p; i.rectTransform.sizeDelta = boy;
            i.color = c; i.raycastTarget = false;
            return i;
        }

        public void Sondur(float sure) { StartCoroutine(Son(sure)); }

        IEnumerator Son(float sure)
        {
            var t = 0f;
            // With sure at zero or below the loop never runs and the tag is destroyed on the first
            // step.
            while (t < sure)
            {
                t += Time.unscaledDeltaTime;        // timeScale'den bağımsız
                // Linear fade: at t = 1 of a 2-second fade, sonAlfa is 0.5.
                sonAlfa = 1f - t / sure;             // alfayı LateUpdate yazar
                yield return null;
            }
            Object.Destroy(gameObject);
        }

        float sonAlfa = 1f;
        void LateUpdate()
        {
            // A destroyed target takes the tag with it.
            if (!hedef) { Destroy(gameObject); return; }
            transform.position = hedef.position + ofset;
            var cam = Camera.main;
            if (!cam) return;
            // Points the tag's forward axis along the camera-to-tag direction, using the camera's
            // up, so it stays aligned to the view.
            transform.rotation = Quaternion.LookRotation(transform.position - cam.transform.position, cam.transform.up);
            var m = Vector3.Distance(transform.position, cam.transform.position);
            // Factor is distance over 8, clamped: at 8 units it is 1, at 4 it holds at 0.7
            // (reached at 5.6), at 20 it holds at 2.2 (reached at 17.6).
            transform.localScale = Vector3.one * olcek * Mathf.Clamp(m / 8f, 0.7f, 2.2f);
            // Fade ile kameraya çok yakınken gizleme aynı yerde birleşir.
            grup.alpha = sonAlfa * Mathf.Clamp01((m - 3f) / 3f);
        }
    }
}
