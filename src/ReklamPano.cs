/*
 * Builds small animated billboard scenes out of Unity primitives, plus a two-piece polygon logo
 * mesh. Cizim picks a scene by its key string and parents shadowless, faded primitives under the
 * given transform through the helpers P, K, S and C. Moving parts hang on empty pivots made by G,
 * and H or Sek attach a PanoHareket whose phase also depends on the static fz, so Cizim stores fz
 * before any of them runs. Logo builds the ear-clipped left mesh and its mirror on first use and
 * shares both with every later logo.
 */
using UnityEngine;

namespace ObneRex
{
    public static class ReklamPano
    {
        /// <summary>
        /// Each entry holds two upper-case words followed by a lower-case key. Each of the 23 keys
        /// matches a case in Cizim's switch. A key with no matching case would fall through to the
        /// default yellow sphere.
        /// </summary>
        public static readonly string[][] OYUNLAR = {
            new[]{"AT","YARIŞI","at"}, new[]{"TOPAÇ","FIRTINASI","topac"}, new[]{"LUNAPARK","KIYAMETİ","dolap"},
            new[]{"OTO","YIKAMA","araba"}, new[]{"ÇİM","BİÇME","cim"}, new[]{"KAR","KÜREME","kar"},
            new[]{"İNŞAAT","USTASI","vinc"}, new[]{"DENİZİ","KURUT","dalga"}, new[]{"MADEN","KUYUSU","matkap"},
            new[]{"KARGO","KASASI","koli"}, new[]{"ZİRVE","PARKURU","zipla"}, new[]{"CEPHE","HATTI","bayrak"},
            new[]{"GÖKDELEN","TEMİZLİĞİ","bina"}, new[]{"FASIL","GECESİ","fasil"}, new[]{"SAÇ","KESME","berber"},
            new[]{"DÖVME","SİLİCİ","lazer"}, new[]{"YÜZ","SPASI","lotus"}, new[]{"POLİS","ÇEVİRMESİ","polis"},
            new[]{"OX","MEYDANI","ox"}, new[]{"HALI","YIKAMA","hali"}, new[]{"DÜĞÜN","KONVOYU","gelin"},
            new[]{"MEMLEKET","DÜĞÜNÜ","davul"}, new[]{"YAYIN","HASILATI","kasa"}
        };

        /// <summary>
        /// Target colour for Soluk. Every primitive colour below is blended toward this grey before
        /// it becomes a material.
        /// </summary>
        static readonly Color GRI = new Color(0.82f, 0.84f, 0.9f);
        static readonly Color KIRMIZI = new Color(0.95f, 0.2f, 0.2f), SARI = new Color(1f, 0.8f, 0.1f);
        static readonly Color MAVI = new Color(0.15f, 0.45f, 1f), YESIL = new Color(0.2f, 0.75f, 0.3f);
        static readonly Color BEYAZ = new Color(0.97f, 0.97f, 0.97f), SIYAH = new Color(0.12f, 0.12f, 0.15f);
        static readonly Color TURUNCU = new Color(1f, 0.5f, 0.1f), MOR = new Color(0.6f, 0.3f, 0.95f);
        static readonly Color PEMBE = new Color(1f, 0.45f, 0.7f), KAHVE = new Color(0.55f, 0.32f, 0.15f);
        static readonly Color GUMUS = new Color(0.75f, 0.77f, 0.8f), TEN = new Color(0.95f, 0.75f, 0.6f);
        static readonly Color KARTON = new Color(0.8f, 0.6f, 0.35f), ALTIN = new Color(1f, 0.78f, 0.2f);
        static readonly Color CAM = new Color(0.55f, 0.8f, 1f);

        /// <summary>
        /// Color.Lerp clamps m to 0..1, so m is the fraction moved toward GRI. Example with the
        /// default 0.3 on KIRMIZI (0.95, 0.2, 0.2): red becomes 0.95*0.7 + 0.82*0.3 ≈ 0.911, green
        /// 0.2*0.7 + 0.84*0.3 = 0.392, blue 0.2*0.7 + 0.9*0.3 = 0.41.
        /// </summary>
        public static Color Soluk(Color c, float m = 0.3f) { return Color.Lerp(c, GRI, m); }

        /// <summary>
        /// Shared builder behind K, S and C. p and o are the local position and scale under ust.
        /// The rotation is given as separate x, y and z angles in degrees.
        /// </summary>
        static GameObject P(PrimitiveType t, Transform ust, Vector3 p, Vector3 o, Color c, float rz = 0, float rx = 0, float ry = 0)
        {
            // The material name is built from the hex of the unfaded colour c, while the material
            // itself gets the faded colour. Two different inputs therefore never share a name,
            // even if they fade to similar shades.
            var g = Malzeme.Sekil(t, "Cizim", ust, p, o, Malzeme.Al("Pano" + ColorUtility.ToHtmlStringRGB(c), Soluk(c), 0.35f), false);
            // Quaternion.Euler applies z, then x, then y. So a cylinder passed rx = 90 turns its
            // length axis from y onto z and shows its round face along z.
            g.transform.localRotation = Quaternion.Euler(rx, ry, rz);
            var r = g.GetComponent<MeshRenderer>();
            // Guarded because the result of Malzeme.Sekil is not checked for a MeshRenderer here.
            // When one exists, it neither casts nor receives shadows.
            if (r) { r.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off; r.receiveShadows = false; }
            return g;
        }
        /// <summary>
        /// K, S and C differ only in primitive type and in which angles they pass on. S never
        /// rotates, and C cannot set a y angle.
        /// </summary>
        static GameObject K(Transform u, Vector3 p, Vector3 o, Color c, float rz = 0, float rx = 0, float ry = 0) { return P(PrimitiveType.Cube, u, p, o, c, rz, rx, ry); }
        static GameObject S(Transform u, Vector3 p, Vector3 o, Color c) { return P(PrimitiveType.Sphere, u, p, o, c); }
        static GameObject C(Transform u, Vector3 p, Vector3 o, Color c, float rz = 0, float rx = 0) { return P(PrimitiveType.Cylinder, u, p, o, c, rz, rx); }
        /// <summary>
        /// SetParent with false keeps the new transform's local values, so localPosition p is
        /// measured in the parent's space. The default name "Eksen" is used for every pivot except
        /// the logo root.
        /// </summary>
        static Transform G(Transform u, Vector3 p = default, string ad = "Eksen") { var t = new GameObject(ad).transform; t.SetParent(u, false); t.localPosition = p; return t; }
        /// <summary>
        /// The final phase is faz + fz*0.9. Example: a leg phase of 3.1 with fz = 2 gives 3.1 + 1.8
        /// = 4.9, so boards drawn with different faz values move out of step. fz is whatever Cizim
        /// stored last.
        /// </summary>
        static PanoHareket H(Transform t, float faz = 0f) { var h = t.gameObject.AddComponent<PanoHareket>(); h.faz = faz + fz * 0.9f; return h; }
        /// <summary>
        /// Only the y component of kay is set, so Sek produces purely vertical offsets with speed
        /// hiz. zip is passed straight into the component's zipla flag.
        /// </summary>
        static PanoHareket Sek(Transform t, float yuk, float hiz, float faz = 0f, bool zip = false) { var h = H(t, faz); h.kay = new Vector3(0f, yuk, 0f); h.kayHiz = hiz; h.zipla = zip; return h; }
        /// <summary>
        /// Draws a wheel as a black tyre disc with a smaller silver hub. The hub sits slightly
        /// further along -z, so it lies over the tyre face. The tyre's diameter is 2r.
        /// </summary>
        static void Teker(Transform u, float x, float y, float r = 0.22f)
        {
            // The Unity cylinder primitive is 2 units tall at scale 1, so a y scale of 0.05 makes
            // a disc 0.1 thick. rx = 90 turns that disc to face along z.
            C(u, new Vector3(x, y, -0.42f), new Vector3(r * 2f, 0.05f, r * 2f), SIYAH, 0f, 90f);
            C(u, new Vector3(x, y, -0.46f), new Vector3(r, 0.02f, r), GUMUS, 0f, 90f);
        }
        /// <summary>
        /// Car silhouette centred on u: a lower body, a cabin, a glass strip on the cabin's -z
        /// face, a yellow headlight at the +x end, and two wheels at x = ±0.6.
        /// </summary>
        static void Araba(Transform u, Color c)
        {
            K(u, new Vector3(0f, -0.25f, 0f), new Vector3(1.9f, 0.45f, 0.8f), c);
            K(u, new Vector3(-0.1f, 0.15f, 0f), new Vector3(1f, 0.4f, 0.75f), c);
            K(u, new Vector3(-0.1f, 0.17f, -0.38f), new Vector3(0.85f, 0.28f, 0.02f), CAM);
            K(u, new Vector3(0.96f, -0.22f, -0.2f), new Vector3(0.02f, 0.12f, 0.18f), SARI);
            Teker(u, -0.6f, -0.5f); Teker(u, 0.6f, -0.5f);
        }

        /// <summary>
        /// Places adet bubble pivots directly under u and gives each its own vertical bob, so they
        /// move independently of any sibling group.
        /// </summary>
        static void Baloncuk(Transform u, int adet, float x0, float x1, float y0, float y1)
        {
            for (int i = 0; i < adet; i++)
            {
                // x is spread evenly from x0 to x1. Mathf.Max(1f, …) keeps the divisor at least 1,
                // which avoids division by zero when adet is 1 and makes the division float. y is
                // scattered by (i*37)%10; for adet = 5 the y fractions come out 0, 0.7, 0.4, 0.1,
                // 0.8.
                var b = G(u, new Vector3(Mathf.Lerp(x0, x1, i / Mathf.Max(1f, adet - 1)), Mathf.Lerp(y0, y1, ((i * 37) % 10) / 10f), -0.5f));
                // Sizes cycle through 0.18, 0.26, 0.34 every three bubbles.
                float s = 0.18f + (i % 3) * 0.08f;
                S(b, Vector3.zero, new Vector3(s, s, s), new Color(0.75f, 0.9f, 1f));
                // Each bubble gets a distinct speed (1.3 + 0.2 per index) and phase (1.7 per
                // index) so no two rise together.
                Sek(b, 0.25f, 1.3f + i * 0.2f, i * 1.7f);
            }
        }

        // ---------------- tek düzlem sahneler ----------------
        static Transform kokP;
        /// <summary>
        /// Phase seed read by H. Cizim writes it on each call, so it stays at the last board's
        /// value until the next call.
        /// </summary>
        static int fz;

        /// <summary>
        /// k is the parent every piece is built under. tur selects the scene and faz seeds the
        /// shared phase. Each case adds new children only and never clears k, so calling it twice
        /// on the same parent stacks two scenes.
        /// </summary>
        public static void Cizim(Transform k, string tur, int faz)
        {
            // Must come first: every H and Sek call in the cases below reads fz.
            fz = faz;
            switch (tur)
            {
                case "at":
                { // koşan at silueti, bacaklar kalkarak
                    var g = G(k);
                    var gs = Sek(g, 0.12f, 7f); gs.sal = new Vector3(0, 0, 4); gs.salHiz = 7f;
                    K(g, new Vector3(0, 0, 0), new Vector3(1.4f, 0.55f, 0.45f), KAHVE);
                    K(g, new Vector3(0.72f, 0.42f, 0), new Vector3(0.32f, 0.75f, 0.3f), KAHVE, -30);
                    K(g, new Vector3(0.98f, 0.72f, 0), new Vector3(0.52f, 0.26f, 0.26f), KAHVE, -10);
                    K(g, new Vector3(0.62f, 0.55f, 0), new Vector3(0.12f, 0.6f, 0.34f), SIYAH, -30);
                    K(g, new Vector3(-0.82f, 0.05f, 0), new Vector3(0.12f, 0.5f, 0.12f), SIYAH, 35);
                    K(g, new Vector3(0.05f, 0.45f, 0), new Vector3(0.32f, 0.42f, 0.3f), KIRMIZI);
                    S(g, new Vector3(0.08f, 0.78f, 0), new Vector3(0.26f, 0.26f, 0.26f), KIRMIZI);
                    for (int i = 0; i < 4; i++)
                    {
                        // One hip pivot per leg. i < 2 places it at the front (x = 0.55); even and
                        // odd i alternate between z = -0.15 and 0.15. The leg cube hangs 0.35
                        // below its pivot, so turning the pivot swings the leg from its top end.
                        var bac = G(g, new Vector3(i < 2 ? 0.55f : -0.55f, -0.22f, i % 2 == 0 ? -0.15f : 0.15f));
                        K(bac, new Vector3(0, -0.35f, 0), new Vector3(0.13f, 0.7f, 0.13f), KAHVE);
                        // Phases 0 and 3.1 (about π) are set on alternate legs, so paired legs use
                        // opposite phases.
                        var h = H(bac, i % 2 == 0 ? 0f : 3.1f); h.sal = new Vector3(0, 0, 28); h.salHiz = 7f;
                    }
                    break;
                }
                case "topac":
                { // dönen devasa topaç
                    var g = G(k, new Vector3(0f, 0f, -0.3f));
                    // The whole top, including the flat disc and bars, is parented to g, so
                    // everything set on g applies to the top as a single piece.
                    var h = H(g); h.don = new Vector3(0, 540, 0);
                    h.sal = new Vector3(8, 0, 5); h.salHiz = 3f;
                    C(g, new Vector3(0, 0.15f, 0), new Vector3(1.5f, 0.12f, 1.5f), KIRMIZI, 0f, 0f);
                    // Each bar crosses the centre. Four bars at 45° steps therefore show eight
                    // evenly spaced arms.
                    for (int i = 0; i < 4; i++)
                        K(g, new Vector3(0, 0.17f, 0f), new Vector3(1.7f, 0.1f, 0.22f), GUMUS, 0f, 0f, i * 45f);
                    C(g, new Vector3(0, 0.3f, 0), new Vector3(0.95f, 0.08f, 0.95f), SARI, 0f, 0f);
                    S(g, new Vector3(0, 0.42f, 0), new Vector3(0.5f, 0.3f, 0.5f), MAVI);
                    C(g, new Vector3(0, -0.12f, 0), new Vector3(0.6f, 0.18f, 0.6f), GUMUS, 0f, 0f);
                    C(g, new Vector3(0, -0.42f, 0), new Vector3(0.16f, 0.15f, 0.16f), GUMUS, 0f, 0f);
                    break;
                }
                case "dolap":
                { // ferris tekerleği + gondol
                    // Two legs leaning ±16° toward each other form the A-frame under the wheel
                    // hub.
                    K(k, new Vector3(-0.42f, -0.45f, 0), new Vector3(0.1f, 1.7f, 0.1f), MOR, 16);
                    K(k, new Vector3(0.42f, -0.45f, 0), new Vector3(0.1f, 1.7f, 0.1f), MOR, -16);
                    var cark = G(k, new Vector3(0, 0.35f, -0.15f));
                    H(cark).don = new Vector3(0, 0, 35);
                    // Each spoke is 2.2 long and spans the full diameter, so four at 45° give
                    // eight spokes reaching radius 1.1.
                    for (int i = 0; i < 4; i++) K(cark, Vector3.zero, new Vector3(0.06f, 2.2f, 0.06f), GUMUS, i * 45f);
                    for (int i = 0; i < 16; i++)
                    {
                        float a = i * Mathf.PI / 8f;
                        // Segment i sits at angle a on radius 1.1. Rotating it by i*22.5°, the
                        // same angle in degrees, turns its long y axis along the tangent. Sixteen
                        // segments of 0.44 roughly close the circumference 2π·1.1 ≈ 6.9.
                        K(cark, new Vector3(Mathf.Cos(a), Mathf.Sin(a), 0f) * 1.1f, new Vector3(0.1f, 0.44f, 0.08f), PEMBE, i * 22.5f);
                    }
                    // renk has exactly eight entries, one per gondola in the loop below. The
                    // gondolas are children of cark, so they turn with the wheel.
                    var renk = new[] { KIRMIZI, SARI, MAVI, YESIL, TURUNCU, MOR, PEMBE, CAM };
                    for (int i = 0; i < 8; i++)
                    {
                        float a = i * Mathf.PI / 4f;
                        K(cark, new Vector3(Mathf.Cos(a), Mathf.Sin(a), -0.12f) * 1.1f, new Vector3(0.26f, 0.26f, 0.2f), renk[i]);
                    }
                    S(cark, new Vector3(0, 0, -0.1f), new Vector3(0.25f, 0.25f, 0.25f), SARI);
                    break;
                }
                case "araba":
                {
                    var g = G(k, new Vector3(0, -0.3f, 0));
                    Sek(g, 0.04f, 4f);
                    Araba(g, KIRMIZI);
                    // The bubbles are parented to k rather than g, so they do not share the car's
                    // bob.
                    Baloncuk(k, 5, -1.1f, 1.1f, 0.45f, 1.1f);
                    break;
                }
                case "cim":
                { // biçilen çimde traktör geçer
                    K(k, new Vector3(0, -0.95f, -0.1f), new Vector3(2.8f, 0.12f, 0.5f), YESIL);
                    // Nine grass blades 0.32 apart from x = -1.3 to about 1.26. Their tilt (i%3 -
                    // 1)*12 repeats -12°, 0°, 12°.
                    for (int i = 0; i < 9; i++)
                        K(k, new Vector3(-1.3f + i * 0.32f, -0.78f, -0.3f), new Vector3(0.06f, 0.28f, 0.04f), YESIL, (i % 3 - 1) * 12);
                    var t = G(k, new Vector3(0, -0.35f, 0));
                    // The tractor pivot gets an x-only kay of 0.55 with kayHiz 1.1. Its body,
                    // exhaust pipe, blade bar and wheels are all children of t.
                    var h = H(t); h.kay = new Vector3(0.55f, 0, 0); h.kayHiz = 1.1f;
                    K(t, new Vector3(0, -0.15f, 0), new Vector3(1f, 0.35f, 0.7f), KIRMIZI);
                    K(t, new Vector3(0.05f, 0.12f, 0f), new Vector3(0.42f, 0.25f, 0.4f), SIYAH);
                    K(t, new Vector3(-0.72f, 0.45f, 0f), new Vector3(0.07f, 1.05f, 0.07f), SIYAH, 35);
                    K(t, new Vector3(-1.02f, 0.88f, 0f), new Vector3(0.08f, 0.08f, 0.6f), SIYAH);
                    Teker(t, -0.35f, -0.35f, 0.15f); Teker(t, 0.35f, -0.35f, 0.15f);
                    break;
                }
                case "kar":
                {
                    var t = G(k, new Vector3(-0.15f, -0.25f, 0f));
                    var h = H(t); h.kay = new Vector3(0.12f, 0, 0); h.kayHiz = 2.5f;
                    K(t, new Vector3(-0.2f, -0.1f, 0), new Vector3(1.4f, 0.55f, 0.8f), KIRMIZI);
                    K(t, new Vector3(-0.4f, 0.4f, 0), new Vector3(0.7f, 0.55f, 0.75f), KIRMIZI);
                    K(t, new Vector3(-0.4f, 0.42f, -0.38f), new Vector3(0.55f, 0.38f, 0.02f), CAM);
                    K(t, new Vector3(0.75f, -0.3f, -0.05f), new Vector3(0.12f, 0.6f, 1.0f), TURUNCU, -10);
                    S(t, new Vector3(-0.4f, 0.75f, 0), new Vector3(0.14f, 0.1f, 0.14f), SARI);
                    Teker(t, -0.6f, -0.45f, 0.25f); Teker(t, 0.25f, -0.45f, 0.25f);
                    // Five snow lumps climb 0.18 per step and alternate x between 0.95 and 1.2.
                    // Each lump has its own speed and phase, and zip is passed as true.
                    for (int i = 0; i < 5; i++)
                    {
                        var s = G(k, new Vector3(0.95f + (i % 2) * 0.25f, -0.55f + i * 0.18f, -0.4f));
                        float r = 0.2f + (i % 3) * 0.07f;
                        S(s, Vector3.zero, new Vector3(r, r, r), BEYAZ);
                        Sek(s, 0.2f, 3f + i * 0.4f, i * 1.3f, true);
                    }
                    break;
                }
                case "vinc":
                {
                    K(k, new Vector3(-0.7f, -0.15f, 0f), new Vector3(0.16f, 2.3f, 0.16f), SARI);
                    for (int i = 0; i < 5; i++) K(k, new Vector3(-0.7f, -1f + i * 0.45f, -0.09f), new Vector3(0.18f, 0.03f, 0.02f), SIYAH, 45f);
                    K(k, new Vector3(0.05f, 0.95f, 0f), new Vector3(1.9f, 0.13f, 0.13f), SARI);
                    K(k, new Vector3(-1.05f, 0.95f, 0f), new Vector3(0.5f, 0.35f, 0.3f), GUMUS);
                    // Hook pivot at the jib's right end. The cable and the brick load hang below
                    // it, so a z rotation on c swings them together.
                    var c = G(k, new Vector3(0.75f, 0.9f, -0.1f));
                    var h = H(c); h.sal = new Vector3(0, 0, 14); h.salHiz = 1.6f;
                    // The cylinder is 2 units tall at scale 1, so y scale 0.45 gives a 0.9 cable.
                    // Centred at -0.45, it runs from the pivot down to -0.9, just above the bricks
                    // at -1 and -1.12.
                    C(c, new Vector3(0, -0.45f, 0), new Vector3(0.025f, 0.45f, 0.025f), SIYAH);
                    // Two rows of three bricks, 0.17 apart in x, form the hanging load.
                    for (int a = 0; a < 2; a++) for (int i = 0; i < 3; i++)
                            K(c, new Vector3(-0.17f + i * 0.17f, -1f - a * 0.12f, 0), new Vector3(0.16f, 0.11f, 0.3f), KIRMIZI);
                    break;
                }
                case "dalga":
                {
                    // Five wave blobs 0.55 apart from x = -1.1 to 1.1. The colour alternates by
                    // index, and each blob has a foam cap and a phase of 1.25 per index.
                    for (int i = 0; i < 5; i++)
                    {
                        var c = G(k, new Vector3(-1.1f + i * 0.55f, -0.6f, -0.15f));
                        S(c, Vector3.zero, new Vector3(0.75f, 0.6f, 0.4f), i % 2 == 0 ? MAVI : new Color(0.2f, 0.75f, 0.95f));
                        S(c, new Vector3(0.1f, 0.28f, -0.1f), new Vector3(0.25f, 0.12f, 0.2f), BEYAZ);
                        Sek(c, 0.18f, 2.2f, i * 1.25f);
                    }
                    // A tilted cylinder with a gold cap on top. The cap uses the same -35° tilt as
                    // the body, so it stays aligned while c2 sways.
                    var c2 = G(k, new Vector3(0.35f, 0.45f, -0.2f));
                    var h = H(c2); h.sal = new Vector3(0, 0, 8); h.salHiz = 1.4f;
                    C(c2, Vector3.zero, new Vector3(0.38f, 0.75f, 0.38f), new Color(0.6f, 0.9f, 1f), -35);
                    C(c2, new Vector3(0.42f, 0.6f, 0), new Vector3(0.45f, 0.1f, 0.45f), ALTIN, -35);
                    break;
                }
                case "matkap":
                {
                    K(k, new Vector3(0, 0.75f, 0), new Vector3(0.9f, 0.5f, 0.55f), TURUNCU);
                    K(k, new Vector3(0, 1.05f, 0), new Vector3(0.5f, 0.15f, 0.3f), SARI);
                    // Drill pivot under the orange housing. don spins it about its own y axis,
                    // taking the three tapering cylinders and the gold flutes with it.
                    var t = G(k, new Vector3(0, 0.45f, -0.1f));
                    var h = H(t); h.don = new Vector3(0, 420, 0);
                    C(t, new Vector3(0, -0.2f, 0), new Vector3(0.42f, 0.2f, 0.42f), GUMUS);
                    C(t, new Vector3(0, -0.6f, 0), new Vector3(0.3f, 0.25f, 0.3f), GUMUS);
                    C(t, new Vector3(0, -0.95f, 0), new Vector3(0.16f, 0.15f, 0.16f), GUMUS);
                    // Flutes narrow by 0.1 and drop 0.25 per step. A 60° y turn between them
                    // spreads them around the bit.
                    for (int i = 0; i < 3; i++)
                        K(t, new Vector3(0, -0.35f - i * 0.25f, 0), new Vector3(0.5f - i * 0.1f, 0.05f, 0.08f), ALTIN, 20, 0, i * 60);
                    // Three gem colours, indexed by the loop below. The middle gem is nudged 0.15
                    // right and tilted 0°, while the outer two are tilted 15° and -15°.
                    var tas = new[] { new Color(0.3f, 0.7f, 1f), MOR, new Color(0.3f, 0.7f, 1f) };
                    for (int i = 0; i < 3; i++)
                    {
                        var c = G(k, new Vector3(-1f + i * 1f + (i == 1 ? 0.15f : 0f), -1f, -0.3f));
                        K(c, Vector3.zero, new Vector3(0.28f, 0.45f, 0.28f), tas[i], 15 - i * 15, 0f, 45f);
                        Sek(c, 0.1f, 2f, i * 2f);
                    }
                    break;
                }
                case "koli":
                {
                    for (int i = 0; i < 3; i++)
                    {
                        // Three boxes at x = -0.7, 0, 0.7; the middle one is raised 0.25. The tilt
                        // (i-1)*6 gives -6°, 0°, 6°, and the tape strip reuses it so it stays
                        // square on its box.
                        var c = G(k, new Vector3(-0.7f + i * 0.7f, -0.7f + (i == 1 ? 0.25f : 0f), -0.1f));
                        K(c, Vector3.zero, new Vector3(0.6f, 0.55f, 0.55f), KARTON, (i - 1) * 6f);
                        K(c, new Vector3(0, 0, -0.28f), new Vector3(0.12f, 0.56f, 0.01f), new Color(0.9f, 0.85f, 0.7f), (i - 1) * 6f);
                        Sek(c, 0.35f, 3f, i * 1f, true);
                    }
                    var c2 = G(k, new Vector3(0, 0.55f, -0.1f));
                    K(c2, Vector3.zero, new Vector3(0.7f, 0.6f, 0.6f), KARTON, 8);
                    Sek(c2, 0.25f, 3f, 2.2f, true);
                    break;
                }
                case "zipla":
                { // trambolin ve sıçrayan
                    K(k, new Vector3(-0.8f, -0.9f, 0), new Vector3(0.9f, 0.3f, 0.7f), MAVI);
                    K(k, new Vector3(-0.8f, -0.74f, -0.36f), new Vector3(0.9f, 0.05f, 0.02f), SARI);
                    K(k, new Vector3(0.85f, -0.3f, 0), new Vector3(0.9f, 0.3f, 0.7f), KIRMIZI);
                    K(k, new Vector3(0.85f, -0.14f, -0.36f), new Vector3(0.9f, 0.05f, 0.02f), SARI);
                    var c = G(k, new Vector3(0, 0.1f, -0.2f));
                    // kay has both x and y, so the jumper's offset follows the diagonal between
                    // the two platforms. sal uses the same speed 1.6.
                    var h = H(c); h.kay = new Vector3(0.75f, 0.45f, 0); h.kayHiz = 1.6f;
                    h.sal = new Vector3(0, 0, -20); h.salHiz = 1.6f;
                    P(PrimitiveType.Capsule, c, Vector3.zero, new Vector3(0.35f, 0.35f, 0.3f), KIRMIZI);
                    S(c, new Vector3(0, 0.5f, 0), new Vector3(0.28f, 0.28f, 0.28f), TEN);
                    K(c, new Vector3(-0.15f, -0.45f, 0), new Vector3(0.12f, 0.4f, 0.12f), SIYAH, 30);
                    K(c, new Vector3(0.15f, -0.4f, 0), new Vector3(0.12f, 0.4f, 0.12f), SIYAH, -50);
                    break;
                }
                case "bayrak":
                {
                    for (int i = 0; i < 4; i++) K(k, new Vector3(-0.9f + i * 0.55f, -0.95f, -0.1f), new Vector3(0.55f, 0.3f, 0.45f), new Color(0.75f, 0.65f, 0.45f), (i % 2) * 4);
                    // The top row is offset half a bag width (0.55/2 ≈ 0.27) from the bottom row,
                    // so each upper bag bridges two lower ones. The tilt alternates 0° and -4°.
                    for (int i = 0; i < 3; i++) K(k, new Vector3(-0.62f + i * 0.55f, -0.68f, -0.1f), new Vector3(0.55f, 0.3f, 0.45f), new Color(0.7f, 0.6f, 0.42f), (i % 2) * -4);
                    C(k, new Vector3(-0.2f, 0.05f, -0.1f), new Vector3(0.06f, 1.2f, 0.06f), GUMUS);
                    // Flag pivot at the pole top. The cloth's centre is 0.55 to the right and its
                    // half-width is 0.525, so it hangs from its left edge and the sal on c turns
                    // it about the pole.
                    var c = G(k, new Vector3(-0.2f, 1f, -0.1f));
                    var h = H(c); h.sal = new Vector3(0, 22, 4); h.salHiz = 3f;
                    K(c, new Vector3(0.55f, 0, 0), new Vector3(1.05f, 0.62f, 0.03f), KIRMIZI);
                    break;
                }
                case "bina":
                {
                    K(k, new Vector3(0f, 0f, 0f), new Vector3(1.7f, 2.5f, 0.3f), new Color(0.4f, 0.65f, 0.9f));
                    // Four vertical bars at x = -0.51, -0.17, 0.17, 0.51 split the 1.7-wide facade
                    // into five equal columns.
                    for (int i = 0; i < 4; i++) K(k, new Vector3(-0.85f + (i + 1) * 0.34f, 0, -0.16f), new Vector3(0.04f, 2.5f, 0.02f), BEYAZ);
                    // Six horizontal bars 0.36 apart, from y = -0.89 to 0.91, split the 2.5-tall
                    // facade into seven rows.
                    for (int i = 0; i < 6; i++) K(k, new Vector3(0f, -1.25f + (i + 1) * 0.36f, -0.16f), new Vector3(1.7f, 0.04f, 0.02f), BEYAZ);
                    // Window-cleaner platform with a hanging bar and a white sponge. kay combines
                    // 0.25 in x and 0.8 in y on one pivot.
                    var t = G(k, new Vector3(0.1f, 0f, -0.3f));
                    var h = H(t); h.kay = new Vector3(0.25f, 0.8f, 0); h.kayHiz = 1.2f;
                    K(t, Vector3.zero, new Vector3(0.75f, 0.09f, 0.08f), SARI);
                    K(t, new Vector3(0, -0.2f, 0), new Vector3(0.07f, 0.35f, 0.07f), SIYAH);
                    S(t, new Vector3(0.45f, 0.1f, 0), new Vector3(0.22f, 0.22f, 0.22f), BEYAZ);
                    break;
                }
                case "fasil":
                {
                    var b = G(k, new Vector3(-0.5f, 0f, 0f));
                    var h = H(b); h.sal = new Vector3(0, 0, 10); h.salHiz = 2f;
                    S(b, new Vector3(0, -0.3f, 0), new Vector3(0.95f, 1.05f, 0.4f), new Color(0.75f, 0.45f, 0.2f));
                    C(b, new Vector3(0, -0.3f, -0.18f), new Vector3(0.22f, 0.01f, 0.22f), SIYAH, 0f, 90f);
                    K(b, new Vector3(0, 0.6f, 0), new Vector3(0.14f, 0.9f, 0.08f), KAHVE);
                    K(b, new Vector3(0, 1.08f, 0), new Vector3(0.22f, 0.12f, 0.1f), KAHVE, 30);
                    var e = G(k, new Vector3(0.65f, -0.5f, -0.1f));
                    Sek(e, 0.12f, 5f, 1f, true);
                    C(e, Vector3.zero, new Vector3(0.6f, 0.35f, 0.6f), new Color(0.8f, 0.5f, 0.25f));
                    C(e, new Vector3(0, 0.36f, 0), new Vector3(0.65f, 0.02f, 0.65f), new Color(0.95f, 0.9f, 0.8f));
                    C(e, new Vector3(0, -0.5f, 0), new Vector3(0.3f, 0.2f, 0.3f), new Color(0.8f, 0.5f, 0.25f));
                    break;
                }
                case "berber":
                {
                    C(k, new Vector3(-0.55f, 0f, -0.1f), new Vector3(0.45f, 1f, 0.45f), BEYAZ);
                    S(k, new Vector3(-0.55f, 1.05f, -0.1f), new Vector3(0.45f, 0.3f, 0.45f), GUMUS);
                    C(k, new Vector3(-0.55f, -1.05f, -0.1f), new Vector3(0.5f, 0.06f, 0.5f), GUMUS);
                    // The stripe group sits in front of the pole (z -0.33). Only this group
                    // carries the vertical kay, so the pole itself stays fixed.
                    var c = G(k, new Vector3(-0.55f, 0f, -0.33f));
                    var h = H(c); h.kay = new Vector3(0, 0.18f, 0); h.kayHiz = 2f;
                    for (int i = 0; i < 5; i++) K(c, new Vector3(0, -0.75f + i * 0.36f, 0), new Vector3(0.45f, 0.09f, 0.02f), i % 2 == 0 ? KIRMIZI : MAVI, 25);
                    var makas = G(k, new Vector3(0.6f, 0.1f, -0.2f));
                    // y takes only -1 and 1, one scissor arm each. Phases 0 and 3.14 (about π)
                    // make the arms open and close in opposite directions, the blade tilt y*12
                    // spreads them apart, and the finger rings sit at ±0.12.
                    for (int y = -1; y <= 1; y += 2)
                    {
                        var kol = G(makas, Vector3.zero);
                        var hk = H(kol, y > 0 ? 0f : 3.14f); hk.sal = new Vector3(0, 0, 14); hk.salHiz = 5f;
                        K(kol, new Vector3(0.35f, 0, 0), new Vector3(0.75f, 0.08f, 0.03f), GUMUS, y * 12f);
                        C(kol, new Vector3(-0.22f, y * 0.12f, 0), new Vector3(0.22f, 0.02f, 0.22f), SIYAH, 0f, 90f);
                    }
                    break;
                }
                case "lazer":
                {
                    // A cylinder turned 90° about z lies horizontally as the forearm, and the red
                    // patch on its front face is what the laser points at.
                    C(k, new Vector3(0.2f, -0.65f, -0.1f), new Vector3(0.55f, 1f, 0.55f), TEN, 90);
                    K(k, new Vector3(0.25f, -0.65f, -0.38f), new Vector3(0.6f, 0.3f, 0.02f), KIRMIZI, 10);
                    var c = G(k, new Vector3(-0.3f, 0.4f, -0.3f));
                    var h = H(c); h.sal = new Vector3(0, 0, 12); h.salHiz = 2.2f; h.kay = new Vector3(0.25f, 0, 0); h.kayHiz = 2.2f;
                    K(c, Vector3.zero, new Vector3(0.95f, 0.3f, 0.3f), BEYAZ, -35);
                    K(c, new Vector3(0.4f, -0.3f, 0), new Vector3(0.18f, 0.18f, 0.32f), YESIL, -35);
                    // The beam is made through Malzeme.Sekil with Malzeme.Isikli instead of P. It
                    // therefore skips P's fading by name and P's shadow switch-off, and its
                    // material receives YESIL*1.2 as its second colour.
                    var isin = Malzeme.Sekil(PrimitiveType.Cylinder, "Isin", c, new Vector3(0.62f, -0.62f, 0f), new Vector3(0.05f, 0.28f, 0.05f), Malzeme.Isikli("PanoIsin", Soluk(YESIL), YESIL * 1.2f), false);
                    isin.transform.localRotation = Quaternion.Euler(0f, 0f, 35f);
                    break;
                }
                case "lotus":
                {
                    var c = G(k, new Vector3(0f, 0.1f, -0.15f));
                    var h = Sek(c, 0.1f, 1.2f); h.don = new Vector3(0, 0, 12);
                    // Each petal gets its own pivot turned i*45°. The petal sits 0.55 up that
                    // pivot's local y axis, so the eight pivots arrange the petals in a ring that
                    // spins with c.
                    for (int i = 0; i < 8; i++)
                    {
                        var p = G(c, Vector3.zero);
                        p.localRotation = Quaternion.Euler(0f, 0f, i * 45f);
                        S(p, new Vector3(0, 0.55f, 0f), new Vector3(0.35f, 0.75f, 0.15f), i % 2 == 0 ? PEMBE : new Color(1f, 0.7f, 0.85f));
                    }
                    S(c, new Vector3(0, 0, -0.08f), new Vector3(0.45f, 0.45f, 0.25f), SARI);
                    C(k, new Vector3(0.9f, -0.95f, -0.15f), new Vector3(0.35f, 0.4f, 0.35f), BEYAZ, 90);
                    C(k, new Vector3(-0.9f, -0.95f, -0.15f), new Vector3(0.35f, 0.4f, 0.35f), new Color(0.85f, 0.75f, 1f), 90);
                    break;
                }
                case "polis":
                { // çevrilen polis barikatları
                    for (int i = 0; i < 2; i++)
                    {
                        var c = G(k, new Vector3(i == 0 ? -0.8f : 0.8f, -0.55f, -0.1f));
                        C(c, new Vector3(0, -0.3f, 0), new Vector3(0.55f, 0.06f, 0.55f), TURUNCU);
                        C(c, new Vector3(0, 0.05f, 0), new Vector3(0.38f, 0.3f, 0.38f), TURUNCU);
                        C(c, new Vector3(0, 0.08f, 0), new Vector3(0.4f, 0.08f, 0.4f), BEYAZ);
                        C(c, new Vector3(0, 0.45f, 0), new Vector3(0.2f, 0.12f, 0.2f), TURUNCU);
                        var h = H(c, i * 3f); h.sal = new Vector3(0, 0, 5); h.salHiz = 2.5f;
                    }
                    var b = G(k, new Vector3(0f, 0.55f, -0.1f));
                    var h2 = H(b); h2.sal = new Vector3(0, 0, 6); h2.salHiz = 4f;
                    K(b, Vector3.zero, new Vector3(1.3f, 0.22f, 0.32f), SIYAH);
                    K(b, new Vector3(-0.33f, 0, -0.17f), new Vector3(0.55f, 0.18f, 0.02f), MAVI);
                    K(b, new Vector3(0.33f, 0, -0.17f), new Vector3(0.55f, 0.18f, 0.02f), KIRMIZI);
                    // Light-bar dot parented to b, so its x-only kay runs on top of b's own sway.
                    var s = G(b, new Vector3(0, 0.2f, -0.17f)); var h3 = H(s); h3.kay = new Vector3(0.45f, 0, 0); h3.kayHiz = 6f;
                    S(s, Vector3.zero, new Vector3(0.18f, 0.18f, 0.05f), BEYAZ);
                    break;
                }
                case "ox":
                {
                    var c = G(k, new Vector3(-0.65f, 0f, -0.15f));
                    Sek(c, 0.3f, 2.4f, 0f, true);
                    for (int i = 0; i < 14; i++)
                    {
                        // Fourteen cubes at 2π/14 steps on a 0.5 radius form the O. Each is turned
                        // i*360/14°, which lines its long y axis up with the ring's tangent.
                        float a = i * Mathf.PI * 2f / 14f;
                        K(c, new Vector3(Mathf.Cos(a), Mathf.Sin(a), 0) * 0.5f, new Vector3(0.18f, 0.26f, 0.15f), MAVI, i * 360f / 14);
                    }
                    var c2 = G(k, new Vector3(0.7f, 0f, -0.15f));
                    Sek(c2, 0.3f, 2.4f, 1.57f, true);
                    // Two identical bars at +45° and -45° on one pivot form the X. The 1.57 phase
                    // on c2 (about π/2) puts it out of step with the O.
                    K(c2, Vector3.zero, new Vector3(1.25f, 0.24f, 0.15f), KIRMIZI, 45);
                    K(c2, Vector3.zero, new Vector3(1.25f, 0.24f, 0.15f), KIRMIZI, -45);
                    break;
                }
                case "hali":
                {
                    // Rug pivot at the top edge. Every layer is centred 0.85 below it, so the
                    // 1.6-tall carpet hangs from the rod and swings about its top edge.
                    var c = G(k, new Vector3(0f, 0.95f, -0.15f));
                    var h = H(c); h.sal = new Vector3(14, 0, 3); h.salHiz = 1.8f;
                    K(c, new Vector3(0, -0.85f, 0.01f), new Vector3(2.1f, 1.6f, 0.03f), new Color(0.95f, 0.88f, 0.7f));
                    // The layers step forward in z (0.01, -0.01, -0.03, -0.04) so each pattern
                    // layer sits in front of the one behind it instead of sharing its plane.
                    K(c, new Vector3(0, -0.85f, -0.01f), new Vector3(1.85f, 1.35f, 0.03f), new Color(0.8f, 0.15f, 0.15f));
                    K(c, new Vector3(0, -0.85f, -0.03f), new Vector3(0.55f, 0.55f, 0.02f), MAVI, 45);
                    K(c, new Vector3(0, -0.85f, -0.04f), new Vector3(0.25f, 0.25f, 0.02f), SARI, 45);
                    for (int i = 0; i < 4; i++) K(c, new Vector3(-0.65f + i * 0.43f, -0.85f, -0.04f), new Vector3(0.12f, 0.12f, 0.02f), SARI, 45);
                    // Rod made from a cylinder turned 90° about z to lie horizontally, just above
                    // the rug pivot. It is parented to k, so it stays still while the rug swings.
                    C(k, new Vector3(0, 1f, -0.1f), new Vector3(0.06f, 1.2f, 0.06f), GUMUS, 90);
                    Baloncuk(k, 4, -1f, 1f, -1f, -0.6f);
                    break;
                }
                case "gelin":
                { // gelin arabası konvoyu
                    var ana = G(k, new Vector3(0f, -0.45f, 0));
                    Sek(ana, 0.04f, 4f);
                    Araba(ana, BEYAZ);
                    // Two red cubes at the same point, turned +30° and -30°, form the bow on the
                    // car's front face; the long strip below is the ribbon.
                    K(ana, new Vector3(0.5f, 0.02f, -0.42f), new Vector3(0.35f, 0.2f, 0.04f), KIRMIZI, 30);
                    K(ana, new Vector3(0.5f, 0.02f, -0.42f), new Vector3(0.35f, 0.2f, 0.04f), KIRMIZI, -30);
                    K(ana, new Vector3(0f, 0.02f, -0.41f), new Vector3(1.8f, 0.06f, 0.02f), KIRMIZI);
                    // Three balloons with string cylinders. The middle one is raised 0.2 and
                    // white, the outer two red, and each adds its own phase to both the bob and
                    // the sway.
                    for (int i = 0; i < 3; i++)
                    {
                        var c = G(k, new Vector3(-0.6f + i * 0.35f, 0.6f + (i == 1 ? 0.2f : 0f), -0.2f));
                        S(c, Vector3.zero, new Vector3(0.36f, 0.44f, 0.36f), i == 1 ? BEYAZ : KIRMIZI);
                        C(c, new Vector3(0, -0.4f, 0), new Vector3(0.01f, 0.2f, 0.01f), BEYAZ);
                        var h = Sek(c, 0.1f, 1.3f, i * 1.1f); h.sal = new Vector3(0, 0, 8); h.salHiz = 1.1f;
                    }
                    break;
                }
                case "davul":
                { // davul ve sallanan tokmak
                    var c = G(k, new Vector3(-0.2f, -0.2f, -0.15f));
                    var h = Sek(c, 0.06f, 5f, 0f, true); h.sal = new Vector3(0, 0, 3); h.salHiz = 5f;
                    C(c, Vector3.zero, new Vector3(1.3f, 0.32f, 1.3f), KIRMIZI, 0f, 90f);
                    C(c, new Vector3(0, 0, -0.33f), new Vector3(1.25f, 0.01f, 1.25f), new Color(0.97f, 0.93f, 0.85f), 0f, 90f);
                    // Each yellow cube passes through the drum's centre. Eight of them at 22.5°
                    // steps therefore show sixteen evenly spaced cords around the shell.
                    for (int i = 0; i < 8; i++)
                        K(c, new Vector3(0, 0, 0), new Vector3(0.03f, 1.28f, 0.66f), SARI, i * 22.5f);
                    // Beater pivot at its handle end. The stick and head lie along the down-left
                    // diagonal, so the z sway on the pivot swings the head.
                    var tokmak = G(k, new Vector3(0.85f, 0.75f, -0.5f));
                    var h2 = H(tokmak); h2.sal = new Vector3(0, 0, 35); h2.salHiz = 5f;
                    K(tokmak, new Vector3(-0.35f, -0.35f, 0), new Vector3(0.07f, 0.9f, 0.07f), KAHVE, -45);
                    S(tokmak, new Vector3(-0.68f, -0.68f, 0), new Vector3(0.2f, 0.2f, 0.2f), BEYAZ);
                    break;
                }
                case "kasa":
                {
                    var c = G(k, new Vector3(0f, -0.5f, -0.1f));
                    Sek(c, 0.08f, 2f);
                    K(c, Vector3.zero, new Vector3(1.4f, 0.8f, 0.8f), MOR);
                    K(c, new Vector3(0, 0, -0.41f), new Vector3(1.45f, 0.12f, 0.02f), ALTIN);
                    K(c, new Vector3(0, 0, -0.41f), new Vector3(0.12f, 0.85f, 0.02f), ALTIN);
                    // Lid pivot at the back top edge of the chest. The lid is centred 0.4 forward
                    // of it, so the x sway on kapak lifts the lid about that hinge line.
                    var kapak = G(c, new Vector3(0f, 0.4f, 0.4f));
                    var h2 = H(kapak); h2.sal = new Vector3(-25, 0, 0); h2.salHiz = 1.5f;
                    K(kapak, new Vector3(0, 0.12f, -0.4f), new Vector3(1.4f, 0.24f, 0.8f), ALTIN);
                    var top = G(k, new Vector3(0f, 0.75f, -0.2f));
                    // The crown bobs and turns about its own y axis. Its five prongs sit at 72°
                    // steps on a 0.33 radius in the xz plane, each tipped with a red ball.
                    var th = Sek(top, 0.15f, 2f, 1f); th.don = new Vector3(0, 40, 0);
                    C(top, Vector3.zero, new Vector3(0.75f, 0.1f, 0.75f), ALTIN);
                    for (int i = 0; i < 5; i++)
                    {
                        float a = i * Mathf.PI * 2f / 5f;
                        K(top, new Vector3(Mathf.Cos(a) * 0.33f, 0.2f, Mathf.Sin(a) * 0.33f), new Vector3(0.1f, 0.3f, 0.1f), ALTIN);
                        S(top, new Vector3(Mathf.Cos(a) * 0.33f, 0.38f, Mathf.Sin(a) * 0.33f), new Vector3(0.1f, 0.1f, 0.1f), KIRMIZI);
                    }
                    break;
                }
                // Any key not matched above, including a null or empty tur, gets a plain unit
                // yellow sphere.
                default:
                    S(k, Vector3.zero, Vector3.one, SARI);
                    break;
            }
        }

        // ================== ÇOKGEN LOGO ======================
        // Koordinatlar 1331 px kaynak resimden alındı, y aşağı.
        static readonly Vector2[] LOGO_SOL = {
            new Vector2(0,255), new Vector2(302,255), new Vector2(642,595),
            new Vector2(642,136), new Vector2(870,0), new Vector2(870,1331),
            new Vector2(642,1196), new Vector2(642,736), new Vector2(302,1077),
            new Vector2(0,1077), new Vector2(411,666),
        };

        /// <summary>
        /// Built on first Logo call and kept for the lifetime of the static class. Every logo
        /// renders these two mesh instances through sharedMesh.
        /// </summary>
        static Mesh logoSol, logoSag;

        /// <summary>
        /// Turns the pixel outline n into a flat, two-sided mesh. With ayna set, x is reflected to
        /// 1826 - x, which mirrors the shape about source x = 913. Since 913/1331 ≈ 0.686, that
        /// axis lands on local x = 0, so both halves meet there.
        /// </summary>
        static Mesh Cokgen(Vector2[] n, bool ayna)
        {
            var a = new System.Collections.Generic.List<Vector3>();
            foreach (var v in n)
            {
                float x = ayna ? 1826f - v.x : v.x;
                // Pixel coordinates are divided by 1331 and y is flipped. Example: (870, 0) maps
                // to (0.654 - 0.686, 0.5) ≈ (-0.032, 0.5), and its mirror 1826 - 870 = 956 gives
                // +0.032.
                a.Add(new Vector3(x / 1331f - 0.686f, 0.5f - v.y / 1331f, 0));
            }
            // kulak kesme üçgenleme ile çokgeni doldur (winding'den bağımsız)
            var idx = new System.Collections.Generic.List<int>();
            for (int i = 0; i < a.Count; i++) idx.Add(i);
            // The shoelace sum (twice the signed area) gives the outline's orientation. The
            // mirrored copy has the opposite sign, so the sign is computed anew on every call.
            float area = 0;
            for (int i = 0; i < a.Count; i++)
            { var p = a[i]; var q = a[(i+1)%a.Count]; area += p.x*q.y - q.x*p.y; }
            // yon is ±1. For a zero-area outline it would be 0, and then the ear test below would
            // reject every vertex.
            float yon = Mathf.Sign(area);
            var tris = new System.Collections.Generic.List<int>();
            int guv = 0;
            // Each pass clips at most one ear, then restarts the scan. guv caps the passes at 500,
            // so an outline where no ear is ever found stops there with vertices still left in
            // idx.
            while (idx.Count > 3 && guv++ < 500)
            {
                for (int i = 0; i < idx.Count; i++)
                {
                    // ib is the candidate ear tip; ia and ic are its neighbours in the remaining
                    // ring, with wraparound at both ends of idx.
                    int ia = idx[(i + idx.Count - 1) % idx.Count], ib = idx[i], ic = idx[(i + 1) % idx.Count];
                    var A = a[ia]; var B = a[ib]; var C = a[ic];
                    float cross = (B.x - A.x) * (C.y - A.y) - (B.y - A.y) * (C.x - A.x);
                    // A corner is an ear candidate only if it turns the same way as the whole
                    // outline. Reflex or collinear corners are skipped.
                    if (cross * yon <= 0) continue;
                    bool icerde = false;
                    // Any other remaining vertex inside or on the candidate triangle disqualifies
                    // it. Clipping it would cover part of the outline that lies outside the shape.
                    foreach (var io in idx)
                        if (io != ia && io != ib && io != ic && Icinde(a[io], A, B, C)) { icerde = true; break; }
                    if (icerde) continue;
                    tris.Add(ia); tris.Add(ib); tris.Add(ic);
                    // Removing the tip from idx shrinks the ring by one. The break sends the while
                    // loop back to a fresh scan with the updated neighbours.
                    idx.RemoveAt(i);
                    break;
                }
            }
            // The last three vertices form the final triangle. If the pass cap ended the loop
            // earlier, this step is skipped.
            if (idx.Count == 3) { tris.Add(idx[0]); tris.Add(idx[1]); tris.Add(idx[2]); }
            // her verteksten önde/arkada birer kopya: arkadan da görünür kalsın.
            int n0 = a.Count, n1 = tris.Count;
            var no = new System.Collections.Generic.List<Vector3>();
            // The original vertices face -z. The copies appended next face +z, doubling the vertex
            // count (11 outline points give 22).
            for (int i = 0; i < n0; i++) no.Add(Vector3.back);
            for (int i = 0; i < n0; i++) { a.Add(a[i]); no.Add(Vector3.forward); }
            // Back triangles use the copied vertices (index + n0) with the second and third
            // corners swapped. The reversed winding makes them face the opposite way from the
            // front ones.
            for (int i = 0; i < n1; i += 3)
            { tris.Add(tris[i] + n0); tris.Add(tris[i + 2] + n0); tris.Add(tris[i + 1] + n0); }
            var m = new Mesh();
            // Only vertices, normals and triangles are set. No UVs are assigned.
            m.SetVertices(a); m.SetNormals(no); m.SetTriangles(tris, 0); m.RecalculateBounds();
            return m;
        }

        /// <summary>
        /// p is inside when its edge-side tests against the triangle's three edges never disagree
        /// in sign. Zero values count as on an edge, so boundary points also return true.
        /// </summary>
        static bool Icinde(Vector3 p, Vector3 a, Vector3 b, Vector3 c)
        {
            float d1 = (p.x - b.x) * (a.y - b.y) - (a.x - b.x) * (p.y - b.y);
            float d2 = (p.x - c.x) * (b.y - c.y) - (b.x - c.x) * (p.y - c.y);
            float d3 = (p.x - a.x) * (c.y - a.y) - (c.x - a.x) * (p.y - a.y);
            // True only when the three side tests include both negative and positive signs; the
            // caller rejects the ear when this returns false.
            bool neg = d1 < 0 || d2 < 0 || d3 < 0, pos = d1 > 0 || d2 > 0 || d3 > 0;
            return !(neg && pos);
        }

        // iki çokgen parçası, aynı konumda birbirinin aynası.
        public static void Logo(Transform ust, Vector3 p, float boy, float solukluk = 0.25f)
        {
            // Both meshes are created together, so checking logoSol alone is enough to know
            // logoSag exists.
            if (logoSol == null) { logoSol = Cokgen(LOGO_SOL, false); logoSag = Cokgen(LOGO_SOL, true); }
            var g = G(ust, p, "Logo");
            // Uniform scale boy applies to the normalised mesh, which spans about one unit in
            // height (y from -0.5 to 0.5).
            g.localScale = Vector3.one * boy;
            // The left piece uses a pink tint faded by solukluk. The right piece uses a near-white
            // faded by only half that amount.
            Parca(g, logoSol, Soluk(new Color(1f, 0.36f, 0.54f), solukluk));
            Parca(g, logoSag, Soluk(new Color(0.93f, 0.94f, 0.98f), solukluk * 0.5f));
        }

        /// <summary>
        /// Adds one mesh child under g. The shared mesh is assigned directly, without copying, so
        /// every part from one Cokgen result renders the same geometry.
        /// </summary>
        static void Parca(Transform g, Mesh m, Color c)
        {
            var o = new GameObject("LogoParca");
            o.transform.SetParent(g, false);
            o.AddComponent<MeshFilter>().sharedMesh = m;
            var r = o.AddComponent<MeshRenderer>();
            // Unlike P, the material name is built from the colour after fading, so a different
            // solukluk on Logo yields a different material name.
            r.sharedMaterial = Malzeme.Al("Logo" + ColorUtility.ToHtmlStringRGB(c), c, 0.3f);
            r.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            r.receiveShadows = false;
        }
    }
}
