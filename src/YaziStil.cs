using System;
using UnityEngine;
using UnityEngine.UI;

namespace ObneRex
{
    /// <summary>Tum yazilara tutarli bir stil verir: kenarlik + golge + dikey
    /// gradyan dolgu.</summary>
    public static class YaziStil
    {
        /// <summary>Yuvarlak kose sprite'i (Image.type=Sliced). 64x64 dokuda
        /// koselere 24px'lik yuvarlak kesim; kenarlar duz — istenen boylara
        /// gore olceklenince koseler bozulmaz.</summary>
        private static Sprite yuvarlak;
        public static Sprite Yuvarlak()
        {
            // Unity's bool check treats a destroyed sprite as missing, so it is rebuilt then;
            // otherwise one sprite is shared by every caller.
            if (yuvarlak) return yuvarlak;
            var tex = new Texture2D(64, 64, TextureFormat.RGBA32, false);
            var pik = new Color32[64 * 64];
            for (var y = 0; y < 64; y++)
                for (var x = 0; x < 64; x++)
                {
                    // koselere en yakin nokta (24,24) olan 24px yariçapli daire
                    var dx = Mathf.Max(0f, Mathf.Max(24 - x - 0.5f, (x + 0.5f) - 40f));
                    // dx and dy are zero inside the 24..40 band, so the middle 16px stays fully
                    // opaque; pixel (0,0) gets d≈33.2 and alpha 0.
                    var dy = Mathf.Max(0f, Mathf.Max(24 - y - 0.5f, (y + 0.5f) - 40f));
                    var d = Mathf.Sqrt(dx * dx + dy * dy);
                    // Fully opaque up to d=23, then a one-pixel fade to zero at d=24 that smooths
                    // the curve.
                    var a = (byte)(Mathf.Clamp01(24f - d) * 255f);
                    pik[y * 64 + x] = new Color32(255, 255, 255, a);
                }
            tex.SetPixels32(pik);
            tex.Apply();
            tex.wrapMode = TextureWrapMode.Clamp;
            // The 24px slice border equals the corner radius, so sliced stretching only scales the
            // flat 16px middle.
            yuvarlak = Sprite.Create(tex, new Rect(0, 0, 64, 64),
                new Vector2(0.5f, 0.5f), 100f, 0u, SpriteMeshType.FullRect,
                new Vector4(24, 24, 24, 24));
            return yuvarlak;
        }

        /// <summary>Ekran kenarlarindan merkeze gecen yumusak kararma dokusu.</summary>
        private static Sprite kenarKarartma;
        public static Sprite KenarKarartma()
        {
            if (kenarKarartma) return kenarKarartma;
            var S = 256;
            var tex = new Texture2D(S, S, TextureFormat.RGBA32, false);
            var pik = new Color32[S * S];
            for (var y = 0; y < S; y++)
                for (var x = 0; x < S; x++)
                {
                    // [-1..1] koordinat; x agirligi 0.8, y agirligi 1.1
                    var nx = ((x + 0.5f) / S) * 2f - 1f;
                    var ny = ((y + 0.5f) / S) * 2f - 1f;
                    // dis elips olcusu: koselerde 1'i asiyor, ortada 0'a yakin
                    var q = Mathf.Sqrt(nx * nx * 0.8f + ny * ny * 1.1f);
                    // q=0.9'a kadar tamamen seffaf, q=1.45'te tam kararmis
                    var a = Mathf.SmoothStep(0f, 1f,
                        Mathf.InverseLerp(0.9f, 1.45f, q));
                    // RGB stays white, so the Image colour that draws it sets the shade.
                    pik[y * S + x] = new Color32(255, 255, 255,
                        (byte)(a * 255f));
                }
            tex.SetPixels32(pik);
            tex.Apply();
            tex.wrapMode = TextureWrapMode.Clamp;
            kenarKarartma = Sprite.Create(tex, new Rect(0, 0, S, S),
                new Vector2(0.5f, 0.5f));
            return kenarKarartma;
        }

        /// <summary>Koyu/acik standart tonlari.</summary>
        public static Color Koyu(Color c, float k = 0.45f)
        {
            // Alpha is forced to 1 and c.a is dropped; k=0.45 turns (1, 0.5, 0) into (0.45, 0.225,
            // 0).
            return new Color(c.r * k, c.g * k, c.b * k, 1f);
        }

        public static Color Acik(Color c, float k = 0.55f)
        {
            // k=0 returns c, k=1 pure white; alpha also moves toward 1.
            return Color.Lerp(c, Color.white, k);
        }

        /// <summary>Kenarlikli, golgeli, dikey gradyanli yazi uygular.</summary>
        public static Gradyan Uygula(Text t, Color ust, Color alt, Color kenar,
            float kalinlik = 1f)
        {
            // varsa eski golgeleri temizle (ard arda cagrilar icin)
            foreach (var s in t.GetComponents<Shadow>())
                UnityEngine.Object.DestroyImmediate(s);

            // Reused, not added again, so repeated calls keep one gradient; Outline derives from
            // Shadow, so the loop above also removed old outlines, and DestroyImmediate stops them
            // lingering until frame end beside the new ones.
            var g = t.GetComponent<Gradyan>();
            if (!g) g = t.gameObject.AddComponent<Gradyan>();
            g.ust = ust;
            g.alt = alt;

            var boy = t.fontSize;
            // renkli ana kenarlik, ardindan daha genis koyu bir ikinci kenarlik
            var ana = t.gameObject.AddComponent<Outline>();
            ana.effectColor = kenar;
            // At fontSize 36 and kalinlik 1: main outline ≈1.38px, dark outline 2px, shadow 4px
            // straight down.
            ana.effectDistance = new Vector2(boy / 26f, -boy / 26f) * kalinlik;
            ana.useGraphicAlpha = true;

            var koyuKenar = t.gameObject.AddComponent<Outline>();
            koyuKenar.effectColor = new Color(0.02f, 0.02f, 0.05f, 0.95f);
            // Wider than the main outline, so a dark rim shows around the coloured one.
            koyuKenar.effectDistance = new Vector2(boy / 18f, -boy / 18f) * kalinlik;

            var gol = t.gameObject.AddComponent<Shadow>();
            gol.effectColor = new Color(0f, 0f, 0f, 0.6f);
            gol.effectDistance = new Vector2(0f, -(boy / 9f));

            // renkleri Gradyan veriyor; Text'in kendi rengi beyaz kaliyor
            t.color = Color.white;
            return g;
        }

        /// <summary>Kucuk yuvarlak rozet yazisi olusturur (SEVIYE/HIZ/SERI
        /// gibi). Dis cerceve rozet renginde, ic dolgu neredeyse siyah,
        /// alt kenarda rozet renginde bir aksent seridi.</summary>
        public static Text Rozet(HUD h, string ad, RectTransform ust,
            Vector2 capa, Vector2 konum, Vector2 boy, int punto, Color renk,
            out Image arka)
        {
            var kokGo = new GameObject(ad, typeof(RectTransform), typeof(Image));
            var kok = kokGo.GetComponent<RectTransform>();
            kok.SetParent(ust, false);
            kok.anchorMin = kok.anchorMax = capa;
            // Top-centre pivot, so konum places the badge's top edge.
            kok.pivot = new Vector2(0.5f, 1f);
            kok.anchoredPosition = konum;
            kok.sizeDelta = boy;
            arka = kokGo.GetComponent<Image>();
            arka.sprite = Yuvarlak();
            arka.type = Image.Type.Sliced;
            arka.color = new Color(renk.r, renk.g, renk.b, 0.95f);
            // None of the badge images catch pointer events.
            arka.raycastTarget = false;

            // ic dolgu: cerceveden 3px iceride, neredeyse siyah
            var icGo = new GameObject("Ic", typeof(RectTransform), typeof(Image));
            var ic = icGo.GetComponent<Image>();
            ic.rectTransform.SetParent(kok, false);
            ic.rectTransform.anchorMin = Vector2.zero;
            ic.rectTransform.anchorMax = Vector2.one;
            ic.rectTransform.offsetMin = new Vector2(3, 3);
            // The 3px inset leaves a 3px frame in the badge colour around the dark fill.
            ic.rectTransform.offsetMax = new Vector2(-3, -3);
            ic.sprite = Yuvarlak();
            ic.type = Image.Type.Sliced;
            ic.color = new Color(0.008f, 0.010f, 0.025f, 0.96f);
            ic.raycastTarget = false;

            // alt kenar aksent seridi: rozetin rengi, yuvarlak dolgunun icinde
            var seritGo = new GameObject("Serit", typeof(RectTransform), typeof(Image));
            var serit = seritGo.GetComponent<Image>();
            serit.rectTransform.SetParent(kok, false);
            serit.rectTransform.anchorMin = new Vector2(0f, 0f);
            serit.rectTransform.anchorMax = new Vector2(1f, 0f);
            serit.rectTransform.pivot = new Vector2(0.5f, 0f);
            serit.rectTransform.offsetMin = new Vector2(14, 5);
            // A 6px-tall strip from 5 to 11px above the bottom, 14px in from each side; made after
            // Ic, so it draws over the fill.
            serit.rectTransform.offsetMax = new Vector2(-14, 11);
            serit.sprite = Yuvarlak();
            serit.type = Image.Type.Sliced;
            serit.color = new Color(renk.r, renk.g, renk.b, 0.85f);
            serit.raycastTarget = false;

            // Centred, raised 3px, with the badge's own size.
            var yazi = h.Yazi(ad + "Yazi", kok,
                new Vector2(0.5f, 0.5f), new Vector2(0f, 3f),
                boy, punto, TextAnchor.MiddleCenter);
            Uygula(yazi, Acik(renk, 0.7f), renk, Koyu(renk, 0.3f), 0.8f);
            return yazi;
        }
    }
}
