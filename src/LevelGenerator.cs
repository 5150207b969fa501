/*
 * Builds the obstacle course at run time as a row of level roots placed end to end along the
 * generator's local z axis, and keeps only a small window of levels around the current one.
 * Hazirla runs on the game manager's level event: it throws every level away when the length
 * setting has changed, destroys levels that have left the window, and builds the missing ones with
 * Kur. Kur seeds a per-level random generator and picks a difficulty factor and a colour theme. It
 * then lays a start floor with an arch, a row of modules drawn from a shuffled bag, a finish gate,
 * and railings, scaffolding and billboards along the sides. The module builders share the fields
 * Kur sets first, and they record floor gaps and stair openings in two lists that the later
 * railing and scaffolding passes read; Buz swaps the floor material of all built levels to ice and
 * restores the remembered originals.
 */
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

namespace ObneRex
{
    /// Parkurun tamamı koşu anında, her zaman en güncel GameSettings'ten üretilir.
    public class LevelGenerator : MonoBehaviour
    {
        /// <summary>
        /// Points at the instance whose Awake ran last; callers reach Hazirla, Buz and the
        /// read-only properties through it.
        /// </summary>
        public static LevelGenerator I;

        /// <summary>
        /// Depth of one module along z. Kur advances z by exactly this much per module, and Hazirla
        /// sizes a level as 28 + count × MODUL, the 28 being the 14 m start floor plus the 14 m end
        /// floor.
        /// </summary>
        public const float MODUL = 18f;     // ana modül derinliği
        /// <summary>
        /// Width of the main floor along x, so its edges sit at ±5; side profiles, lines and moving
        /// parts are placed within about that range.
        /// </summary>
        public const float GEN = 10f;       // ana zemin genişliği
        /// <summary>
        /// Ground height under the track: scaffold bases in Iskele and billboard roots in Reklamlar
        /// stand here, 3 below the floor top at 0.
        /// </summary>
        const float SAHA_Y = -3f;
        /// <summary>
        /// Top surface of the lower deck under floor gaps; Bosluk puts its mat tops here and
        /// Merdivenler climbs the 2.6 from here back up to 0.
        /// </summary>
        public const float ALT_Y = -2.6f;   // alt katın yüzeyi
        /// <summary>
        /// Wider than the 10 m main floor, so the side stairs at x ±6.4 still stand over it; Bosluk
        /// splits it into 4 columns of 4.7.
        /// </summary>
        const float ALT_GEN = 18.8f;        // alt kat genişliği
        /// <summary>
        /// Run length of the current level. Kur sets it to its final z, and then Hazirla sets hedef
        /// − 6; with 5 modules both give 112, since the level runs from −6 to 112.
        /// </summary>
        public float Uzunluk { get; private set; }
        /// <summary>
        /// Offset of the current level's root along z, taken from Ofset in Hazirla.
        /// </summary>
        public float Z0 { get; private set; }
        /// <summary>
        /// Depth of one whole level. −1 means not yet sized, and any real hedef is at least 28, so
        /// it never matches and the next Hazirla clears and rebuilds.
        /// </summary>
        float boy = -1f;
        /// <summary>
        /// Ice state that outlives rebuilds; Kur reapplies it to each newly built level.
        /// </summary>
        bool buzlu;
        /// <summary>
        /// Maps level number to level root for every level currently built; Hazirla trims it to the
        /// window and Buz walks it.
        /// </summary>
        readonly Dictionary<int, Transform> kurulu = new Dictionary<int, Transform>();

        public float Ofset(int n)
        {
            // Levels are laid one boy apart, with level 1 at 0. Each level spans local −6 to boy −
            // 6, so level n ends exactly where level n + 1 begins; with boy = 118, level 3 sits at
            // 236 and starts at 230.
            return (n - 1) * boy;
        }

        /// Ayarlar ekranından dönüldüğünde parkuru yeniden üretmek için.
        public void Yenile()
        {
            // Only invalidates the size; nothing is destroyed until the next Hazirla call sees the
            // mismatch.
            boy = -1f;
        }

        void Awake()
        {
            I = this;
            // Subscribes only if the game manager's singleton already exists when this Awake runs;
            // otherwise Hazirla is not hooked to the event from here.
            if (GameManager.I) GameManager.I.SeviyeKuruluyor += Hazirla;
        }

        /// <summary>
        /// Makes level n playable. It ensures that levels n − 1 through n + 2 exist, clamped to 1
        /// and the last level, points Z0, Uzunluk and Baslangic at level n, and tells the stadium
        /// the total length. It has to run before Baslangic or Z0 are read for a new level.
        /// </summary>
        public void Hazirla(int n)
        {
            // Expected level depth from the current settings; with seviyeUzunlugu 5 it is 28 + 5 ×
            // 18 = 118.
            float hedef = 28f + GameSettings.Aktif.seviyeUzunlugu * MODUL;
            // A changed length invalidates every built level, because each level's offset depends
            // on boy.
            if (!Mathf.Approximately(hedef, boy))
            {
                // Each level is deactivated before Destroy because Destroy only takes effect at
                // the end of the frame; deactivating removes it from rendering and physics at
                // once. The if skips roots that Unity has already destroyed.
                foreach (Transform t in kurulu.Values)
                    if (t) { t.gameObject.SetActive(false); Destroy(t.gameObject); }
                kurulu.Clear();
                boy = hedef;
            }

            // Window of kept levels: for n = 1 it is 1–3, for n = 5 it is 4–7, and near the last
            // level the upper bound stops at SON_SEVIYE.
            int alt = Mathf.Max(1, n - 1), ust = Mathf.Min(GameManager.SON_SEVIYE, n + 2);
            // Keys are collected first because a Dictionary cannot be changed while it is being
            // enumerated.
            var silinecek = new List<int>();
            foreach (int s in kurulu.Keys)
                if (s < alt || s > ust) silinecek.Add(s);
            foreach (int s in silinecek)
            {
                // Unity's object truthiness treats an already destroyed root as false, so only
                // live roots are destroyed; the key is removed either way.
                if (kurulu[s]) { kurulu[s].gameObject.SetActive(false); Destroy(kurulu[s].gameObject); }
                kurulu.Remove(s);
            }

            // Missing levels are built in ascending order. Each Kur overwrites the shared build
            // fields, so afterwards they hold the state of the last level built, which is not
            // necessarily level n.
            for (int s = alt; s <= ust; s++)
                if (!kurulu.ContainsKey(s))
                {
                    // Build time per level is logged with a fixed prefix so it can be filtered in
                    // the console.
                    var st = Stopwatch.StartNew();
                    Kur(s);
                    UnityEngine.Debug.Log("SEVIYE_KUR " + s + " " + st.ElapsedMilliseconds + " ms");
                }
            // Z0 uses the current boy, which the first block has already made equal to hedef.
            Z0 = Ofset(n);
            Uzunluk = hedef - 6f;
            // Finds the spawn marker that Kur adds under each level root. For n between 1 and
            // SON_SEVIYE the window contains n, so its root was either kept or just built.
            Baslangic = kurulu[n].Find("Baslangic");
            if (GameManager.I) GameManager.I.baslangic = Baslangic;
            // Stadium length is the far end of the last level: its offset plus boy − 6.
            if (Stadyum.I)
                Stadyum.I.Uzunluk(Ofset(GameManager.SON_SEVIYE) + hedef - 6f);
        }

        public Transform Baslangic { get; private set; }

        // ====================================================================
        // SEVİYE KURULUMU
        // ====================================================================

        Transform kok;
        /// <summary>
        /// Level number of the level being built; Bitis reads it for its sign and hands it to the
        /// finish trigger.
        /// </summary>
        int kurulan;

        /// <summary>
        /// Re-seeded per level in Kur, so a level with the same number and length setting is
        /// rebuilt with the same random choices.
        /// </summary>
        System.Random rnd;
        /// <summary>
        /// Difficulty factor, from 1 at level 1 to 1.5 at level 100. Builders multiply speeds and
        /// amplitudes by it and divide intervals by it.
        /// </summary>
        float hk;   // seviyeye göre sertlik
        /// <summary>
        /// Theme of the level being built; materials and signs read its colours.
        /// </summary>
        Tema tema;

        /// <summary>
        /// When 0 or more, every module slot becomes the module with this enum index, while the bag
        /// draw still runs as usual.
        /// </summary>
        public static int ZorlaModul = -1;   // editör önizlemesi: tek modül

        // Seviyenin ilk modülü olmaması gereken, zemininde boşluk olan modüller
        static bool Bosluklu(Modul m)
        {
            // True for the six modules that lay their own partial floor (see ModulKur) instead of
            // a full 18 m Zemin; Kur keeps them out of the first slot.
            switch (m)
            {
                case Modul.Platform:
                case Modul.Lav:
                case Modul.Trambolin:
                case Modul.Karo:
                case Modul.Tahterevalli:
                case Modul.Piston:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Builds level n under a new root and registers it in kurulu. It sets the shared fields
        /// that every builder below reads, so these must be assigned before any geometry is made.
        /// The modules then run front to back, so the gap records in bosluklar and acikliklar are
        /// complete before Kenarlar and Iskele read them.
        /// </summary>
        public void Kur(int n)
        {
            kok = new GameObject("Seviye_" + n).transform;
            kok.SetParent(transform, false);
            kok.localPosition = new Vector3(0f, 0f, Ofset(n));
            // Registered before any content is added, so Hazirla and Buz see the root even while
            // it fills.
            kurulu[n] = kok;
            kurulan = n;
            // Fixed seed per level number: level 2 gets the same sequence of modules, positions
            // and phases each time it is built with the same length setting.
            rnd = new System.Random(n * 7919 + 17);
            // (n − 1)/99 maps level 1 to 0 and level 100 to 1; level 51 gives 0.505 and hk 1.2525.
            float ilerleme = (n - 1) / 99f;
            hk = 1f + 0.5f * ilerleme;
            // Themes cycle every five levels, so levels 1, 6 and 11 share the first theme.
            tema = TEMALAR[(n - 1) % TEMALAR.Length];
            // The gap and opening lists are per level and must start empty, or Kenarlar and Iskele
            // would cut holes left over from the previous build.
            bosluklar.Clear();
            acikliklar.Clear();

            // Start floor from −6 to 8. The arch stands at 0, between the spawn marker at −2 and
            // the first module at 8.
            float z = -6f;
            Zemin(z, 14f, true);
            Kemer(z + 6f, "SEVİYE " + n, tema.neon);
            z += 14f;

            int adet = GameSettings.Aktif.seviyeUzunlugu;
            var acik = new List<Modul>();
            // A module is available once n reaches its ACILIS value. At level 1 only Kutular,
            // Torba and YikimTopu are in; at level 3 there are six.
            for (int i = 0; i < ACILIS.Length; i++)
                if (n >= ACILIS[i]) acik.Add((Modul)i);

            // Torba usulü: açık modüller karıştırılır, torba boşalınca yeniden doldurulur
            var torba = new List<Modul>();
            // Null on the first pick, so the repeat check cannot match anything yet.
            Modul? onceki = null;
            for (int i = 0; i < adet; i++)
            {
                // The bag is refilled with every available module only when it is empty, so each
                // available module comes up once per round before any repeats.
                if (torba.Count == 0)
                {
                    torba.AddRange(acik);
                    // In-place Fisher–Yates shuffle driven by the level's seeded generator.
                    for (int j = torba.Count - 1; j > 0; j--)
                    {
                        int r = rnd.Next(j + 1);
                        Modul t = torba[j];
                        torba[j] = torba[r];
                        torba[r] = t;
                    }
                    // Bu seviyede yeni açılan modüller başa yakın gelsin
                    if (i == 0 && n > 1)
                        foreach (Modul yeni in torba.FindAll(x => ACILIS[(int)x] == n))
                        {
                            // Runs only on the first fill of levels after 1. Each module whose
                            // unlock level is exactly n is moved to index 1, so it is drawn first
                            // or second; if nothing else is left in the bag, the index falls to 0.
                            torba.Remove(yeni);
                            torba.Insert(Mathf.Min(1, torba.Count), yeni);
                        }
                }
                // Picks the first bag entry that is not the previous module and, in the first
                // slot, not a gap module. If every entry but the last fails, the last is taken
                // even if it breaks those rules. Example: bag [Lav, Kutular, …] at i = 0 skips Lav
                // and takes Kutular.
                int k = 0;
                while (k < torba.Count - 1 && (torba[k] == onceki || (i == 0 && Bosluklu(torba[k])))) k++;
                Modul m = torba[k];
                torba.RemoveAt(k);
                // Applied after the bag removal, so forcing a module does not change which modules
                // the bag hands out.
                if (ZorlaModul >= 0) m = (Modul)ZorlaModul;
                ModulKur(m, z, n);
                onceki = m;
                // Modules abut: slot i covers z = 8 + 18i to 26 + 18i.
                z += MODUL;
            }

            // End floor with the finish gate 8 m into it; with 5 modules z goes 98 → 112, matching
            // hedef − 6.
            Zemin(z, 14f, true);
            Bitis(z + 8f);
            z += 14f;
            Uzunluk = z;
            // Railings, scaffolding and billboards run over the whole level from −6 to the end,
            // and they read the gap lists the modules filled.
            Kenarlar(-6f, z);
            Iskele(-6f, z);
            Reklamlar(-6f, z, n);

            // Spawn marker 2 m before the start arch and slightly above the floor; Hazirla looks
            // it up by this name.
            var bas = new GameObject("Baslangic").transform;
            bas.SetParent(kok, false);
            bas.localPosition = new Vector3(0f, 0.05f, -2f);
            // A level built while ice is on gets ice floors at once.
            if (buzlu) BuzUygula(kok, true);
        }

        /// <summary>
        /// Thin wrappers over the material helpers. The theme-derived materials put the colour's
        /// hex code in their name, so each theme colour gets its own named material.
        /// </summary>
        Material Mat(string ad, Color c, float p = 0.5f, float metal = 0f) { return Malzeme.Al(ad, c, p, metal); }
        Material Neon(Color c, float g = 2.5f) { return Malzeme.Isikli("Neon", c, c * g); }
        /// <summary>
        /// Steel colour: the theme's second colour moved 25% toward white.
        /// </summary>
        Material Celik { get { var c = Color.Lerp(tema.ikinci, Color.white, 0.25f); return Mat("BoyaCelik" + ColorUtility.ToHtmlStringRGB(c), c, 0.6f, 0.15f); } }
        Material Boyali(Color c) { return Malzeme.Doku("panjur", c, 1.6f, 0.8f); }
        // Hafif gri karışımlı, doygun tema renginde deri minder
        Material Minder(Color c)
        {
            // Moves the colour 8% toward its own grey and brightens it by 1.1. Pure red (1, 0, 0)
            // has grayscale about 0.3 and ends near (1.04, 0.03, 0.03).
            float g = c.grayscale;
            return Malzeme.Doku("deri", Color.Lerp(c, new Color(g, g, g), 0.08f) * 1.1f, 1.4f, 0.5f);
        }
        /// <summary>
        /// Rubber floor colour: a near-white blended 12% toward the theme's second colour.
        /// </summary>
        Material Kaucuk { get { var c = Color.Lerp(new Color(0.93f, 0.94f, 0.96f), tema.ikinci, 0.12f); return Malzeme.Al("PistAcik" + ColorUtility.ToHtmlStringRGB(c), c, 0.35f, 0f); } }
        Material Tahta { get { return Malzeme.Doku("tahta", new Color(0.92f, 0.86f, 0.8f), 1.2f, 0.7f); } }
        Material Kontra { get { return Malzeme.Doku("kontra", new Color(0.95f, 0.9f, 0.85f), 2.4f, 0.7f); } }
        Material SariBoya { get { return Mat("SariBoya", new Color(0.95f, 0.72f, 0.06f), 0.45f, 0f); } }
        Material SiyahBoya { get { return Mat("SiyahBoya", new Color(0.04f, 0.04f, 0.045f), 0.4f, 0f); } }
        GameObject Kutu(Transform ust, string ad, Vector3 p, Vector3 o, Material m, bool carp = true)
        {
            // A null parent falls back to the current level root; Unity's object truthiness also
            // treats a destroyed parent as null.
            return Malzeme.Sekil(PrimitiveType.Cube, ad, ust ? ust : kok, p, o, m, carp);
        }
        GameObject Boru(Transform ust, string ad, Vector3 a, Vector3 b, float cap, Material m)
        {
            // Unity's cylinder is 2 units tall at y scale 1, so half the length goes into y. A
            // pipe from x −3.8 to 3.8 gets y scale 3.8 at the midpoint, and it is created without
            // a collider.
            var g = Malzeme.Sekil(PrimitiveType.Cylinder, ad, ust ? ust : kok,
                (a + b) / 2f, new Vector3(cap, (b - a).magnitude / 2f, cap), m, false);
            // Turns the cylinder's up axis onto the segment direction.
            g.transform.localRotation = Quaternion.FromToRotation(Vector3.up, b - a);
            return g;
        }

        void UyariSerit(Transform ust, Vector3 merkez, float boy, bool zBoyunca,
                        float kalinlik = 0.12f, float h = 0.012f, int n = 0)
        {
            // When n is not given, stripes come out about 0.5 long (boy 8.8 would give 18). At
            // least 2 are made so the pattern alternates.
            if (n <= 0) n = Mathf.Max(2, Mathf.RoundToInt(boy / 0.5f));
            float a = boy / n;
            for (int i = 0; i < n; i++)
            {
                // Centre of stripe i, starting half a stripe in from −boy/2; for boy 8.8 and n 16
                // each stripe is 0.55 long and the first centre is −4.125.
                float t = -boy / 2f + a * (i + 0.5f);
                Vector3 p = merkez + (zBoyunca ? new Vector3(0f, 0f, t) : new Vector3(t, 0f, 0f));
                // Even stripes are yellow and odd ones black, with no colliders.
                Kutu(ust, "Uyari", p,
                     zBoyunca ? new Vector3(kalinlik, h, a) : new Vector3(a, h, kalinlik),
                     i % 2 == 0 ? SariBoya : SiyahBoya, false);
            }
        }

        void Zemin(float z0, float boy, bool platform)
        {
            // 1 thick with its top at y 0, the running surface every module builds on. Platform
            // floors use plywood and module floors the rubber material.
            Kutu(kok, "Zemin", new Vector3(0f, -0.5f, z0 + boy / 2f),
                new Vector3(GEN, 1f, boy), platform ? Kontra : Kaucuk);
            for (int s = -1; s <= 1; s += 2)
            {
                // Kenardaki çelik profil + zeminin kendi sarı şeridi
                Kutu(kok, "KenarProfil", new Vector3(s * 5.06f, -0.45f, z0 + boy / 2f),
                     new Vector3(0.14f, 1.1f, boy), Celik, false);
                Kutu(kok, "Cizgi", new Vector3(s * 4.7f, 0.004f, z0 + boy / 2f),
                     new Vector3(0.1f, 0.01f, boy), SariBoya, false);
            }
            // Three white cross stripes at 2.5, 7 and 11.5 m into a 14 m platform floor.
            if (platform)
                for (int i = 0; i < 3; i++)
                    Kutu(kok, "PlatformSerit", new Vector3(0f, 0.004f, z0 + 2.5f + i * 4.5f),
                         new Vector3(9f, 0.01f, 0.12f), Mat("BeyazBoya", new Color(0.85f, 0.85f, 0.85f), 0.4f, 0f), false);
            // Narrower steel underside below the floor, without a collider.
            Kutu(kok, "Alt", new Vector3(0f, -1.25f, z0 + boy / 2f),
                 new Vector3(8f, 0.5f, boy), Celik, false);
        }

        void Iskele(float z0, float z1)
        {
            Material m = Celik;
            // Posts run from the ground at −3 up to −1.5 under the floor.
            float tabanY = SAHA_Y, ustY = -1.5f;
            // One pair of posts every 6 m from z0 + 2 while at least 1 m short of z1; for z0 = −6
            // they stand at −4, 2, 8, …
            for (float z = z0 + 2f; z <= z1 - 1f; z += 6f)
            {
                // No posts within 0.6 of a floor gap, where the lower deck or pool lies.
                if (BosluktaMi(z, 0.6f)) continue;
                for (int s = -1; s <= 1; s += 2)
                {
                    // Posts at x ±3.8, inside the 8 m underside.
                    float x = s * 3.8f;
                    Malzeme.Sekil(PrimitiveType.Cylinder, "Direk", kok,
                        new Vector3(x, (tabanY + ustY) / 2f, z), new Vector3(0.32f, (ustY - tabanY) / 2f, 0.32f), m, false);
                    Kutu(kok, "Taban", new Vector3(x, tabanY + 0.05f, z), new Vector3(1f, 0.1f, 1f), m, false);
                }
                for (float yy = tabanY + 4f; yy < ustY; yy += 4.5f)
                {
                    Boru(kok, "Kusak", new Vector3(-3.8f, yy, z), new Vector3(3.8f, yy, z), 0.14f, m);
                    if (z + 6f <= z1 - 1f)
                        for (int s = -1; s <= 1; s += 2)
                            Boru(kok, "Capraz", new Vector3(s * 3.8f, yy, z), new Vector3(s * 3.8f, Mathf.Min(yy + 4.5f, ustY), z + 6f), 0.1f, m);
                }
            }
        }

        void Kenarlar(float z0, float z1)
        {
            // One shared white material for every post and rail of this level.
            Material korkuluk = Mat("KorkulukBoya", new Color(0.98f, 0.98f, 0.98f), 0.6f, 0.2f);
            for (int s = -1; s <= 1; s += 2)
            {
                // Rails at x ±5.12, just outside the floor's side profiles at ±5.06.
                float x = s * 5.12f;
                var parcalar = new List<Vector2>();
                // Builds rail segments as the complement of the stair openings. Openings arrive in
                // build order, which is increasing z.
                float son = z0;
                foreach (Vector2 a in acikliklar)
                {
                    // Example: with z0 −6, z1 112 and one opening (40, 42), the segments are (−6,
                    // 40) and (42, 112).
                    if (a.x > son) parcalar.Add(new Vector2(son, a.x));
                    // Max keeps son from moving backwards if openings overlap.
                    son = Mathf.Max(son, a.y);
                }
                if (z1 > son) parcalar.Add(new Vector2(son, z1));

                // Merdiven açıklıkları dışında korkuluk dikmeleri
                for (float z = z0; z <= z1; z += 2.5f)
                    if (!AciklikMi(z))
                        Malzeme.Sekil(PrimitiveType.Cylinder, "Dikme", kok,
                            new Vector3(x, 0.55f, z), new Vector3(0.07f, 0.55f, 0.07f), korkuluk, false);

                foreach (Vector2 p in parcalar)
                {
                    // Segments under 0.2 m get neither rails nor a wall.
                    if (p.y - p.x < 0.2f) continue;
                    Boru(kok, "Korkuluk", new Vector3(x, 1.1f, p.x), new Vector3(x, 1.1f, p.y), 0.08f, korkuluk);
                    // Each segment gets an upper rail at 1.1 and a lower rail at 0.55, the same
                    // height as the post tops.
                    Boru(kok, "AltKorkuluk", new Vector3(x, 0.55f, p.x), new Vector3(x, 0.55f, p.y), 0.05f, korkuluk);
                    // Oyuncuyu ve topları içeride tutan görünmez duvar
                    var d = new GameObject("Duvar") { layer = 2 };
                    // The invisible wall is on layer 2, Unity's Ignore Raycast layer. It sits 0.2
                    // outside the rail, is 6 tall and is centred at y 2.5.
                    d.transform.SetParent(kok, false);
                    d.transform.localPosition = new Vector3(x + s * 0.2f, 2.5f, (p.x + p.y) / 2f);
                    // Wall depth equals the segment length, so the wall stops at stair openings.
                    d.AddComponent<BoxCollider>().size = new Vector3(0.4f, 6f, p.y - p.x);
                }
            }
        }

        // Modüler ızgara direk + tüp kafes
        void Kafes(Transform g, float yuk, float gen)
        {
            // Two four-pipe towers at x ±gen/2, braced by diagonals every 1.2 m and joined by two
            // pairs of top beams at yuk and yuk + 0.5 that reach 0.3 past each tower.
            Material m = Celik;
            for (int s = -1; s <= 1; s += 2)
                for (int t = -1; t <= 1; t += 2)
                {
                    // Each tower has its four legs at ±0.25 in x and z around its centre.
                    Boru(g, "Ayak", new Vector3(s * gen / 2f + t * 0.25f, 0f, -0.25f), new Vector3(s * gen / 2f + t * 0.25f, yuk, -0.25f), 0.1f, m);
                    Boru(g, "Ayak", new Vector3(s * gen / 2f + t * 0.25f, 0f, 0.25f), new Vector3(s * gen / 2f + t * 0.25f, yuk, 0.25f), 0.1f, m);
                }
            // Diagonal braces start at 0.6 and rise 0.6 across the 0.5 tower width; for yuk 6.2
            // they start at 0.6, 1.8, … 5.4.
            for (int s = -1; s <= 1; s += 2)
                for (float y = 0.6f; y < yuk; y += 1.2f)
                    Boru(g, "Kafes", new Vector3(s * gen / 2f - 0.25f, y, -0.25f), new Vector3(s * gen / 2f + 0.25f, y + 0.6f, 0.25f), 0.05f, m);
            for (int t = -1; t <= 1; t += 2)
            {
                Boru(g, "Ust", new Vector3(-gen / 2f - 0.3f, yuk, t * 0.25f), new Vector3(gen / 2f + 0.3f, yuk, t * 0.25f), 0.1f, m);
                Boru(g, "Ust", new Vector3(-gen / 2f - 0.3f, yuk + 0.5f, t * 0.25f), new Vector3(gen / 2f + 0.3f, yuk + 0.5f, t * 0.25f), 0.1f, m);
            }
        }

        void Kemer(float z, string yazi, Color renk)
        {
            var g = new GameObject("Kemer").transform;
            g.SetParent(kok, false);
            // Arch root placed at z on the level root; all its parts are local to it.
            g.localPosition = new Vector3(0f, 0f, z);
            Kafes(g, 6.2f, 11.2f);
            // Sign board centred 7.2 above the floor, just above the 6.2 truss top.
            Kutu(g, "Pano", new Vector3(0, 7.2f, 0), new Vector3(9f, 1.5f, 0.3f), Boyali(tema.ikinci));
            // Işıklı pano + çift yüzlü yazı
            Kutu(g, "LED", new Vector3(0, 7.2f, -0.16f), new Vector3(8.6f, 1.2f, 0.02f),
                 Malzeme.Isikli("LedYuz", new Color(0.05f, 0.12f, 0.35f), new Color(0.04f, 0.1f, 0.3f)), false);
            // The LED faces sit 0.16 in front of and behind the 0.3 thick board, one per side.
            Kutu(g, "LED2", new Vector3(0, 7.2f, 0.16f), new Vector3(8.6f, 1.2f, 0.02f),
                 Malzeme.Isikli("LedYuz", new Color(0.05f, 0.12f, 0.35f), new Color(0.04f, 0.1f, 0.3f)), false);
            // Text goes 0.19 in front of the board, and CiftYazi adds a mirrored copy 0.38 further
            // back, so the level number reads from both directions.
            CiftYazi(g, yazi, new Vector3(0, 7.2f, -0.19f), 0.11f, renk, 0.38f);
        }

        /// <summary>
        /// Makes a centred TextMesh under ust and gives it the shared text material; it is static,
        /// so it works without a level being built.
        /// </summary>
        public static TextMesh Yazi(Transform ust, string metin, Vector3 p, float boy, Color renk)
        {
            var g = new GameObject("Yazi");
            g.transform.SetParent(ust, false);
            g.transform.localPosition = p;
            g.transform.localRotation = Quaternion.identity;
            var t = g.AddComponent<TextMesh>();
            // Uses the HUD's bold font when a HUD exists, and otherwise loads one from Resources.
            var f = HUD.I ? HUD.I.Kalin : Resources.Load<Font>("Fonts/Oswald");
            // Büyük punto + küçük karakter boyu: parkur yazıları keskin görünsün
            t.font = f; t.text = metin; t.fontSize = 96; t.characterSize = boy;
            t.anchor = TextAnchor.MiddleCenter; t.alignment = TextAlignment.Center;
            t.color = renk;
            // The shared material replaces the font's default one; see YaziMalzeme.
            g.GetComponent<MeshRenderer>().sharedMaterial = YaziMalzeme(f);
            return t;
        }

        /// Yazı malzemesi bir kez oluşturulup paylaşılır.
        static Material yaziMat;
        static Font yaziFont;
        /// <summary>
        /// Returns one shared material for all texts when the custom shader loads, and otherwise
        /// the font's own material.
        /// </summary>
        static Material YaziMalzeme(Font f)
        {
            var shader = Resources.Load<Shader>("Shaders/KaosYazi");
            if (!shader) return f.material;
            // A new material is made only on first use or when a different font is passed. The
            // textureRebuilt handler copies the font's atlas texture into it whenever that font
            // rebuilds its atlas, which dynamic fonts do as new characters are added.
            if (yaziMat == null || yaziFont != f)
            {
                yaziMat = new Material(shader);
                yaziFont = f;
                Font.textureRebuilt += yf => { if (yf == yaziFont && yaziMat) yaziMat.mainTexture = yf.material.mainTexture; };
            }
            // The texture is refreshed on every call, since the atlas may have changed since the
            // last text.
            yaziMat.mainTexture = f.material.mainTexture;
            return yaziMat;
        }

        // Çift yüzlü yazı (pankart): ikinci yazı kalınlık kadar arkada, ters çevrilmiş.
        static void CiftYazi(Transform ust, string metin, Vector3 p, float boy, Color renk, float kalinlik)
        {
            Yazi(ust, metin, p, boy, renk);
            // The back copy is turned 180° about y so the text reads correctly from the far side.
            Yazi(ust, metin, p + new Vector3(0, 0, kalinlik), boy, renk).transform.localRotation = Quaternion.Euler(0, 180f, 0);
        }

        void Bitis(float z)
        {
            var g = new GameObject("Bitis").transform;
            g.SetParent(kok, false);
            // The gate sits on the end floor, 8 m into it.
            g.localPosition = new Vector3(0f, 0f, z);
            Kafes(g, 6.2f, 11.2f);
            // The finish board spans the full 10 m floor width, wider than the start arch's 9 m
            // board.
            Kutu(g, "Pano", new Vector3(0, 7.2f, 0), new Vector3(GEN, 1.6f, 0.3f), Boyali(tema.ikinci));
            Kutu(g, "LED", new Vector3(0, 7.2f, -0.16f), new Vector3(9.6f, 1.3f, 0.02f),
                 Malzeme.Isikli("LedYuz", new Color(0.05f, 0.12f, 0.35f), new Color(0.04f, 0.1f, 0.3f)), false);
            Kutu(g, "LED2", new Vector3(0, 7.2f, 0.16f), new Vector3(9.6f, 1.3f, 0.02f),
                 Malzeme.Isikli("LedYuz", new Color(0.05f, 0.12f, 0.35f), new Color(0.04f, 0.1f, 0.3f)), false);
            // Son seviyede (100) yazı "BİTİŞ"; önceki seviyelerde "CHECKPOINT"
            bool son = kurulan >= GameManager.SON_SEVIYE;
            // The last level shows the finish word in gold and larger; every other level shows a
            // green checkpoint label.
            CiftYazi(g, son ? "BİTİŞ" : "CHECKPOINT", new Vector3(0, 7.2f, -0.19f), son ? 0.13f : 0.1f, son ? new Color(1f, 0.85f, 0.2f) : new Color(0.45f, 1f, 0.55f), 0.38f);
            // Bayrak + dama
            Material beyaz = Mat("Beyaz", new Color(0.9f, 0.9f, 0.9f), 0.4f, 0f), siyah = SiyahBoya;
            // 22 × 2 checker squares of 0.5 hang below the board from x −5.25 to 5.25, at heights
            // 5.95 and 5.45.
            for (int i = 0; i < 22; i++)
                for (int j = 0; j < 2; j++)
                    Kutu(g, "Bayrak", new Vector3(-5.25f + i * 0.5f, 5.95f - j * 0.5f, 0), new Vector3(0.5f, 0.5f, 0.03f),
                        (i + j) % 2 == 0 ? beyaz : siyah, false);
            // 10 × 2 one-metre checker tiles painted on the floor around the gate, from x −4.5 to
            // 4.5.
            for (int i = 0; i < 10; i++)
                for (int j = 0; j < 2; j++)
                    Kutu(g, "Dama", new Vector3(-4.5f + i, 0.006f, -0.5f + j), new Vector3(1f, 0.01f, 1f),
                        (i + j) % 2 == 0 ? beyaz : siyah, false);
            // Bitiş tetiği (oyuncu içeri girince galibiyet)
            var tetik = new GameObject("Tetik");
            tetik.transform.SetParent(g, false);
            // Trigger 10 wide, 5 tall and 1.5 deep, centred 0.5 past the gate line.
            tetik.transform.localPosition = new Vector3(0, 2.5f, 0.5f);
            var bc = tetik.AddComponent<BoxCollider>();
            bc.size = new Vector3(GEN, 5f, 1.5f);
            bc.isTrigger = true;
            // The trigger is tagged with kurulan, which Kur set before calling Bitis.
            tetik.AddComponent<FinishGate>().seviye = kurulan;
        }

        /// <summary>
        /// Uniform float in [a, b) from the level's seeded generator. Every call advances the
        /// sequence, so adding or removing an R call shifts all later random choices of the level.
        /// </summary>
        float R(float a, float b) { return a + (float)rnd.NextDouble() * (b - a); }

        void ModulKur(Modul m, float z0, int n)
        {
            // The gap modules (Platform, Lav, Trambolin, Karo, Tahterevalli, Piston) lay their own
            // partial floor; every other module first lays a full 18 m floor.
            switch (m)
            {
                case Modul.Kutular:
                    Zemin(z0, MODUL, false);
                    Kutular(z0);
                    break;
                case Modul.RampaBar:
                    Zemin(z0, MODUL, false);
                    RampaBar(z0);
                    break;
                case Modul.Cekic:
                    Zemin(z0, MODUL, false);
                    Cekicler(z0);
                    break;
                case Modul.Supurge:
                    Zemin(z0, MODUL, false);
                    Supurge(z0);
                    break;
                case Modul.Platform:
                    Platformlar(z0);
                    break;
                case Modul.Lazer:
                    Zemin(z0, MODUL, false);
                    Lazerler(z0);
                    break;
                case Modul.Pres:
                    Zemin(z0, MODUL, false);
                    Presler(z0);
                    break;
                case Modul.Top:
                    Zemin(z0, MODUL, false);
                    Toplar(z0);
                    break;
                case Modul.Lav:
                    Lav(z0);
                    break;
                case Modul.Itici:
                    Zemin(z0, MODUL, false);
                    Iticiler(z0);
                    break;
                case Modul.Bant:
                    Zemin(z0, MODUL, false);
                    Bant(z0);
                    break;
                case Modul.Torba:
                    Zemin(z0, MODUL, false);
                    Torbalar(z0);
                    break;
                case Modul.Pervane:
                    Zemin(z0, MODUL, false);
                    Pervaneler(z0);
                    break;
                case Modul.Trambolin:
                    TrambolinCukur(z0);
                    break;
                case Modul.Kutuk:
                    Zemin(z0, MODUL, false);
                    Kutukler(z0);
                    break;
                case Modul.Karo:
                    DusenKarolar(z0);
                    break;
                case Modul.Duvar:
                    Zemin(z0, MODUL, false);
                    KapananDuvarlar(z0);
                    break;
                case Modul.Tahterevalli:
                    Tahterevalliler(z0);
                    break;
                case Modul.Piston:
                    PistonZemin(z0);
                    break;
                case Modul.YikimTopu:
                    Zemin(z0, MODUL, false);
                    YikimToplari(z0);
                    break;
            }
        }

        // Ahşap kutu: kenarlarında koyu çıtalar.
        GameObject Sandik(Transform ust, Vector3 p, Vector3 o)
        {
            // Crate body with a collider; the dark battens are its children and have none.
            GameObject g = Kutu(ust, "Kutu", p, o, Tahta);
            Material koyu = Malzeme.Doku("tahta", new Color(0.55f, 0.45f, 0.36f), 1.2f, 0.6f);
            // kalin / o.y expresses the 0.09 batten thickness relative to the box size. For o.y =
            // 1.6 that is about 0.056, and a batten centre at 0.5 × (1 − 0.056) ≈ 0.472 puts its
            // outer face at 0.5.
            float kalin = 0.09f;
            // The first loop puts four battens along x on the top and bottom edges, and the second
            // puts four along y on the vertical edges; the 1.02 length lets them stick out
            // slightly past the faces.
            foreach (float sx in new float[] { -0.5f, 0.5f })
                foreach (float sz in new float[] { -0.5f, 0.5f })
                    Kutu(g.transform, "Cita", new Vector3(0f, sx * (1f - kalin / o.y), sz * (1f - kalin / o.z)),
                        new Vector3(1.02f, kalin / o.y, kalin / o.z), koyu, false);
            foreach (float sy in new float[] { -0.5f, 0.5f })
                foreach (float sz in new float[] { -0.5f, 0.5f })
                    Kutu(g.transform, "Cita", new Vector3(sy * (1f - kalin / o.x), 0f, sz * (1f - kalin / o.z)),
                        new Vector3(kalin / o.x, 1.02f, kalin / o.z), koyu, false);
            return g;
        }

        void Kutular(float z0)
        {
            // 4 to 6 boxes spread over 14 m after a 2 m margin; with n = 4 they stand at z0 + 2,
            // 5.5, 9 and 12.5.
            int n = 4 + rnd.Next(3);
            for (int i = 0; i < n; i++)
            {
                // Each box is 1 m or 1.6 m tall, with even odds.
                float h = rnd.NextDouble() < 0.5 ? 1f : 1.6f;
                float gen = R(1.2f, 2.6f);
                // Resting x lies in ±3.6; moving boxes replace it with 0 below.
                Vector3 p = new Vector3(R(-3.6f, 3.6f), h / 2f, z0 + 2f + i * (MODUL - 4f) / n);
                // Every third box (i = 2, 5) is a cushion in a theme colour and the rest are
                // crates; with n = 4 the order is crate, moving crate, cushion, moving crate.
                GameObject o = (i % 3 == 2)
                    ? Kutu(kok, "Kutu", p, new Vector3(gen, h, 1.4f), Minder(i % 2 == 0 ? tema.vurgu : tema.ikinci))
                    : Sandik(kok, p, new Vector3(gen, h, 1.4f));
                // Odd boxes move. They are re-centred at x 0 so the amplitude 4.6 - gen/2 keeps the
                // outer edge at ±4.6, inside the 10 m floor. For gen = 2 the amplitude is 3.6.
                if (i % 2 == 1)
                {
                    o.transform.localPosition = new Vector3(0f, h / 2f, p.z);
                    // The Rigidbody and the carrier component let players stand on the moving box
                    // and be carried.
                    o.AddComponent<Rigidbody>();
                    var hr = o.AddComponent<Hareket>();
                    hr.tur = HareketTuru.GidipGel;
                    hr.mesafe = new Vector3(4.6f - gen / 2f, 0, 0);
                    // Speed grows with hk, and the random phase keeps the boxes of one module out
                    // of step.
                    hr.hiz = 1.1f * hk;
                    hr.faz = R(0f, 6.28f);
                    o.AddComponent<TasiyiciZemin>();
                }
            }
        }

        void RampaBar(float z0)
        {
            // Rampayla alçak platforma çıkılıyor, platformun üstündeki alçak
            // çubuğun altından kayılıyor, sonra aşağı rampadan iniliyor.
            Material m = Kontra;
            // Yukarı rampa (zeminden platform yüksekliğine)
            Kutu(kok, "Rampa", new Vector3(0f, 0.55f, z0 + 3.5f), new Vector3(9f, 0.3f, 5.2f), m)
                .transform.localRotation = Quaternion.Euler(-13f, 0, 0);
            // Platform (sabit yükseklik)
            Kutu(kok, "Ust", new Vector3(0f, 1.05f, z0 + 8.5f), new Vector3(9f, 0.3f, 5f), m);
            // Aşağı rampa
            Kutu(kok, "Inis", new Vector3(0f, 0.55f, z0 + 13.4f), new Vector3(9f, 0.3f, 5f), m)
                .transform.localRotation = Quaternion.Euler(13f, 0, 0);

            // Alçak çubuk platformun ortasında; sabit yönde (geri) itiyor.
            var g = Kutu(kok, "AlcakCubuk", new Vector3(0f, 2.9f, z0 + 8.5f),
                         new Vector3(9.4f, 0.4f, 0.4f), Minder(tema.vurgu));
            // The bar pushes straight back along −z with force 6 and lift 1, whatever the contact
            // direction, with bombaDusur off.
            var engel = g.AddComponent<Engel>();
            engel.itme = 6f; engel.yukari = 1f; engel.hareketYonunde = false;
            engel.sabitYon = Vector3.back; engel.bombaDusur = false;
            // Two legs at x ±4.6 run from the deck top at 1.2 up to 2.9 and hold the bar.
            for (int s = -1; s <= 1; s += 2)
                Malzeme.Sekil(PrimitiveType.Cylinder, "Ayak", kok, new Vector3(s * 4.6f, 2.05f, z0 + 8.5f),
                    new Vector3(0.2f, 0.85f, 0.2f), Celik, false);
            // "KAY" işareti platformun üstünde, rampaya dönük tarafta
            // y 1.215 is just above the platform top at 1.2 (1.05 + 0.15). The text is then laid
            // flat by turning it 90° about x.
            var isaret = Yazi(kok, "KAY", new Vector3(0f, 1.215f, z0 + 6.9f),
                         0.11f, new Color(1f, 0.85f, 0.15f));
            isaret.name = "KayIsareti";
            // Laid flat facing up on the deck, 1.6 before the bar.
            isaret.transform.localRotation = Quaternion.Euler(90f, 0, 0);
            // Çubuğun ön yüzünde de küçük "KAY" yazısı
            Yazi(kok, "KAY", new Vector3(0f, 2.9f, z0 + 8.5f - 0.21f), 0.03f, new Color(1f, 0.95f, 0.6f));
        }

        void Cekicler(float z0)
        {
            // Two or three hammers spread evenly over 12 m: n = 2 gives z0 + 3 and 15, and n = 3
            // gives 3, 9 and 15. Max(1, n − 1) keeps the divisor non-zero.
            int n = rnd.NextDouble() < 0.5 ? 2 : 3;
            Material m = Celik, minder = Minder(tema.vurgu);
            for (int i = 0; i < n; i++)
            {
                float z = z0 + 3f + i * (MODUL - 6f) / Mathf.Max(1, n - 1);
                var kafesG = new GameObject("CekicKafes").transform;
                kafesG.SetParent(kok, false);
                kafesG.localPosition = new Vector3(0, 0f, z);

                // Each hammer frame has two tall posts at x ±5.6, outside the 10 m floor, and a
                // crossbar at 8.3.
                for (int s = -1; s <= 1; s += 2)
                    Boru(kafesG, "Ayak", new Vector3(s * 5.6f, 0f, 0f), new Vector3(s * 5.6f, 8.4f, 0f), 0.3f, m);
                Boru(kafesG, "Dayanak", new Vector3(-5.8f, 8.3f, 0f), new Vector3(5.8f, 8.3f, 0f), 0.4f, m);

                var mil = new GameObject("CekicMil");
                mil.transform.SetParent(kok, false);
                // Pivot at height 8. The hammer swings about the z axis, so it sweeps sideways
                // across the track with a 62° amplitude.
                mil.transform.localPosition = new Vector3(0f, 8f, z);
                var h = mil.AddComponent<Hareket>();
                h.tur = HareketTuru.Salinim; h.eksen = Vector3.forward;
                // Phases differ by 1.7 plus jitter, so neighbouring hammers do not swing together.
                h.aci = 62f; h.hiz = 1.6f * hk; h.faz = i * 1.7f + R(0, 1f);

                // The arm runs 6.6 down from the pivot (centre −3.3, half length 3.3).
                Malzeme.Sekil(PrimitiveType.Cylinder, "Kol", mil.transform, new Vector3(0, -3.3f, 0), new Vector3(0.2f, 3.3f, 0.2f), m, false);
                // The head centre is at 8 − 6.6 = 1.4 above the floor, and the head is 2.6 long
                // once turned 90° about z to lie along x. Only the head has a collider and the
                // obstacle component.
                var kafa = Malzeme.Sekil(PrimitiveType.Cylinder, "CekicKafa", mil.transform, new Vector3(0, -6.6f, 0),
                    new Vector3(1.6f, 1.3f, 1.6f), minder, true);
                kafa.transform.localRotation = Quaternion.Euler(0, 0, 90f);
                // End caps at ±0.99 of the head's local half-height, and a yellow band in the
                // middle.
                for (int s = -1; s <= 1; s += 2)
                    Malzeme.Sekil(PrimitiveType.Cylinder, "Kapak", kafa.transform, new Vector3(0, s * 0.99f, 0),
                        new Vector3(1.04f, 0.03f, 1.04f), m, false);
                Malzeme.Sekil(PrimitiveType.Cylinder, "Bant", kafa.transform, Vector3.zero,
                    new Vector3(1.03f, 0.08f, 1.03f), SariBoya, false);
                var e = kafa.AddComponent<Engel>();
                e.itme = 12f; e.yukari = 5f; e.bayginlik = 1.8f;
            }
        }

        void Supurge(float z0)
        {
            // Two sweepers once hk exceeds 1.4, which happens from level 81 (hk 1.404); level 80
            // gives 1.399.
            int n = hk > 1.4f ? 2 : 1;
            for (int i = 0; i < n; i++)
            {
                // One sweeper at the module middle, or two at 4.5 and 13.5.
                float z = z0 + (n == 1 ? 9f : 4.5f + i * 9f);
                Malzeme.Sekil(PrimitiveType.Cylinder, "Gobek", kok, new Vector3(0, 0.6f, z),
                    new Vector3(1f, 0.6f, 1f), Boyali(new Color(0.9f, 0.7f, 0.1f)));
                var d = new GameObject("Supurge");
                d.transform.SetParent(kok, false);
                d.transform.localPosition = new Vector3(0f, 0.55f, z);
                var h = d.AddComponent<Hareket>();
                h.tur = HareketTuru.Donme; h.eksen = Vector3.up;
                // Neighbouring sweepers get opposite signs; the angle value scales with hk while
                // hiz stays 1.
                h.aci = (i % 2 == 0 ? 95f : -95f) * hk; h.hiz = 1f; h.faz = R(0f, 3f);
                // The 9.4 m arm is centred on the hub and spans almost the full 10 m floor width.
                var kol = Kutu(d.transform, "Kol", Vector3.zero, new Vector3(9.4f, 0.45f, 0.45f), Minder(tema.vurgu));
                UyariSerit(kol.transform, new Vector3(0, 0.5f, 0f), 1f, false, 1.02f, 0.04f, 14);
                var eg = kol.AddComponent<Engel>();
                eg.itme = 9f; eg.yukari = 6f; eg.bayginlik = 1.2f;
            }
        }

        void Platformlar(float z0)
        {
            // 2 m floors at each end with a 14 m gap between, and exit stairs at the far floor.
            Zemin(z0, 2f, false);
            Zemin(z0 + MODUL - 2f, 2f, false);
            Bosluk(z0 + 2f, MODUL - 4f);
            Merdivenler(z0 + MODUL - 2f);
            var celikMat = Malzeme.Doku("celik", new Color(0.8f, 0.8f, 0.82f), 1.2f, 0.9f);
            for (int i = 0; i < 3; i++)
            {
                // Centres at z0 + 3.9, 8.5 and 13.1. At 4 m deep they cover 1.9–5.9, 6.5–10.5 and
                // 11.1–15.1 past the gap start, leaving 0.6 m between them.
                float z = z0 + 2f + 1.9f + i * 4.6f;     // kat boyuna dağıtıldı (çakışma yok)
                // Top flush with the floor at 0 (centre −0.3, 0.6 thick), 4.4 m wide.
                var g = Kutu(kok, "Platform", new Vector3(0, -0.3f, z), new Vector3(4.4f, 0.6f, 4f), celikMat);
                // Platformun üstüne sarı-siyah şeritler
                for (int s = -1; s <= 1; s += 2)
                    UyariSerit(g.transform, new Vector3(0, 0.51f, s * 0.46f), 1f, false, 0.06f, 0.02f, 7);
                g.AddComponent<Rigidbody>();
                var h = g.AddComponent<Hareket>();
                h.tur = HareketTuru.GidipGel;
                // mesafe is 1.5 along x; phases 0.9 apart keep the three platforms out of step.
                h.mesafe = new Vector3(1.5f, 0, 0);
                h.hiz = 1f * hk;
                h.faz = i * 0.9f;
                g.AddComponent<TasiyiciZemin>();
            }
        }

        /// <summary>
        /// True when z lies in a recorded gap widened by pay on both sides; the bounds are open.
        /// </summary>
        bool BosluktaMi(float z, float pay)
        {
            foreach (Vector2 b in bosluklar)
                if (z > b.x - pay && z < b.y + pay) return true;
            return false;
        }

        /// <summary>
        /// The same test for stair openings, with a fixed 0.1 margin.
        /// </summary>
        bool AciklikMi(float z)
        {
            foreach (Vector2 a in acikliklar)
                if (z > a.x - 0.1f && z < a.y + 0.1f) return true;
            return false;
        }

        /// <summary>
        /// Floor gaps as (start z, end z), recorded by Bosluk; Iskele skips them.
        /// </summary>
        readonly List<Vector2> bosluklar = new List<Vector2>();
        /// <summary>
        /// Railing openings as (start z, end z), recorded by Merdivenler; Kenarlar leaves rails,
        /// posts and walls out of them.
        /// </summary>
        readonly List<Vector2> acikliklar = new List<Vector2>();

        // Ana zeminde açıklık; altındaki alt kat zemini (ya da havuz) düşen oyuncuyu karşılıyor.
        void Bosluk(float z0, float boy, bool su = false)
        {
            // Records the gap before building, so later passes see it. The main floor over this
            // span is simply not laid by the calling module.
            bosluklar.Add(new Vector2(z0, z0 + boy));
            var altKat = new GameObject("AltKat").transform;
            altKat.SetParent(kok, false);
            // Pool variant: a 0.4 thick base with its top at ALT_Y and a thin water slab 0.5 above
            // it; it returns without mats.
            if (su)
            {
                // Havuz: alt kat zemini + su
                Kutu(altKat, "HavuzTaban", new Vector3(0, ALT_Y - 0.2f, z0 + boy / 2f),
                     new Vector3(ALT_GEN, 0.4f, boy), Malzeme.Doku("kaucuk", new Color(0.55f, 0.85f, 1f), 3f, 0.6f));
                Kutu(altKat, "Su", new Vector3(0, ALT_Y + 0.5f, z0 + boy / 2f),
                     new Vector3(ALT_GEN, 0.04f, boy), Mat("SuGunduz", new Color(0.12f, 0.55f, 0.85f), 0.97f, 0.05f), false);
                return;
            }
            // Alt katın zemini farklı renkli, aralarında ince boşluk olan minderlerden.
            Color[] cs = { tema.vurgu, new Color(1f, 0.82f, 0.1f), tema.ikinci, new Color(0.15f, 0.75f, 0.35f) };
            // Mat grid of 4 columns, each 18.8 / 4 = 4.7 wide. Rows are near 3 m and adjusted to
            // fill boy exactly; for boy 14, round(4.67) = 5 rows of 2.8.
            int sutun = 4;
            float gen = ALT_GEN / sutun, derin = 3f;
            // Max(1, …) keeps at least one row for gaps shorter than 1.5 m.
            int sira = Mathf.Max(1, Mathf.RoundToInt(boy / derin));
            derin = boy / sira;
            // The colour index (i + j) mod 4 gives diagonal colour bands, and the mats shrink 0.06
            // to leave thin seams.
            for (int i = 0; i < sira; i++)
                for (int j = 0; j < sutun; j++)
                    Kutu(altKat, "Minder", new Vector3(-ALT_GEN / 2f + gen * (j + 0.5f), ALT_Y - 0.2f,
                         z0 + derin * (i + 0.5f)), new Vector3(gen - 0.06f, 0.4f, derin - 0.06f), Minder(cs[(i + j) % cs.Length]));
        }

        // Alt kattan ana zemine çıkan iki yan merdiven
        void Merdivenler(float zUst)
        {
            // Merdivenin çıktığı yerde korkuluk açık kalıyor.
            acikliklar.Add(new Vector2(zUst, zUst + 2f));
            float h = -ALT_Y;                    // alt katın ana zeminden derinliği
            // 12 steps over a 6 m run, each 0.5 deep and about 0.217 high.
            int n = 12;
            float gen = 6f / n, dikey = h / n;
            Material kap = Mat("MerdivenBoya", new Color(0.96f, 0.96f, 0.96f), 0.45f, 0f);
            Material onluk = SariBoya;
            Material sari = Mat("KorkulukSari", new Color(1f, 0.78f, 0.05f), 0.6f, 0.2f);
            for (int s = -1; s <= 1; s += 2)
            {
                var merdiven = new GameObject("Merdiven").transform;
                merdiven.SetParent(kok, false);
                // One stair on each side at x ±6.4, beyond the main floor edge at ±5 and over the
                // lower deck.
                merdiven.localPosition = new Vector3(s * 6.4f, 0f, 0f);

                for (int i = 0; i < n; i++)
                {
                    // Step i is a solid block from ALT_Y up to (i + 1) × 0.217, so the top step
                    // reaches 0.
                    float yuzey = (i + 1) * dikey;
                    // Steps run from zUst − 6 to zUst and climb toward the landing.
                    float z = zUst - 6f + gen * (i + 0.5f);
                    // Yüksekliği artan dolu basamak (çarpışma eğimli rampada)
                    Kutu(merdiven, "Basamak", new Vector3(0f, ALT_Y + yuzey / 2f, z),
                         new Vector3(1.8f, yuzey, gen), kap, false);
                    // Basamak ucunda küçük sarı çizgi.
                    Kutu(merdiven, "BasamakBurun", new Vector3(0f, ALT_Y + yuzey + 0.005f, z + gen / 2f - 0.06f),
                         new Vector3(1.8f, 0.012f, 0.12f), onluk, false);
                }

                // Basamakların üstünde görünmez eğimli rampa: oyuncu takılmadan çıkıyor.
                float rampaAci = Mathf.Atan2(h, 6f) * Mathf.Rad2Deg;
                // Slope angle atan2(2.6, 6) ≈ 23.4° and length √(36 + 6.76) ≈ 6.54 for the
                // invisible collider laid over the steps.
                float rampaUzun = Mathf.Sqrt(36f + h * h);
                var egim = new GameObject("MerdivenEgim");
                egim.transform.SetParent(merdiven, false);
                // Centred halfway along the run and halfway up, raised by half a step and lowered
                // 0.05, then tilted up toward +z.
                egim.transform.localPosition = new Vector3(0f, ALT_Y + h / 2f + dikey / 2f - 0.05f, zUst - 3f);
                egim.transform.localRotation = Quaternion.Euler(-rampaAci, 0, 0);
                egim.AddComponent<BoxCollider>().size = new Vector3(1.8f, 0.1f, rampaUzun);

                // Ana zemin seviyesinde sahanlık.
                Kutu(merdiven, "Sahanlik", new Vector3(-s * 0.17f, -0.25f, zUst + 1f),
                     new Vector3(2.16f, 0.5f, 2f), Kontra);
                // Sahanlık kenarında sarı-siyah şerit.
                UyariSerit(merdiven, new Vector3(-s * 0.17f, 0.006f, zUst + 0.08f),
                           2.1f, false, 0.12f, 0.012f, 6);
                // Two legs under the landing, from y −3 up to the landing's underside at −0.5.
                for (int d = 0; d < 2; d++)
                    Malzeme.Sekil(PrimitiveType.Cylinder, "SahanlikAyak",
                        merdiven, new Vector3(s * 0.7f, -1.75f, zUst + 0.3f + d * 1.4f),
                        new Vector3(0.18f, 1.25f, 0.18f), Celik, false);

                // İç tarafta sarı tirabzan; son parça sahanlık boyunca devam ediyor.
                float alt = ALT_Y + 1f, ust = 1f;
                // The handrail starts 1 above the lower deck at the foot of the stair, ends 1
                // above the main floor at zUst, and then runs 2 m flat along the landing.
                var aAlt = new Vector3(s * 0.95f, alt, zUst - 6f);
                var aUst = new Vector3(s * 0.95f, ust, zUst);
                var aSahanlik = aUst + Vector3.forward * 2f;
                Boru(merdiven, "Tirabzan", aAlt, aUst, 0.07f, sari);
                Boru(merdiven, "Tirabzan", aUst, aSahanlik, 0.07f, sari);
                // Five posts, each 1 m tall, at the quarter points of the sloped rail.
                for (int d = 0; d <= 4; d++)
                    Boru(merdiven, "TirabzanDikme", Vector3.Lerp(aAlt, aUst, d / 4f) - Vector3.up, Vector3.Lerp(aAlt, aUst, d / 4f), 0.05f, sari);

                // Merdivenin iç yanında görünmez duvar.
                var duvar = new GameObject("SahanlikDuvar") { layer = 2 };
                duvar.transform.SetParent(merdiven, false);
                // The wall stands at x offset s × 1.0 from the stair centre, 0.1 past the steps'
                // 0.9 half-width. It is 8 m deep, from zUst − 6 to zUst + 2, and 5 tall, centred
                // at 1.2.
                duvar.transform.localPosition = new Vector3(s * (1.96f - 0.96f), 1.2f, zUst - 3f + 1f);
                duvar.AddComponent<BoxCollider>().size = new Vector3(0.2f, 2.4f + h, 8f);

                // Çıkış yazısı
                Yazi(merdiven, "ÇIKIŞ", new Vector3(s * 0.95f, 1.55f, zUst + 2f),
                     0.04f, new Color(0.1f, 0.85f, 0.3f));
            }
        }

        void Reklamlar(float z0, float z1, int n)
        {
            // Parkurun iki yanında reklam panoları; üstlerinde ışıklı çerçeve ve balon demetleri.
            var cerceve = Mat("ReklamCerceve", new Color(0.97f, 0.97f, 0.97f), 0.5f, 0f);
            const float h = 4.4f;
            // The counter starts at n × 5 and keeps counting across both sides, so neighbouring
            // levels and the two sides begin at different colours and layouts.
            int sayac = n * 5;
            for (int s = -1; s <= 1; s += 2)
            {
                // One panel every 10 m; z < z1 − 0.5 stops before a last slice shorter than 0.5.
                // For z0 −6 and z1 112 that gives 12 panels per side, the last one 8 m long.
                for (float z = z0; z < z1 - 0.5f; z += GEN)
                {
                    float uz = Mathf.Min(GEN, z1 - z);
                    float zc = z + uz / 2f;
                    int k = sayac++;
                    Color renk = REKLAM_RENK[k % REKLAM_RENK.Length];
                    var g = new GameObject("Reklam").transform;
                    g.SetParent(kok, false);
                    // Panels at x ±9.7, standing at ground height −3.
                    g.localPosition = new Vector3(s * 9.7f, SAHA_Y, zc);

                    // Each panel is 0.12 shorter than its slot, so neighbours leave a seam.
                    Kutu(g, "ReklamPano", new Vector3(0, 2.2f, 0), new Vector3(0.25f, h, uz - 0.12f),
                         Mat("ReklamS" + (k % REKLAM_RENK.Length),
                             ReklamPano.Soluk(renk, 0.55f), 0.3f, 0f), false);
                    Kutu(g, "ReklamUst", new Vector3(-s * 0.02f, h + 0.07f, 0), new Vector3(0.3f, 0.14f, uz), cerceve, false);
                    // Alt kenar şeritleri
                    Kutu(g, "ReklamSerit", new Vector3(-s * (0.125f + 0.01f), 0.5f - 0.05f, 0), new Vector3(0.02f, 0.5f, uz - 0.12f), cerceve, false);
                    // The second stripe uses the colour three steps further on in the palette.
                    Kutu(g, "ReklamSerit2", new Vector3(-s * (0.125f + 0.011f), 0.5f - 0.05f, 0), new Vector3(0.02f, 0.3f, uz - 0.12f),
                         Mat("ReklamS" + ((k + 3) % REKLAM_RENK.Length), ReklamPano.Soluk(REKLAM_RENK[(k + 3) % REKLAM_RENK.Length], 0.55f), 0.3f, 0f), false);

                    PanoIcerik(g, s, uz, h, k, renk);
                    // Panonun üstünde iki sallanan balon demeti
                    for (int j = 0; j < 2; j++)
                    {
                        var demet = new GameObject("Balon").transform;
                        demet.SetParent(g, false);
                        // Two balloon bunches at a quarter of the panel length either side of its
                        // centre.
                        demet.localPosition = new Vector3(0, h + 0.15f, (j == 0 ? -1 : 1) * 0.25f * uz);
                        for (int b = 0; b < 3; b++)
                        {
                            // Aynı demetteki balonlar farklı renkte olsun
                            Color bc = REKLAM_RENK[(k + j * 3 + b * 2 + 1) % REKLAM_RENK.Length];
                            // Three balloons per bunch at −0.42, 0 and +0.42 sideways, with the
                            // middle one 0.35 higher.
                            float yat = (b - 1) * 0.42f, yuk = 1.5f + (b == 1 ? 0.35f : 0f);
                            // The string rises from the bunch root, and its tilt of −yat/yuk × 57
                            // degrees (about −16° for 0.42 over 1.5) leans it toward its balloon.
                            Malzeme.Sekil(PrimitiveType.Cylinder, "Ip", demet, new Vector3(0, yuk / 2, yat / 2),
                                new Vector3(0.015f, yuk / 2, 0.015f), cerceve, false)
                                .transform.localRotation = Quaternion.Euler(-yat / yuk * 57f, 0, 0);
                            // Balloons have no colliders and cast no shadows.
                            Malzeme.Sekil(PrimitiveType.Sphere, "BalonTop", demet, new Vector3(0, yuk + 0.38f, yat),
                                new Vector3(0.62f, 0.76f, 0.62f), Mat("BalonS" + ColorUtility.ToHtmlStringRGB(bc),
                                    ReklamPano.Soluk(bc, 0.35f), 0.6f), false).GetComponent<MeshRenderer>()
                                .shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                        }
                        var sus = demet.gameObject.AddComponent<Susleme>();
                        // Phase and speed come from the panel counter and side, so the bunches
                        // sway out of step.
                        sus.faz = k * 1.7f + j * 2.1f + s;
                        sus.hiz = 1.1f + (k % 3) * 0.15f;
                    }
                }
                // One invisible wall per side covers the whole level length, just behind the
                // panels at x ±9.9.
                var duvar = new GameObject("ReklamDuvar") { layer = 2 };
                duvar.transform.SetParent(kok, false);
                duvar.transform.localPosition = new Vector3(s * 9.9f, 1f, (z0 + z1) / 2f);
                duvar.AddComponent<BoxCollider>().size = new Vector3(0.3f, 8f, z1 - z0);
            }
        }

        // Dönüşümlü: logo + web adresi / oyun adı + sloganı
        void PanoIcerik(Transform g, int s, float uz, float h, int i, Color rk)
        {
            // Panonun parkura bakan yüzü
            Transform u = new GameObject("PanoYuz").transform;
            // The face root sits just in front of the panel's track-facing side and is turned 90°
            // about y, so its texts face the track.
            u.SetParent(g, false);
            u.localPosition = new Vector3(-s * (0.125f + 0.015f), 0f, 0f);
            u.localRotation = Quaternion.Euler(0f, s * 90f, 0f);
            // Text colours are chosen against the faded panel colour; above grayscale 0.69 the
            // panel counts as light.
            Color golge = ReklamPano.Soluk(rk, 0.55f);
            bool acik = golge.grayscale > 0.69f;
            // Açık zeminde koyu, koyu zeminde açık yazı
            Color renk = acik ? new Color(1f, 1f, 1f, 0.7f) : new Color(0.16f, 0.12f, 0.3f, 0.85f);
            Color renk2 = acik ? new Color(0.17f, 0.15f, 0.36f) : new Color(0.97f, 0.97f, 0.97f, 0.92f);
            Color accent = acik ? new Color(0.78f, 0.16f, 0.32f) : new Color(1f, 0.84f, 0.3f, 0.92f);

            var oyunlar = ReklamPano.OYUNLAR;
            // Every fifth panel (counter mod 5 = 4) and every panel under 7.5 m uses the logo
            // layout; the rest show a game.
            bool logolu = i % 5 == 4;
            // Dar panolarda ve her beşinci panoda logo + web adresi
            if (logolu || uz < 7.5f)
            {
                if (uz < 3.4f) return;   // too short for the logo and the text
                // Logo placed 1.5 in from the panel's left end.
                ReklamPano.Logo(u, new Vector3(-uz * 0.5f + 1.5f, h * 0.58f, -0.02f), 1.6f, 0.25f);
                // The name size is capped at 0.11 and shrinks with the room left after 3.4 m; for
                // uz = 7 it is (7 − 3.4)/52.8 ≈ 0.068.
                var adBoy = Mathf.Min(0.11f, (uz - 3.4f) / (12 * 4.4f));
                var altMetin = "obnerex.com";
                PanoYazi(u, "KK GAME LAB", new Vector3(0.8f, h * 0.68f, 0f), adBoy, renk2, renk);
                // The second line is sized by its own length in the same way, capped at 0.065.
                PanoYazi(u, altMetin, new Vector3(0.8f, h * 0.4f, 0f), Mathf.Min(0.065f, (uz - 3.4f) / (altMetin.Length * 4.6f)), accent, renk);
            }
            else
            {
                // The game is picked by counter × 7, shifted by 3 on the +x side and wrapped over
                // the list. Entries 0 and 1 are the two text lines, and entry 2 goes to the
                // drawing.
                var pano = oyunlar[(i * 7 + (s > 0 ? 3 : 0)) % oyunlar.Length];
                // Oyun çizimi panonun solunda
                Transform cz = new GameObject("Cizim").transform;
                cz.SetParent(u, false);
                // Drawing placed 1.7 in from the left end, slightly in front of the face.
                cz.localPosition = new Vector3(-uz * 0.5f + 1.7f, h * 0.55f, -0.45f);
                ReklamPano.Cizim(cz, pano[2], i);
                // Oyun adı ve sloganı hafifçe sallanıyor
                float mid = 1f;
                int harfler = Mathf.Max(pano[0].Length, pano[1].Length);
                // Both lines share one size fitted to the longer text; for uz = 10 and 12 letters
                // it is (10 − 4.2)/58.8 ≈ 0.099, below the 0.105 cap.
                float cs = Mathf.Min(0.105f, (uz - 4.2f) / (harfler * 4.9f));
                var yukA = new GameObject("Ad").transform;
                yukA.SetParent(u, false);
                yukA.localPosition = new Vector3(mid, 0f, 0f);
                var sad = yukA.gameObject.AddComponent<Susleme>();
                sad.yukseklik = 0.05f; sad.aci = 1.5f; sad.hiz = 1.6f; sad.faz = i * 1.3f;
                PanoYazi(yukA, pano[0], new Vector3(0f, h * 0.75f, 0f), cs, renk2, renk);
                PanoYazi(yukA, pano[1], new Vector3(0f, h * 0.5f, 0f), cs, accent, renk);
                // A small logo and a short line of text sit at 0.22 of the panel height, under the
                // game texts.
                ReklamPano.Logo(u, new Vector3(mid - 1.35f, h * 0.22f, -0.02f), 0.42f, 0.25f);
                PanoYazi(u, "obnerex.com", new Vector3(mid + 0.35f, h * 0.22f, 0f), 0.04f, renk2, renk);
            }
        }

        static void PanoYazi(Transform u, string metin, Vector3 p, float cs, Color renk, Color golge)
        {
            // Gölge yazı biraz kaydırılıp arkaya, asıl yazı önüne
            Yazi(u, metin, p + new Vector3(cs * 0.45f, -cs * 0.45f, 0.01f), cs, golge);
            // The shadow copy is offset by 0.45 × size right and down and 0.01 back; the main text
            // is pulled 0.005 forward so the two do not fight for depth.
            Yazi(u, metin, p, cs, renk).transform.localPosition += new Vector3(0f, 0f, -0.005f);
        }

        void Lazerler(float z0)
        {
            // Three beams at z0 + 3, 9 and 15.
            int n = 3;
            Color ledRenk = new Color(1f, 0.1f, 0.15f);
            for (int i = 0; i < n; i++)
            {
                float z = z0 + 3f + i * 6f;
                // Each beam is an independent 50/50 choice from the seeded generator.
                bool zipla = (i + rnd.Next(2)) % 2 == 0;
                // Zıpla = alçak ışın, Kay = yüksek ışın
                float ledY = zipla ? 0.4f : 1.35f;
                for (int s = -1; s <= 1; s += 2)
                {
                    // Posts at x ±4.7 hold the emitters, which face inward at ±4.53.
                    Kutu(kok, "LazerDirek", new Vector3(s * 4.7f, 1f, z),
                        new Vector3(0.3f, 2f, 0.3f), Boyali(tema.vurgu));
                    Kutu(kok, "Goz", new Vector3(s * 4.53f, ledY, z), new Vector3(0.06f, 0.14f, 0.14f),
                        Neon(ledRenk, 4f), false);
                }
                // Floor sign 1.6 m before the beam, laid flat by the 90° turn about x.
                var isaret = Yazi(kok, zipla ? "ZIPLA" : "KAY", new Vector3(0f, 0.012f, z - 1.6f), 0.07f, new Color(1f, 0.85f, 0.15f));
                isaret.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);

                // The beam cylinder is scaled to 9 long (half-height 4.5) and turned 90° about z
                // to span x.
                var isin = Malzeme.Sekil(PrimitiveType.Cylinder, "Isin", kok, new Vector3(0, ledY, z),
                    new Vector3(0.05f, 4.5f, 0.05f), Malzeme.Isikli("Lazer", ledRenk, ledRenk * 6f), false);
                isin.transform.localRotation = Quaternion.Euler(0, 0, 90f);
                var tetik = new GameObject("LazerTetik");
                tetik.transform.SetParent(kok, false);
                tetik.transform.localPosition = new Vector3(0, ledY, z);
                var bc = tetik.AddComponent<BoxCollider>();
                bc.isTrigger = true;
                // The trigger matches the 9 m beam.
                bc.size = new Vector3(9f, 0.25f, 0.25f);
                // Lazere değen oyuncu sabit yönde geri itilip kısa süre bayılıyor
                var engel = tetik.AddComponent<Engel>();
                engel.itme = 7f; engel.yukari = 3f; engel.hareketYonunde = false;
                engel.sabitYon = Vector3.back; engel.bayginlik = 0.9f;
                var isik = new GameObject("LazerIsik");
                isik.transform.SetParent(tetik.transform, false);
                var li = isik.AddComponent<Light>();
                li.type = LightType.Point;
                li.color = ledRenk;
                li.range = 5f;
                li.shadows = LightShadows.None;
                var lz = tetik.AddComponent<Lazer>();
                lz.isin = isin.GetComponent<Renderer>();
                lz.tetik = bc;
                lz.isik = li;
                // The cycle period shrinks with difficulty, from 2.6 at level 1 to about 1.73 at
                // level 100; phases are 0.33 apart.
                lz.periyot = 2.6f / hk;
                lz.faz = i * 0.33f;
            }
        }

        void Presler(float z0)
        {
            Material m = Celik;
            Material sari = Boyali(new Color(0.95f, 0.68f, 0.1f));
            // Two press rows at z0 + 5 and 13, each under an 11.2 m roof on legs at ±5.5.
            for (int i = 0; i < 2; i++)
            {
                float z = z0 + 5f + i * 8f;
                Kutu(kok, "PresCati", new Vector3(0, 7.2f, z), new Vector3(11.2f, 0.6f, 3.4f), m, false);
                for (int s = -1; s <= 1; s += 2)
                    Kutu(kok, "PresAyak", new Vector3(s * 5.5f, 3.6f, z), new Vector3(0.5f, 7.2f, 0.5f), m, false);
                for (int j = 0; j < 3; j++)
                {
                    // Three presses 3.1 wide at x −3.3, 0 and 3.3 cover the floor from −4.85 to
                    // 4.85 with 0.2 gaps.
                    float x = -3.3f + j * 3.3f;
                    // The press bottom is at 5.4 − 0.8 = 4.6; moved by the full −4.1 of mesafe it
                    // would be 0.5 above the floor.
                    var pres = Kutu(kok, "Pres", new Vector3(x, 5.4f, z), new Vector3(3.1f, 1.6f, 3f), sari);
                    Malzeme.Sekil(PrimitiveType.Cylinder, "Piston", pres.transform, new Vector3(0, 1.4f, 0),
                        new Vector3(0.12f, 1f, 0.12f), m, false);
                    UyariSerit(pres.transform, new Vector3(0, -0.38f, -0.505f), 1f, false, 0.01f, 0.2f, 7);
                    pres.AddComponent<Rigidbody>();
                    var h = pres.AddComponent<Hareket>();
                    h.tur = HareketTuru.Pres;
                    h.mesafe = new Vector3(0, -4.1f, 0);
                    // Phases are 0, 0.33 and 0.66 in the first row and 0.5, 0.83 and 0.16 in the
                    // second, wrapped into [0, 1).
                    h.hiz = 0.36f * hk; h.faz = (j * 0.33f + i * 0.5f) % 1f;
                    var e = pres.AddComponent<Engel>();
                    e.itme = 6f; e.yukari = 2f; e.bayginlik = 1.5f; e.hareketYonunde = false;
                    // Pres inerken yanıp sönen uyarı lambası
                    var lamba = Kutu(pres.transform, "Lamba", new Vector3(0, 0.3f, -0.51f), new Vector3(0.12f, 0.12f, 0.02f), Malzeme.Isikli("PresLamba", new Color(1f, 0.1f, 0.1f), Color.black), false);
                    // The lamp is linked to this press's movement component.
                    lamba.AddComponent<UyariIsigi>().hareket = h;
                }
            }
        }

        void Toplar(float z0)
        {
            Material m = Celik;
            var atici = new GameObject("TopAtici");
            atici.transform.SetParent(kok, false);
            // Launcher at the far end of the module, 1.2 up.
            atici.transform.localPosition = new Vector3(0, 1.2f, z0 + MODUL - 1f);
            var tp = atici.AddComponent<TopAtici>();
            // Shot interval 2.6 / hk. Ball speed is 7 × hk capped at 10, and the cap takes effect
            // from level 86.
            tp.aralik = 2.6f / hk;
            tp.hiz = Mathf.Min(7f * hk, 10f);
            // Balls end 0.5 before the module start.
            tp.bitisZ = z0 - 0.5f;
            Kutu(kok, "Kapak", new Vector3(0, 3.5f, z0 + MODUL - 0.5f), new Vector3(GEN, 0.6f, 1f), m, false);
            for (int s = -1; s <= 1; s += 2)
                Kutu(kok, "KapakAyak", new Vector3(s * 4.8f, 1.75f, z0 + MODUL - 0.5f), new Vector3(0.4f, 3.5f, 0.6f), m, false);
            // Two crates, one per side: left x in −3.5..−1.5 at z0 + 5, right x in 1.5..3.5 at z0
            // + 10.
            for (int j = 0; j < 2; j++)
                // Sandıklar yanlarda; topların ortadaki yolu açık
                Sandik(kok, new Vector3(j == 0 ? R(-3.5f, -1.5f) : R(1.5f, 3.5f), 0.6f,
                    z0 + 5f + j * 5), new Vector3(1.6f, 1.2f, 1f));
        }

        void Lav(float z0)
        {
            // İki uçta zemin; ortada su havuzu ve havuzda hareketli basamak taşları.
            Zemin(z0, 1.5f, false);
            // 1.5 m floors at both ends around a 15 m pool from z0 + 1.5 to z0 + 16.5.
            Zemin(z0 + MODUL - 1.5f, 1.5f, false);
            Material m = Celik;
            float havuzBoy = 15f;
            Bosluk(z0 + 1.5f, havuzBoy, true);
            Merdivenler(z0 + MODUL - 2f);
            // Su yüzeyi parıltısı için taban ışığı
            var suIsik = new GameObject("SuIsik");
            suIsik.transform.SetParent(kok, false);
            // Point light just above the water at mid module, without shadows.
            suIsik.transform.localPosition = new Vector3(0, ALT_Y + 0.6f, z0 + 9f);
            var isik = suIsik.AddComponent<Light>();
            isik.type = LightType.Point; isik.color = new Color(0.3f, 0.7f, 1f); isik.range = 10f;
            isik.intensity = 3f; isik.shadows = LightShadows.None;
            Material karo = Minder(tema.ikinci);
            // Stepping stones start at z0 + 2.8 and continue while under z0 + 15.5, each 3 to 3.3
            // further on. That gives 5 stones with 3 m steps and 4 with 3.3 m steps.
            float d = z0 + 2.8f;
            int i = 0;
            while (d < z0 + MODUL - 2.5f)
            {
                // Stones alternate left and right, offset 0.5 to 1.3 m.
                float dx = (i % 2 == 0 ? -1 : 1) * R(0.5f, 1.3f);
                // The stone top is flush with the floor at 0, and the leg below reaches down to
                // −2.6.
                var g = Kutu(kok, "BasamakTas", new Vector3(dx, -0.3f, d),
                     new Vector3(3.4f, 0.6f, 2.6f), karo);
                Malzeme.Sekil(PrimitiveType.Cylinder, "Ayak", kok, new Vector3(dx, -1.6f, d),
                    new Vector3(0.4f, 1f, 0.4f), m, false);
                UyariSerit(g.transform, new Vector3(0, 0.51f, -0.46f), 1f, false, 0.06f, 0.02f, 5);
                g.AddComponent<Rigidbody>();
                var h = g.AddComponent<Hareket>();
                h.tur = HareketTuru.GidipGel;
                // mesafe is 0.6 along x, with phases 1.3 apart.
                h.mesafe = new Vector3(0.6f, 0, 0);
                h.hiz = 1f * hk; h.faz = i * 1.3f;
                g.AddComponent<TasiyiciZemin>();
                d += R(3f, 3.3f);
                i++;
            }
        }

        void Iticiler(float z0)
        {
            Material m = Celik;
            for (int j = 0; j < 3; j++)
            {
                // Three pushers at z0 + 3, 8.5 and 14.
                float z = z0 + 3f + j * 5.5f;
                // The side of each pusher is chosen with the seeded generator.
                int s = (j + rnd.Next(2)) % 2 == 0 ? -1 : 1;   // yuva görsel, itici fiziksel
                // Housing at x ±5.8, outside the floor, without a collider.
                Kutu(kok, "IticiYuva", new Vector3(s * 5.8f, 1f, z),
                     new Vector3(1.4f, 2f, 2.6f), Boyali(tema.ikinci), false);
                var g = Kutu(kok, "Itici", new Vector3(s * 4.6f, 0.9f, z),
                     new Vector3(0.8f, 1.6f, 2.2f), Minder(tema.vurgu));
                Malzeme.Sekil(PrimitiveType.Cylinder, "Piston", g.transform, new Vector3(s * 1.2f, 0, 0),
                    new Vector3(0.2f, 1f, 0.12f), m, false).transform.localRotation = Quaternion.Euler(0, 0, 90f);
                g.AddComponent<Rigidbody>();
                var h = g.AddComponent<Hareket>();
                h.tur = HareketTuru.Itici;
                // The pusher rests at x ±4.6, and mesafe points 4.2 toward the centre, where it
                // would reach ±0.4.
                h.mesafe = new Vector3(-s * 4.2f, 0, 0);
                h.hiz = 0.55f * hk; h.faz = j * 0.31f;
                var e = g.AddComponent<Engel>();
                e.itme = 12f; e.yukari = 3.5f; e.bayginlik = 1.4f;
            }
        }

        // Boşluk üstünde sallanan üç tahterevalli
        void Tahterevalliler(float z0)
        {
            Zemin(z0, 2f, false);
            Zemin(z0 + MODUL - 2f, 2f, false);
            Bosluk(z0 + 2f, MODUL - 4f);
            Merdivenler(z0 + MODUL - 2f);
            Material m = Celik, minder = Minder(tema.ikinci);
            for (int i = 0; i < 3; i++)
            {
                // Centres at 4.33, 9.0 and 13.67 past z0. At 4.5 deep they cover 2.08–6.58,
                // 6.75–11.25 and 11.42–15.92, all inside the 2–16 gap.
                float z = z0 + 2f + 2.33f + i * 4.67f;     // kat boyuna dağıtıldı (çakışma yok)
                Malzeme.Sekil(PrimitiveType.Cylinder, "Mafsal", kok, new Vector3(0, -1.6f, z),
                    new Vector3(0.5f, 1.2f, 0.5f), m, false);
                var t = new GameObject("Tahterevalli");
                t.transform.SetParent(kok, false);
                // The board top sits at −0.35 + 0.2 = −0.15, slightly below the floor.
                t.transform.localPosition = new Vector3(0, -0.35f, z);
                var kopru = Kutu(t.transform, "Kopru", Vector3.zero, new Vector3(4.6f, 0.4f, 4.5f), minder);
                for (int s = -1; s <= 1; s += 2)
                    UyariSerit(kopru.transform, new Vector3(s * 0.47f, 0.51f, 0f), 1f, true, 0.05f, 0.02f, 7);
                // Axle along z under the board.
                Malzeme.Sekil(PrimitiveType.Cylinder, "Eksen", t.transform, new Vector3(0, -0.3f, 0),
                    new Vector3(0.35f, 2.2f, 0.35f), m, false).transform.localRotation = Quaternion.Euler(90f, 0, 0);
                t.AddComponent<Rigidbody>();
                var h = t.AddComponent<Hareket>();
                h.tur = HareketTuru.Salinim;
                // Rocks about z, so the board tilts sideways; aci is 17 at hk 1 and 19.5 at hk
                // 1.5.
                h.eksen = Vector3.forward;
                h.aci = 17f + 5f * (hk - 1f);
                h.hiz = 1.15f * hk;
                h.faz = i * 1.9f;
                // Only the board carries players; the pivot root holds the Rigidbody and the
                // motion.
                kopru.AddComponent<TasiyiciZemin>();
            }
        }

        // Inip kalkan piston bloklarından zemin
        void PistonZemin(float z0)
        {
            // 2.75 m floors at both ends leave 12.5 m for 5 rows of 2.5 m pistons.
            Zemin(z0, 2.75f, false);
            Zemin(z0 + MODUL - 2.75f, 2.75f, false);

            // Cushion and painted materials alternate in a checker by (i + j) mod 2.
            Material[] renkler = { Minder(tema.vurgu), Boyali(tema.ikinci) };
            for (int i = 0; i < 5; i++)
                for (int j = 0; j < 4; j++)
                {
                    // Columns at x −3.75, −1.25, 1.25 and 3.75 fill the 10 m width, and rows start
                    // 1.25 past the first floor. Blocks are 2.42 wide, leaving 0.08 seams, and
                    // their tops sit at −1.5 + 1.5 = 0.
                    var pal = Kutu(kok, "Piston", new Vector3(-3.75f + j * 2.5f, -1.5f, z0 + 2.75f + 1.25f + i * 2.5f),
                                   new Vector3(2.42f, 3f, 2.42f), renkler[(i + j) % 2]);
                    UyariSerit(pal.transform, new Vector3(0, 0.501f, -0.47f), 1f, false, 0.05f, 0.01f, 6);
                    pal.AddComponent<Rigidbody>();
                    var h = pal.AddComponent<Hareket>();
                    h.tur = HareketTuru.GidipGel;
                    // mesafe is 0.55 in y; the phase i × 0.8 + j × 0.45 shifts each block against
                    // its neighbours across the grid.
                    h.mesafe = new Vector3(0, 0.55f, 0);
                    h.hiz = 1.5f * hk; h.faz = i * 0.8f + j * 0.45f;
                    pal.AddComponent<TasiyiciZemin>();
                }
        }

        // Kirişten sallanan iki yıkım topu
        void YikimToplari(float z0)
        {
            Material m = Celik;
            Material top = Mat("YikimTop" + ColorUtility.ToHtmlStringRGB(tema.vurgu), tema.vurgu, 0.75f, 0.1f);
            // Frame at mid module, with legs at ±5.7 and a beam at 11.
            float z = z0 + 9f;
            for (int s = -1; s <= 1; s += 2)
                Boru(kok, "Ayak", new Vector3(s * 5.7f, 0f, z), new Vector3(s * 5.7f, 11f, z), 0.4f, m);
            Boru(kok, "Kiris", new Vector3(-6f, 11f, z), new Vector3(6f, 11f, z), 0.55f, m);
            for (int i = 0; i < 2; i++)
            {
                float x = i == 0 ? -2.4f : 2.4f;
                var mil = new GameObject("YikimMil");
                mil.transform.SetParent(kok, false);
                // Pivots at x ±2.4, just under the beam.
                mil.transform.localPosition = new Vector3(x, 10.8f, z);
                var h = mil.AddComponent<Hareket>();
                // Swings about x, so the balls move along the track with a 50° amplitude; speed
                // grows with √hk.
                h.tur = HareketTuru.Salinim; h.eksen = Vector3.right;
                // The phase i × π puts the two balls half a cycle apart, plus small jitter.
                h.aci = 50f; h.hiz = 1.05f * Mathf.Sqrt(hk); h.faz = i * Mathf.PI + R(-0.3f, 0.3f);

                Malzeme.Sekil(PrimitiveType.Cylinder, "Zincir", mil.transform, new Vector3(0, -4.1f, 0),
                    new Vector3(0.12f, 4.1f, 0.12f), m, false);
                // The ball centre is 9.2 below the pivot at 10.8 with radius 1.3, so its lowest
                // point is 0.3 above the floor.
                var topG = Malzeme.Sekil(PrimitiveType.Sphere, "YikimTopu", mil.transform, new Vector3(0, -9.2f, 0),
                    Vector3.one * 2.6f, top, true);
                Malzeme.Sekil(PrimitiveType.Cylinder, "Serit", topG.transform, Vector3.zero,
                    new Vector3(1.02f, 0.06f, 1.02f), SariBoya, false);
                Malzeme.Sekil(PrimitiveType.Cylinder, "Kulak", mil.transform, new Vector3(0, -7.85f, 0),
                    new Vector3(0.5f, 0.2f, 0.5f), m, false);
                var engel = topG.AddComponent<Engel>();
                engel.itme = 14f; engel.yukari = 6f; engel.bayginlik = 2f;
            }
        }

        // Ters yöne akan bant ve üstünde zıplanacak engeller
        void Bant(float z0)
        {
            // Bant hızı koşu hızının yarısını geçmiyor
            float bantHiz = Mathf.Min(2.2f * hk, 0.45f * GameSettings.Aktif.kosuHizi);
            // The belt runs 15 m, centred at z0 + 9, from z0 + 1.5 to z0 + 16.5.
            float bantBoy = MODUL - 3f;
            // Mavi kauçuk bant
            Material bm = new Material(Malzeme.Doku("kaucuk", new Color(0.15f, 0.35f, 0.75f), 0.6f, 0.45f));
            // 9.2 wide and barely above the floor.
            var bantZemin = Kutu(kok, "Bant", new Vector3(0, 0.02f, z0 + 9f),
                 new Vector3(GEN - 0.8f, 0.04f, bantBoy), bm);
            // Belt speed is 2.2 × hk capped at 0.45 × the run speed; with run speed 6 the cap is
            // 2.7, so level 1 uses 2.2. TransformDirection turns the root's local −z into world
            // space for the carrier's velocity.
            bantZemin.AddComponent<TasiyiciZemin>().sabitHiz = kok.TransformDirection(Vector3.back) * bantHiz;
            var bantHr = bantZemin.AddComponent<BantKaydir>();
            // The texture scroll uses the same speed with the opposite sign.
            bantHr.hiz = -bantHiz;
            bantHr.metre = 0.6f;
            // Uçlarda makaralar, yanlarda kasa
            for (int s = -1; s <= 1; s += 2)
            {
                // Rollers at both belt ends, turned to lie along x.
                Malzeme.Sekil(PrimitiveType.Cylinder, "Makara", kok, new Vector3(0, -0.1f, z0 + 9f + s * bantBoy / 2f),
                    new Vector3(0.3f, (GEN - 0.8f) / 2f, 0.3f), Celik, false).transform.localRotation = Quaternion.Euler(0, 0, 90f);
                Kutu(kok, "BantKasa", new Vector3(s * 4.7f, 0.12f, z0 + 9f), new Vector3(0.2f, 0.24f, bantBoy + 0.3f),
                    Boyali(new Color(0.95f, 0.68f, 0.1f)), false);
            }
            // Bandın akış yönünü gösteren oklar
            for (int ok = 0; ok < 4; ok++)
            {
                // Four chevrons at z0 + 3, 7, 11 and 15 alternate between x −3.8 and 2.6 (see
                // OkX). Each is two bars at ±35°, the second 0.62 to the right.
                Kutu(kok, "Ok", new Vector3(OkX(ok), 0.05f, z0 + 3f + ok * 4), new Vector3(0.9f, 0.02f, 0.18f), SariBoya, false)
                    .transform.localRotation = Quaternion.Euler(0, 35f, 0);
                Kutu(kok, "Ok", new Vector3(OkX(ok) + 0.62f, 0.05f, z0 + 3f + ok * 4), new Vector3(0.9f, 0.02f, 0.18f), SariBoya, false)
                    .transform.localRotation = Quaternion.Euler(0, -35f, 0);
            }
            // Bandın üstünde engeller (zıplanacak)
            for (int i = 0; i < 3; i++)
            {
                // Three obstacles at z0 + 4, 9 and 14, alternating sides, with a random width of
                // 3.2–4.6.
                float z = z0 + 4f + i * 5f;
                float dx = (i % 2 == 0 ? -1 : 1) * R(0.5f, 2.2f);
                var g = Kutu(kok, "BantEngel", new Vector3(dx, 0.45f, z), new Vector3(R(3.2f, 4.6f), 0.6f, 0.8f), Minder(i % 2 == 0 ? tema.vurgu : tema.ikinci));
                UyariSerit(g.transform, new Vector3(0, 0.51f, 0), 1f, false, 0.3f, 0.02f, 8);
                var e = g.AddComponent<Engel>(); e.itme = 5f; e.yukari = 2f;
                e.bombaDusur = false;
            }
        }

        /// <summary>
        /// % and * bind left to right, so this is (i % 2) × 6.4: −3.8 for even i and 2.6 for odd.
        /// </summary>
        float OkX(int i) { return -3.8f + i % 2 * 6.4f; }

        // Kirişlerden sallanan torbalar; geçmek için zamanlama gerekiyor
        void Torbalar(float z0)
        {
            Material m = Celik;
            Material kirmizi = Minder(new Color(0.95f, 0.2f, 0.15f));
            Material sari = Minder(new Color(1f, 0.78f, 0.08f));
            for (int i = 0; i < 3; i++)
            {
                // Frames at z0 + 3.5, 9 and 14.5.
                float z = z0 + 3.5f + i * 5.5f;
                // İskelet
                for (int s = -1; s <= 1; s += 2)
                    Boru(kok, "TorbaAyak", new Vector3(s * 5.5f, 0f, z), new Vector3(s * 5.5f, 6.4f, z), 0.25f, m);
                Boru(kok, "TorbaKiris", new Vector3(-5.7f, 6.3f, z), new Vector3(5.7f, 6.3f, z), 0.3f, m);
                // The middle frame has 2 bags at ±1.7 and the others 3 at −3.3, 0 and 3.3, so the
                // gaps fall in different places.
                int a = i == 1 ? 2 : 3;
                for (int j = 0; j < a; j++)
                {
                    float x = a == 3 ? (j - 1) * 3.3f : j == 0 ? -1.7f : 1.7f;
                    var d = new GameObject("TorbaMil");
                    d.transform.SetParent(kok, false);
                    d.transform.localPosition = new Vector3(x, 6.2f, z);
                    var h = d.AddComponent<Hareket>();
                    // Swings about x, along the track, with a 38° amplitude.
                    h.tur = HareketTuru.Salinim; h.eksen = Vector3.right;
                    h.aci = 38f; h.hiz = 1.9f * hk; h.faz = j * 1.3f + i * 0.9f + R(0, 0.6f);

                    // Zincirde kapsül torba
                    Malzeme.Sekil(PrimitiveType.Cylinder, "Zincir", d.transform, new Vector3(0, -1.3f, 0),
                        new Vector3(0.05f, 1.3f, 0.05f), m, false);
                    // The bag centre is 3.6 below the pivot at 6.2, i.e. 2.6 above the floor;
                    // colours alternate by (i + j).
                    var t = Malzeme.Sekil(PrimitiveType.Capsule, "Torba", d.transform, new Vector3(0, -3.6f, 0),
                        new Vector3(0.95f, 1.15f, 0.95f), (j + i) % 2 == 0 ? kirmizi : sari, true);
                    Malzeme.Sekil(PrimitiveType.Cylinder, "TorbaBant", t.transform, new Vector3(0, 0.55f, 0),
                        new Vector3(1.02f, 0.05f, 1.02f), SariBoya, false);
                    var e = t.AddComponent<Engel>();
                    e.itme = 9f; e.yukari = 3.5f; e.bayginlik = 0.9f;
                }
            }
        }

        // Pervaneler: kirişe asılı, zıt yönde dönen üç kanatlı pervaneler.
        void Pervaneler(float z0)
        {
            Material m = Celik;
            for (int i = 0; i < 2; i++)
            {
                // Two rows at z0 + 5 and 13.5.
                float z = z0 + 5f + i * 8.5f;
                // One random start angle shared by both rotors of a row.
                float aci0 = R(0f, 3f);
                for (int s = -1; s <= 1; s += 2)
                {
                    // The frame stands 0.8 behind the rotor plane, and the axle bridges z + 0.8 to
                    // z + 0.1.
                    Boru(kok, "PervaneAyak", new Vector3(s * 5.6f, 0f, z + 0.8f),
                        new Vector3(s * 5.6f, 5.6f, z + 0.8f), 0.3f, m);
                }
                Boru(kok, "PervaneKiris", new Vector3(-5.8f, 5.5f, z + 0.8f),
                     new Vector3(5.8f, 5.5f, z + 0.8f), 0.4f, m);
                for (int s = -1; s <= 1; s += 2)
                {
                    Boru(kok, "PervaneMil", new Vector3(s * 2.9f, 5.5f, z + 0.8f),
                         new Vector3(s * 2.9f, 2.4f, z + 0.8f), 0.3f, m);
                    // Dönen kanatların merkezini taşıyan yatay aks.
                    Boru(kok, "PervaneAks", new Vector3(s * 2.9f, 2.4f, z + 0.8f),
                         new Vector3(s * 2.9f, 2.4f, z + 0.1f), 0.32f, m);
                    var d = new GameObject("Pervane");
                    d.transform.SetParent(kok, false);
                    // Rotors at x ±2.9, with the hub 2.4 up.
                    d.transform.localPosition = new Vector3(s * 2.9f, 2.4f, z);
                    var h = d.AddComponent<Hareket>();
                    h.tur = HareketTuru.Donme;
                    h.eksen = Vector3.forward;
                    // The two rotors of a row get opposite signs, and the second row reverses the
                    // first.
                    h.aci = s * (i % 2 == 0 ? 60f : -60f) * hk;
                    h.hiz = 1f;
                    h.faz = aci0;
                    Malzeme.Sekil(PrimitiveType.Cylinder, "Gobek", d.transform, Vector3.zero,
                        new Vector3(0.8f, 0.3f, 0.8f), Boyali(new Color(0.95f, 0.68f, 0.1f)), false)
                        .transform.localRotation = Quaternion.Euler(90f, 0, 0);
                    for (int k = 0; k < 3; k++)
                    {
                        var g = new GameObject("Kanat");
                        g.transform.SetParent(d.transform, false);
                        // Three blades 120° apart; the left rotor's set is turned 60° further.
                        g.transform.localRotation = Quaternion.Euler(0, 0, k * 120f + (s < 0 ? 60f : 0f));
                        // The blade centre is 1.3 from the hub and the blade is 1.9 long, so it
                        // reaches 0.35 to 2.25 out and the lowest tip passes 0.15 above the floor.
                        var kanat = Kutu(g.transform, "KanatMinder", new Vector3(0, 1.3f, 0), new Vector3(0.62f, 1.9f, 0.55f),
                             Minder(k == 0 ? tema.vurgu : tema.ikinci));
                        UyariSerit(kanat.transform, new Vector3(0f, 0.45f, -0.51f), 1f, false, 0.08f, 0.02f, 4);
                        var e = kanat.AddComponent<Engel>();
                        e.itme = 10f; e.yukari = 4f; e.bayginlik = 1.1f;
                    }
                }
            }
        }

        // Trambolin: boşluğun önünde, oyuncuyu karşı zemine fırlatıyor.
        void TrambolinCukur(float z0)
        {
            // Floor up to 4.5, a 6.5 m gap up to 11, then floor up to 18; the trampoline stands on
            // the first floor before the gap.
            Zemin(z0, 4.5f, false);
            Zemin(z0 + 11f, 7f, false);
            Bosluk(z0 + 4.5f, 6.5f, false);
            Merdivenler(z0 + MODUL - 2f);

            var g = new GameObject("Trambolin").transform;
            g.SetParent(kok, false);
            g.localPosition = new Vector3(0, 0f, z0 + 2.8f);
            Kutu(g, "Cerceve", new Vector3(0, 0.06f, 0), new Vector3(8.8f, 0.12f, 2.6f), Boyali(new Color(0.95f, 0.68f, 0.1f)), false);
            var yay = new GameObject("Yay").transform;
            yay.SetParent(g, false);
            yay.localPosition = new Vector3(0, 0.12f, 0);
            // The cloth sits on the Yay child that the Trambolin component receives below.
            Kutu(yay, "Bez", new Vector3(0, 0.02f, 0), new Vector3(8.4f, 0.04f, 2.2f), Minder(new Color(0.08f, 0.25f, 0.6f)), false);
            // Bez esnerken de görünür kalan sarı-siyah kenar şeritleri
            UyariSerit(g, new Vector3(0, 0.13f, -1.25f), 8.8f, false, 0.1f, 0.02f, 16);
            UyariSerit(g, new Vector3(0, 0.13f, 1.25f), 8.8f, false, 0.1f, 0.02f, 16);
            // Trigger 0.5 tall, centred 0.45 above the frame root, 2.4 deep inside the 2.6 frame.
            var bc = g.gameObject.AddComponent<BoxCollider>();
            bc.isTrigger = true;
            bc.center = new Vector3(0, 0.45f, 0);
            bc.size = new Vector3(8.8f, 0.5f, 2.4f);
            var tr = g.gameObject.AddComponent<Trambolin>();
            tr.havaSure = 1.45f;
            tr.minIleri = 7.5f;
            tr.yay = yay;
            // Warning strips at both edges of the gap, just inside the floors at z0 + 4.3 and
            // 11.2.
            UyariSerit(kok, new Vector3(0f, 0.01f, z0 + 11.2f), 9.6f, false, 0.25f, 0.02f, 18);
            UyariSerit(kok, new Vector3(0f, 0.01f, z0 + 4.3f), 9.6f, false, 0.25f, 0.02f, 18);
        }

        // Kütükler: modül sonundaki kanaldan yuvarlanıp gelen ağaç gövdeleri
        void Kutukler(float z0)
        {
            Material m = Celik;
            var atici = new GameObject("KutukAtici");
            atici.transform.SetParent(kok, false);
            // Launcher 1.2 before the module end.
            atici.transform.localPosition = new Vector3(0f, 0f, z0 + MODUL - 1.2f);
            var at = atici.AddComponent<KutukAtici>();
            // Interval 2.8 / hk and speed 5.5 × hk; the logs span 9 m and end 0.5 before the
            // module start.
            at.aralik = 2.8f / hk;
            at.hiz = 5.5f * hk;
            at.genislik = 9f;
            at.bitisZ = z0 - 0.5f;
            // Materials are handed to the launcher, and the roof pile below reuses the bark one.
            at.tahta = Malzeme.Doku("tahta", new Color(0.62f, 0.45f, 0.3f), 1.2f, 0.4f);
            at.uc = Mat("KutukUc", new Color(0.78f, 0.62f, 0.42f), 0.25f, 0f);
            // Channel roof 10.6 wide at 2.4, on legs at ±5.1.
            Kutu(kok, "KanalCati", new Vector3(0, 2.4f, z0 + MODUL - 0.6f), new Vector3(GEN + 0.6f, 0.5f, 1.4f), m, false);
            for (int s = -1; s <= 1; s += 2)
                Kutu(kok, "KanalAyak", new Vector3(s * 5.1f, 1.2f, z0 + MODUL - 0.6f), new Vector3(0.4f, 2.4f, 1.4f), m, false);
            // Kanal ağzında uyarı şeridi
            UyariSerit(kok, new Vector3(0f, 2.1f, z0 + MODUL - 1.32f), GEN + 0.6f, false, 0.02f, 0.25f, 16);
            // Kanal çatısında yatık kütük yığını
            for (int i = 0; i < 3; i++)
                Malzeme.Sekil(PrimitiveType.Cylinder, "Yigin", kok, new Vector3((i - 1) * 0.9f, 2.95f, z0 + MODUL - 0.6f),
                    new Vector3(0.8f, 1.6f, 0.8f), at.tahta, false).transform.localRotation = Quaternion.Euler(90f, 0, 0);
        }

        // Düşen karolar: boşluğun üstünde, basınca gecikmeyle düşen çelik karolar
        void DusenKarolar(float z0)
        {
            // 1.5 m floors at the ends and a 15 m gap covered by tiles.
            Zemin(z0, 1.5f, false);
            Zemin(z0 + MODUL - 1.5f, 1.5f, false);
            Bosluk(z0 + 1.5f, MODUL - 3f);
            Merdivenler(z0 + MODUL - 2f);
            Material m = Malzeme.Doku("celik", new Color(0.78f, 0.78f, 0.8f), 1.2f, 0.85f);
            float derinlik = MODUL - 3f;
            int satir = 5, sutun = 3;
            // 5 rows of 3 m and 3 columns of 3.33 m, each tile inset 0.12.
            float derin = derinlik / satir, genis = GEN / sutun;
            for (int i = 0; i < satir; i++)
                for (int j = 0; j < sutun; j++)
                {
                    // Columns at x −3.33, 0 and 3.33, with the tile top flush at 0.
                    var g = Kutu(kok, "Karo", new Vector3(-5f + genis * (j + 0.5f), -0.15f,
                         z0 + 1.5f + derin * (i + 0.5f)), new Vector3(genis - 0.12f, 0.3f, derin - 0.12f), m);
                    UyariSerit(g.transform, new Vector3(0, 0.51f, -0.47f), 1f, false, 0.05f, 0.02f, 6);
                    // The delay shortens with difficulty: 0.75 at hk 1 and about 0.57 at hk 1.5,
                    // since (1.5 − 1)/0.85 ≈ 0.59; Mathf.Lerp clamps t to [0, 1].
                    g.AddComponent<DusenKaro>().gecikme = Mathf.Lerp(0.75f, 0.45f, (hk - 1f) / 0.85f);
                }
        }

        // Kapanan duvarlar: geçidi açıp kapatan karşılıklı duvarlar
        void KapananDuvarlar(float z0)
        {
            for (int i = 0; i < 3; i++)
            {
                // Wall pairs at z0 + 3.5, 8.7 and 13.9.
                float z = z0 + 3.5f + i * 5.2f;
                // One phase per pair, so both walls of a pair move in step.
                float doz = i * 1.1f + R(0f, 0.5f);
                for (int s = -1; s <= 1; s += 2)
                {
                    Kutu(kok, "DuvarRay", new Vector3(s * 5.6f, 1.4f, z), new Vector3(1.2f, 2.8f, 1.3f), Boyali(tema.vurgu), false);
                    // Walls 5 wide centred at ±3.4 cover 0.9 to 5.9 from the centre, leaving a 1.8
                    // m opening at rest.
                    var d = Kutu(kok, "KapanDuvar", new Vector3(s * 3.4f, 1.3f, z), new Vector3(5f, 2.6f, 0.9f), Minder(s < 0 ? tema.vurgu : tema.ikinci));
                    UyariSerit(d.transform, new Vector3(-s * 0.5f, 0, -0.51f), 1f, true, 0.04f, 0.02f, 6);
                    Kutu(d.transform, "Kenar", new Vector3(-s * 0.505f, 0, 0), new Vector3(0.01f, 1f, 1f), SariBoya, false);
                    d.AddComponent<Rigidbody>();
                    var h = d.AddComponent<Hareket>();
                    h.tur = HareketTuru.GidipGel;
                    // mesafe is 0.95 along x, signed by the wall's side.
                    h.mesafe = new Vector3(s * 0.95f, 0, 0);
                    h.hiz = 1.25f * hk; h.faz = doz;
                    var e = d.AddComponent<Engel>();
                    e.itme = 7f; e.yukari = 2.5f; e.bayginlik = 0.8f;
                }
            }
        }

        /// Buz zemin: açılıp kapatılabilir; seviyeler arasında kalıcı.
        public void Buz(bool acik)
        {
            // No work when the state is unchanged, so repeated calls do not overwrite the stored
            // originals.
            if (buzlu == acik) return;
            buzlu = acik;
            // Applies to every built level; levels built later get the state in Kur.
            foreach (Transform t in kurulu.Values)
                if (t) BuzUygula(t, acik);
            // Clearing after the restore means the next switch-on records originals afresh.
            if (!acik) orjinal.Clear();
        }

        void BuzUygula(Transform ust, bool acik)
        {
            // One ice material per call, shared by all floors under this root.
            Material buz = Malzeme.Doku("kaucuk", new Color(0.7f, 0.9f, 1.1f), 2f, 0.97f);
            foreach (var r in ust.GetComponentsInChildren<MeshRenderer>())
            {
                // Only renderers whose object is named "Zemin", the name Zemin() passes; other
                // surfaces keep their materials.
                if (r.name != "Zemin") continue;
                if (acik)
                {
                    // The original is saved only the first time, so applying ice again to a
                    // renderer that already has it does not store ice as its original.
                    if (!orjinal.ContainsKey(r)) orjinal[r] = r.sharedMaterial;
                    r.sharedMaterial = buz;
                }
                else if (orjinal.TryGetValue(r, out var m)) r.sharedMaterial = m;
            }
        }

        /// <summary>
        /// Floor renderer to its material before ice; BuzUygula fills it and Buz clears it when ice
        /// goes off.
        /// </summary>
        readonly Dictionary<MeshRenderer, Material> orjinal = new Dictionary<MeshRenderer, Material>();

        // ---- Tema ----
        struct Tema
        {
            /// <summary>
            /// Colours of one theme: the arch text uses neon, and obstacles and paint use vurgu and
            /// ikinci.
            /// </summary>
            public Color zemin, neon, vurgu, ikinci;
        }

        // Seviyeler sırayla bu temaları kullanır
        static readonly Tema[] TEMALAR =
        {
            new Tema { zemin = new Color(0.58f, 0.60f, 0.64f), neon = new Color(1.00f, 0.55f, 0.15f), vurgu = new Color(0.92f, 0.14f, 0.10f), ikinci = new Color(0.10f, 0.38f, 0.95f) },
            new Tema { zemin = new Color(0.60f, 0.60f, 0.62f), neon = new Color(0.30f, 0.75f, 1.0f), vurgu = new Color(0.08f, 0.55f, 0.95f), ikinci = new Color(1.00f, 0.62f, 0.05f) },
            new Tema { zemin = new Color(0.58f, 0.62f, 0.60f), neon = new Color(0.40f, 1.0f, 0.50f), vurgu = new Color(1.00f, 0.45f, 0.05f), ikinci = new Color(0.10f, 0.70f, 0.35f) },
            new Tema { zemin = new Color(0.62f, 0.60f, 0.58f), neon = new Color(1.0f, 0.85f, 0.30f), vurgu = new Color(0.10f, 0.65f, 0.30f), ikinci = new Color(0.95f, 0.15f, 0.25f) },
            new Tema { zemin = new Color(0.60f, 0.60f, 0.64f), neon = new Color(0.80f, 0.50f, 1.0f), vurgu = new Color(0.60f, 0.20f, 0.90f), ikinci = new Color(1.00f, 0.80f, 0.05f) }
        };

        // Her modülün ilk görünmesi gereken seviye (parkur aralıklarla açılıyor)
        static readonly int[] ACILIS =
        {
            1, 3, 4, 6, 2, 9, 14, 18, 5, 11, 8, 1, 7, 3, 10, 12, 16, 6, 5, 1
        };

        // Reklam panosu ve balon renkleri
        static readonly Color[] REKLAM_RENK =
        {
            new Color(0.95f, 0.15f, 0.2f),
            new Color(0.1f, 0.45f, 1f),
            new Color(1f, 0.8f, 0.05f),
            new Color(0.1f, 0.75f, 0.4f),
            new Color(0.6f, 0.25f, 0.95f),
            new Color(1f, 0.45f, 0.05f),
            new Color(0.05f, 0.75f, 0.9f),
            new Color(1f, 0.3f, 0.65f)
        };

        /// <summary>
        /// Module kinds; the enum index is also the index into ACILIS and the value ZorlaModul
        /// forces.
        /// </summary>
        enum Modul
        {
            /// <summary>
            /// Order matters: ACILIS lists unlock levels in this order, so Kutular unlocks at 1 and
            /// RampaBar at 3, and a new value needs a matching ACILIS entry.
            /// </summary>
            Kutular, RampaBar, Cekic, Supurge, Platform, Lazer, Pres, Top, Lav, Itici,
            Bant, Torba, Pervane, Trambolin, Kutuk, Karo, Duvar, Tahterevalli, Piston, YikimTopu
        }
    }
}
