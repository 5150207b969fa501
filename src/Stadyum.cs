/*
 * Builds a decorative athletics arena around the running track and keeps it moving with the
 * player. Awake first prepares a 128-cell texture-atlas material set and one shared card mesh. Kur
 * then places the static geometry and records each spectator as a lightweight Kisi entry through
 * Seyirci, SeyirciSira and Ekle. Each frame, Update steps the arena root along z in PERIYOT units,
 * eases the excitement level, turns the halos toward the camera and steers the follow spot and
 * optional disco lights. KalabalikCiz then groups every spectator by atlas cell and draws each
 * group with instanced rendering.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace ObneRex
{
    /// <summary>
    /// Gosterisli atletizm arenasi — yalniz gorsel.
    /// </summary>
    public class Stadyum : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, so it holds the most recently awakened arena.
        /// </summary>
        public static Stadyum I;
        /// <summary>
        /// Ground height that the track lines, stand steps and walls are measured from.
        /// </summary>
        const float SAHA_Y = -3f;
        // SUTUN 16, SATIR 8 = 128 alt-doku; kisiler RenderMeshInstanced ile cizilir.
        const int SUTUN = 16, SATIR = 8, KARE = 8;
        /// <summary>
        /// Length of one arena step along z. Seyirci also reseeds its random source every PERIYOT,
        /// so the side crowd pattern repeats with this period.
        /// </summary>
        public const float PERIYOT = 140f;
        /// <summary>
        /// One material per atlas cell, indexed row * SUTUN + column. It stays null when the
        /// template is missing, and the crowd is then never drawn.
        /// </summary>
        Material[] kartMat;
        Mesh kartMesh;

        // Kart basina GameObject yerine ucuz kisi verisi (cizim KalabalikCiz'de)
        struct Kisi
        {
            /// <summary>
            /// Position local to ust; it is converted to world space every frame, so spectators
            /// follow their parent when it moves.
            /// </summary>
            public Vector3 p;
            /// <summary>
            /// faz offsets the animation in time and in bounce; esik is the excitement threshold
            /// compared against cosku. Both lie in 0..1.
            /// </summary>
            public float faz, esik;
            /// <summary>
            /// v (0..3) picks a pair of atlas rows and a (0..1) picks the left or right half of a
            /// row; yon is the fixed facing.
            /// </summary>
            public byte v, a; public Quaternion yon;
            public Transform ust;
        }
        readonly List<Kisi> kisiler = new List<Kisi>();
        /// <summary>
        /// Per-frame instance matrices grouped by atlas index. The lists are cleared rather than
        /// removed, so their capacity is reused.
        /// </summary>
        readonly Dictionary<int, List<Matrix4x4>> kova = new Dictionary<int, List<Matrix4x4>>();
        /// <summary>
        /// Shared upload buffer; each draw call sends at most 1023 matrices from it.
        /// </summary>
        readonly Matrix4x4[] tampon = new Matrix4x4[1023];
        Transform ucTribun;
        /// <summary>
        /// cosku is the displayed excitement and coskuHedef the target it eases toward.
        /// </summary>
        float cosku, coskuHedef;
        AudioSource kalabalik;
        Light takip;
        readonly List<Transform> haleler = new List<Transform>();
        TextMesh ekranYazi;
        /// <summary>
        /// z of the level end last given to Uzunluk; the end stand is placed 34 units beyond it.
        /// </summary>
        float sonZ = 1e5f;
        Transform disko;
        Light[] diskoIsik;
        ParticleSystem[] atesler;

        void Awake()
        {
            I = this;
            KartHazirla();
            Kur();
        }
        // 16x8 doku izgarasi + tek mesh (4 koseli levha).
        void KartHazirla()
        {
            // Loads the atlas template; the shader is expected to expose _BaseMap and _BaseColor.
            Material sablon = Resources.Load<Material>("Malzeme/Kart");
            // Without the template or its texture, kartMat and kartMesh stay null and KalabalikCiz
            // returns at once.
            if (sablon == null || sablon.GetTexture("_BaseMap") == null) return;
            kartMat = new Material[SUTUN * SATIR];
            for (int s = 0; s < SATIR; s++)
            {
                for (int k = 0; k < SUTUN; k++)
                {
                    Material m = new Material(sablon);
                    m.enableInstancing = true;
                    m.SetTextureScale("_BaseMap", new Vector2(1f / SUTUN, 1f / SATIR));
                    // Rows are counted from the top of the texture: s = 0, k = 3 gives offset
                    // (0.1875, 0.875).
                    m.SetTextureOffset("_BaseMap", new Vector2((float)k / SUTUN, 1f - (float)(s + 1) / SATIR));
                    m.SetColor("_BaseColor", new Color(0.86f, 0.86f, 0.88f));
                    kartMat[s * SUTUN + k] = m;
                }
            }
            kartMesh = new Mesh(); kartMesh.name = "Kart";
            // Card is 1.1 wide and 2.2 tall, with its pivot at bottom centre, so a spectator
            // position marks the feet.
            kartMesh.vertices = new[] { new Vector3(-0.55f, 0, 0), new Vector3(0.55f, 0, 0), new Vector3(0.55f, 2.2f, 0), new Vector3(-0.55f, 2.2f, 0) };
            kartMesh.uv = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 1) };
            kartMesh.normals = new[] { Vector3.back, Vector3.back, Vector3.back, Vector3.back };
            kartMesh.triangles = new[] { 0, 2, 1, 0, 3, 2 };
            // Bounds are set by hand rather than computed from the four vertices.
            kartMesh.bounds = new Bounds(new Vector3(0, 1.1f, 0), new Vector3(1.2f, 2.4f, 1.2f));
        }

        void Kur()
        {
            Transform p = transform;
            // Cim bant
            Material cim = Malzeme.Doku("cim", new Color(0.62f, 0.9f, 0.5f), 3.5f, 0.55f);
            Material cim2 = Malzeme.Doku("cim", new Color(0.5f, 0.78f, 0.4f), 3.5f, 0.55f);
            // 34 bands of 14 units starting at z = -168 cover -168..308, alternating between two
            // shades.
            for (int b = 0; b < 34; b++)
                Malzeme.Sekil(PrimitiveType.Cube, "Cim", p, new Vector3(0, -3.5f, -168f + b * 14f + 7), new Vector3(58, 1, 14), b % 2 == 0 ? cim : cim2, true);

            // Pist siniri (beyaz boya)
            Material cizgi = Malzeme.Al("SahaCizgi", new Color(0.85f, 0.86f, 0.85f), 0.2f);
            // s takes only -1 and 1, mirroring each piece to the left and right sides.
            for (int s = -1; s <= 1; s += 2)
                Malzeme.Sekil(PrimitiveType.Cube, "Cizgi", p, new Vector3(s * 24f, SAHA_Y + 0.01f, 70), new Vector3(0.14f, 0.02f, 476), cizgi, false);
            // Cross lines sit at z = -140, 0, 140 and 280, one every PERIYOT.
            for (int e = 0; e < 4; e++)
                Malzeme.Sekil(PrimitiveType.Cube, "EnCizgi", p, new Vector3(0, SAHA_Y + 0.01f, -PERIYOT + e * PERIYOT), new Vector3(48, 0.02f, 0.14f), cizgi, false);

            Material tartan = Malzeme.Doku("tartan", new Color(0.62f, 0.24f, 0.17f), 2.5f, 0.35f);
            for (int s = -1; s <= 1; s += 2)
                Malzeme.Sekil(PrimitiveType.Cube, "AtletizmPisti", p, new Vector3(s * 30.5f, SAHA_Y - 0.49f, 70), new Vector3(7f, 1f, 476f), tartan, false);

            Material pistCizgi = Malzeme.Al("PistSerit", new Color(0.8f, 0.8f, 0.8f), 0.2f);
            for (int s = -1; s <= 1; s += 2)
                for (int s2 = 0; s2 < 5; s2++)
                    Malzeme.Sekil(PrimitiveType.Cube, "PistCizgi", p, new Vector3(s * (27.3f + s2 * 1.25f), SAHA_Y + 0.012f, 70), new Vector3(0.05f, 0.02f, 476), pistCizgi, false);

            // Yan duvarlar: kasa + LED serit + bant yazisi
            Material ledKasa = Malzeme.Al("LedKasa", new Color(0.04f, 0.04f, 0.045f), 0.5f, 0.3f);
            Color[] cizgiRenk = { new Color(1f, 0.42f, 0.08f), new Color(0.95f, 0.95f, 1f), new Color(1f, 0.75f, 0.15f), new Color(0.2f, 0.55f, 1f) };
            string[] yaziD = { "KAOS KOŞUCUSU", "KK GAME LAB" };
            for (int s = -1; s <= 1; s += 2)
                for (int k = 0; k < 23; k++)
                {
                    // The colour index is shifted by one on the right side: for k = 9, tur is 2,
                    // so the left wall gets colour 2 and the right wall colour 3.
                    int tur = k % 7;
                    float z = -160 + k * 20 + 10;
                    Color c = cizgiRenk[(tur + (s > 0 ? 1 : 0)) % cizgiRenk.Length];
                    Malzeme.Sekil(PrimitiveType.Cube, "LedKasa", p, new Vector3(s * 34.2f, SAHA_Y + 0.55f, z), new Vector3(0.5f, 1.1f, 19.6f), ledKasa, false);
                    Malzeme.Sekil(PrimitiveType.Cube, "LED", p, new Vector3(s * 33.93f, SAHA_Y + 0.58f, z), new Vector3(0.02f, 0.9f, 19.2f),
                        Malzeme.Isikli("LED", c * 0.25f, c * 0.55f), false);
                    // Banner text alternates with the parity of tur; the text is turned to face
                    // the track.
                    Transform t = LevelGenerator.Yazi(p, yaziD[tur % 2 == 0 ? 0 : 1], new Vector3(s * 33.9f, SAHA_Y + 0.6f, z), 0.085f, Color.white).transform;
                    t.localRotation = Quaternion.Euler(0, s * 90, 0);
                }

            // Yan tribunler
            Material beton = Malzeme.Doku("beton", new Color(0.9f, 0.9f, 0.92f), 3f, 0.6f);
            Material beton2 = Malzeme.Doku("beton", new Color(0.74f, 0.76f, 0.8f), 3f, 0.6f);
            Material koltuk = Malzeme.Al("Koltuk", new Color(0.08f, 0.35f, 0.9f), 0.55f);
            Material koltuk2 = Malzeme.Al("Koltuk2", new Color(0.95f, 0.18f, 0.12f), 0.55f);
            Material celik = Malzeme.Doku("celik", new Color(0.55f, 0.56f, 0.6f), 2f, 0.8f);
            Material panjur = Malzeme.Doku("panjur", new Color(0.88f, 0.9f, 0.94f), 3f, 0.7f);
            for (int s = -1; s <= 1; s += 2)
            {
                Malzeme.Sekil(PrimitiveType.Cube, "OnDuvar", p, new Vector3(s * 35.4f, -2.2f, 70), new Vector3(0.6f, 1.6f, 476), beton2, false);
                for (int k = 0; k < 16; k++)
                {
                    // Each step is 1.5 outward and 1.05 higher than the one before.
                    float x = s * (36f + k * 1.5f);
                    float y = -1.4f + k * 1.05f;
                    // The box height is 1.6 + k * 1.05 and its centre is (SAHA_Y + y) / 2, so it
                    // runs from the ground to y. For k = 0 that is -3.0 to -1.4.
                    Malzeme.Sekil(PrimitiveType.Cube, "Basamak", p, Vector3.zero, new Vector3(1.5f, 1.6f + k * 1.05f, 476), k % 2 == 0 ? beton : beton2, false)
                        .transform.localPosition = new Vector3(x, (SAHA_Y + y) / 2f, 70);
                    // Seat colour switches every four rows.
                    Malzeme.Sekil(PrimitiveType.Cube, "Koltuk", p, new Vector3(x + s * 0.45f, y + 0.24f, 70), new Vector3(0.5f, 0.48f, 476), k / 4 % 2 == 0 ? koltuk : koltuk2, false);
                    // One spectator row along the full side stand, turned 90 degrees toward the
                    // track.
                    Seyirci(x - s * 0.15f, y, -140f, 300f, p, s < 0 ? -90f : 90f, 0.8f);
                }
                Malzeme.Sekil(PrimitiveType.Cube, "ArkaDuvar", p, new Vector3(s * 61f, 11f, 70), new Vector3(1f, 28f, 476), beton2, false);
                Malzeme.Sekil(PrimitiveType.Cube, "Cati", p, new Vector3(s * 50f, 27f, 70), new Vector3(24f, 0.6f, 476), panjur, false)
                    .transform.localRotation = Quaternion.Euler(0, 0, s * -8f);
                // Roof beams and pillars every 20 units from -160 to 300 inclusive.
                for (float z = -160f; z <= 300f; z += 20f)
                {
                    Malzeme.Sekil(PrimitiveType.Cube, "CatiKiris", p, new Vector3(s * 50f, 26.2f, z), new Vector3(24f, 1.2f, 0.35f), celik, false)
                        .transform.localRotation = Quaternion.Euler(0, 0, s * -8f);
                    Malzeme.Sekil(PrimitiveType.Cube, "CatiDirek", p, new Vector3(s * 61f, 11f, z), new Vector3(0.7f, 28f, 0.7f), celik, false);
                }
                Malzeme.Sekil(PrimitiveType.Cube, "CatiIsik", p, new Vector3(s * 38.4f, 25.1f, 70), new Vector3(0.35f, 0.18f, 476),
                    Malzeme.Isikli("CatiIsik", new Color(1f, 0.97f, 0.9f), new Color(1f, 0.95f, 0.85f) * 2.2f), false);
            }

            // Uc tribun + dev ekran
            ucTribun = new GameObject("UcTribun").transform;
            ucTribun.SetParent(p, false);
            for (int k = 0; k < 16; k++)
            {
                float z = 8f + k * 1.5f;
                float y = -1.4f + k * 1.05f;
                Malzeme.Sekil(PrimitiveType.Cube, "Basamak", ucTribun, Vector3.zero, new Vector3(120f, 1.6f + k * 1.05f, 1.5f), k % 2 == 0 ? beton : beton2, false)
                    .transform.localPosition = new Vector3(0, (SAHA_Y + y) / 2f, z);
                Malzeme.Sekil(PrimitiveType.Cube, "Koltuk", ucTribun, new Vector3(0, y + 0.24f, z + 0.45f), new Vector3(120f, 0.48f, 0.5f), k / 4 % 2 == 0 ? koltuk : koltuk2, false);
                // Seats are spaced along x across -58..58, just in front of each step.
                SeyirciSira(ucTribun, -58f, 58f, y, z - 0.15f, 0.8f);
            }
            Malzeme.Sekil(PrimitiveType.Cube, "UcArka", ucTribun, new Vector3(0, 11f, 33f), new Vector3(122f, 28f, 1f), beton2, false);
            Malzeme.Sekil(PrimitiveType.Cube, "DevEkran", ucTribun, new Vector3(0, 33f, 31f), new Vector3(34f, 11f, 1f), panjur, false);
            Malzeme.Sekil(PrimitiveType.Cube, "EkranYuz", ucTribun, new Vector3(0, 33f, 30.45f), new Vector3(32.5f, 9.6f, 0.05f),
                Malzeme.Isikli("EkranYuz", new Color(0.02f, 0.03f, 0.06f), new Color(0.03f, 0.05f, 0.12f)), false);
            ekranYazi = LevelGenerator.Yazi(ucTribun, "KAOS KOŞUCUSU", new Vector3(0, 33.2f, 30.3f), 0.55f, new Color(1f, 0.8f, 0.3f));
            for (int s = -1; s <= 1; s += 2)
                Malzeme.Sekil(PrimitiveType.Cube, "EkranAyak", ucTribun, new Vector3(s * 12, 22f, 31.5f), new Vector3(1f, 12f, 1f), celik, false);

            // Projektor kuleleri
            Material projektor = Malzeme.Isikli("Projektor", new Color(1f, 0.98f, 0.94f), new Color(1f, 0.97f, 0.9f) * 14f);
            Vector3[] kuleler = {
                new Vector3(-66f, 0, -30f), new Vector3(66f, 0, -30f), new Vector3(-66f, 0, 110f),
                new Vector3(66f, 0, 110f), new Vector3(-66f, 0, 250f), new Vector3(66f, 0, 250f) };
            foreach (Vector3 kule in kuleler)
            {
                Malzeme.Sekil(PrimitiveType.Cylinder, "KuleGovde", p, new Vector3(kule.x, 24f, kule.z), new Vector3(1.4f, 27f, 1.4f), celik, false);
                Transform bas = new GameObject("KuleBas").transform;
                bas.SetParent(p, false);
                bas.localPosition = new Vector3(kule.x, 52f, kule.z);
                // Aims each light head toward x = 0 and downward.
                bas.localRotation = Quaternion.LookRotation(new Vector3(-kule.x, -28f, 0).normalized);
                Malzeme.Sekil(PrimitiveType.Cube, "Panel", bas, new Vector3(0, 0, -0.1f), new Vector3(10f, 6.6f, 0.5f), panjur, false);
                for (int sx = 0; sx < 5; sx++)
                    for (int sy = 0; sy < 3; sy++)
                        Malzeme.Sekil(PrimitiveType.Cylinder, "Lamba", bas, new Vector3(-3.8f + sx * 1.9f, -2f + sy * 2f, 0.2f), new Vector3(1.5f, 0.12f, 1.5f), projektor, false)
                            .transform.localRotation = Quaternion.Euler(90, 0, 0);
                // A separate material is created for each halo.
                Material haleMat = new Material(Malzeme.Parcacik);
                haleMat.SetColor("_BaseColor", new Color(0.55f, 0.6f, 0.7f, 0.04f));
                GameObject hale = Malzeme.Sekil(PrimitiveType.Quad, "Hale", p, bas.localPosition, Vector3.one * 34f, haleMat, false);
                hale.GetComponent<MeshRenderer>().shadowCastingMode = ShadowCastingMode.Off;
                // Stored so that Update can turn each halo toward the camera.
                haleler.Add(hale.transform);
            }

            // Oyuncuyu izleyen spot
            GameObject ti = new GameObject("TakipIsik");
            ti.transform.SetParent(p, false);
            takip = ti.AddComponent<Light>();
            takip.type = LightType.Spot;
            takip.spotAngle = 60f; takip.innerSpotAngle = 30f;
            takip.range = 40f; takip.intensity = 8f;
            takip.color = new Color(1f, 0.97f, 0.92f);
            // The spot gets its position and aim only in Update, and only while a player exists.
            takip.shadows = LightShadows.None;
        }

        /// <summary>
        /// Fills a row along z from z0 to z1 in PERIYOT-long blocks; doluluk is the chance that a
        /// seat is filled.
        /// </summary>
        void Seyirci(float x, float y, float z0, float z1, Transform ust, float yonY, float doluluk)
        {
            for (float z = z0; z < z1; z += PERIYOT)
            {
                // The seed depends only on x and y and is recreated per block, so every block
                // produces the same pattern.
                var rnd = new System.Random((int)(x * 31f + y * 7f));
                // 140 / 0.625 gives 224 seat slots per block.
                for (int i = 0; i < PERIYOT / 0.625f; i++)
                {
                    float z2 = z + i * 0.625f;
                    bool dol = rnd.NextDouble() <= doluluk;
                    // Jitter is drawn even for empty seats, which keeps the random sequence
                    // aligned in every block.
                    float jx = (float)(rnd.NextDouble() - 0.5) * 0.15f, jz = (float)(rnd.NextDouble() - 0.5) * 0.18f;
                    // Traits come from a per-slot seed, so slot i looks the same in every block.
                    var rnd2 = new System.Random((int)(x * 31f + y * 7f) * 977 + i);
                    // Blocks start at -140, 0, 140 and 280; the last block is cut off at z1 = 300.
                    if (dol && z2 < z1) Ekle(ust,new Vector3(x + jx,y,z2 + jz),yonY,rnd2);
                }
            }
        }

        /// <summary>
        /// Fills one row across x every 0.62 units; a single generator seeded from z and y decides
        /// occupancy, jitter and traits.
        /// </summary>
        void SeyirciSira(Transform ust, float x0, float x1, float y, float z, float doluluk)
        {
            var rnd = new System.Random((int)(z * 13f + y * 3f));
            for (float x = x0; x < x1; x += 0.62f)
                if (rnd.NextDouble() <= doluluk) Ekle(ust,new Vector3(x,y,z + (float)(rnd.NextDouble() - 0.5) * 0.15f),0f,rnd);
        }

        /// <summary>
        /// Records a spectator; the draw order from rnd fixes faz, esik, v, a and then the yaw
        /// jitter of up to ±8 degrees.
        /// </summary>
        void Ekle(Transform ust, Vector3 p, float yonY, System.Random rnd)
        {
            kisiler.Add(new Kisi{
                p = p, ust = ust, faz = (float)rnd.NextDouble(), esik = (float)rnd.NextDouble(),
                v = (byte)rnd.Next(4), a = (byte)rnd.Next(2),
                yon = Quaternion.Euler(0, yonY + (float)(rnd.NextDouble() - 0.5) * 16f, 0)
            });
        }

        /// <summary>Kalabalik coskusunu g kadar artirir (0..1).</summary>
        public void Cosku(float g) { coskuHedef = Mathf.Clamp01(Mathf.Max(coskuHedef, cosku) + g); }

        /// <summary>
        /// The lights and flames are built on the first call that enables them; later calls only
        /// show or hide them.
        /// </summary>
        public void Disko(bool acik)
        {
            if (acik && disko == null)
            {
                disko = new GameObject("Disko").transform;
                disko.SetParent(transform, false);
                diskoIsik = new Light[6];
                Color[] renk = { new Color(1f, 0.1f, 0.6f), new Color(0.1f, 0.8f, 1f), new Color(1f, 0.85f, 0.1f),
                                 new Color(0.5f, 0.2f, 1f), new Color(0.2f, 1f, 0.4f), new Color(1f, 0.35f, 0.1f) };
                for (int i = 0; i < 6; i++)
                {
                    GameObject o = new GameObject("DiskoSpot" + i);
                    o.transform.SetParent(disko, false);
                    Light l = o.AddComponent<Light>();
                    l.type = LightType.Spot;
                    l.spotAngle = 32f; l.range = 70f; l.intensity = 900f;
                    l.color = renk[i];
                    l.shadows = LightShadows.None;
                    diskoIsik[i] = l;
                }
            }
            if (acik && atesler == null)
            {
                atesler = new ParticleSystem[4];
                for (int i = 0; i < 4; i++)
                {
                    // If no flame effect is returned, a particle system is built here with the
                    // same parent.
                    ParticleSystem alev = Efekt.PiroAlev(disko);
                    if (alev != null)
                    {
                        atesler[i] = alev;
                    }
                    else
                    {
                        ParticleSystem a = Efekt.Sistem("KaosAtes", disko, Vector3.zero, Malzeme.Parcacik, true);
                        var m = a.main; m.startLifetime = new ParticleSystem.MinMaxCurve(0.5f, 0.9f);
                        m.startSpeed = new ParticleSystem.MinMaxCurve(5f, 9f); m.startSize = new ParticleSystem.MinMaxCurve(0.5f, 1.1f);
                        m.startColor = new ParticleSystem.MinMaxGradient(new Color(1f, 0.55f, 0.1f), new Color(1f, 0.2f, 0.05f));
                        m.simulationSpace = ParticleSystemSimulationSpace.World; m.gravityModifier = -0.3f;
                        var em = a.emission; em.rateOverTime = 70;
                        var sh = a.shape; sh.shapeType = ParticleSystemShapeType.Box; sh.scale = new Vector3(0.4f, 0.1f, 6f); sh.rotation = new Vector3(-90, 0, 0);
                        var so = a.sizeOverLifetime; so.enabled = true; so.size = new ParticleSystem.MinMaxCurve(1f, AnimationCurve.Linear(0, 1, 1, 0.1f));
                        a.Play(); atesler[i] = a;
                    }
                }
            }
            // Disabling hides the objects but keeps them for reuse.
            if (disko) disko.gameObject.SetActive(acik);
            // Restores the normal spot colour, because Update cycles its hue while the disco is
            // on.
            if (!acik && takip) takip.color = new Color(1f, 0.97f, 0.92f);
        }

        /// <summary>
        /// Stores the level end and places the end stand 34 units past it; the screen text shows
        /// the current level.
        /// </summary>
        public void Uzunluk(float z)
        {
            sonZ = z;
            ucTribun.position = new Vector3(0, 0, sonZ + 34f);
            if (ekranYazi && GameManager.I) ekranYazi.text = "SEVİYE " + GameManager.I.Seviye;
        }

        void Update()
        {
            // Runs only while the disco is active and a player exists.
            if (disko && disko.gameObject.activeSelf && PlayerController.I)
            {
                Vector3 m = PlayerController.I.transform.position;
                for (int i = 0; i < diskoIsik.Length; i++)
                {
                    // Six lights 60 degrees apart circle at 1.4 rad/s on a radius of 14, 16 units
                    // up, centred 6 ahead of the player, each aimed at a wandering point.
                    float a = i * Mathf.PI / 3f + Time.time * 1.4f;
                    Transform t = diskoIsik[i].transform;
                    t.position = m + new Vector3(Mathf.Cos(a) * 14f, 16f, Mathf.Sin(a) * 14f + 6f);
                    t.LookAt(m + new Vector3(Mathf.Sin(Time.time * 3f + i) * 6f, 0, Mathf.Cos(Time.time * 2.3f + i) * 8f + 6f));
                }
                for (int i = 0; i < atesler.Length; i++)
                    if (atesler[i]) atesler[i].transform.position = new Vector3((i % 2 == 0 ? -1 : 1) * 5.6f, 0.9f, m.z + (i < 2 ? 4f : 14f));
                if (takip) takip.color = Color.HSVToRGB(Mathf.Repeat(Time.time * 0.8f, 1f), 0.75f, 1f);
            }
            // --- ARENA OYUNCUYLA PERIYOT ADIMLARIYLA ILERLER ---
            if (PlayerController.I) {
                // Rounds down to a multiple of PERIYOT: a player at z 300 gives 280, and one at z
                // -10 gives -140.
                float arenaZ = Mathf.Floor(PlayerController.I.transform.position.z / PERIYOT) * PERIYOT;
                if (!Mathf.Approximately(transform.position.z, arenaZ))
                {
                    transform.position = new Vector3(transform.position.x, transform.position.y, arenaZ);
                    // Moving the root also carries its child end stand, so the stand is put back
                    // at its world position.
                    ucTribun.position = new Vector3(0, 0, sonZ + 34f);
                }
            }
            float dt = Time.deltaTime;
            // Current excitement eases toward the target at 3 per second, while the target decays
            // toward 0.15 at 0.18 per second; from 1 this takes about 4.7 s.
            cosku = Mathf.MoveTowards(cosku, coskuHedef, dt * 3f);
            coskuHedef = Mathf.MoveTowards(coskuHedef, 0.15f, dt * 0.18f);
            if (kalabalik) kalabalik.volume = (0.18f + cosku * 0.4f) * GameSettings.Aktif.sesDuzeyi;
            // Haleler kameraya baksin
            Camera ka = Camera.main;
            // LookRotation from the camera toward each halo turns the quad's front toward the
            // viewer.
            if (ka) foreach (Transform h in haleler) h.rotation = Quaternion.LookRotation(h.position - ka.transform.position);
            // Kalabalik tek toplu cizim
            KalabalikCiz();
            PlayerController oyuncu = PlayerController.I;
            if (oyuncu != null && takip)
            {
                Vector3 m = oyuncu.Merkez;
                // The spot hangs 13 up and 6 behind the player's centre and aims 3 ahead.
                takip.transform.position = m+new Vector3(0, 13f, -6f);
                takip.transform.LookAt(m+Vector3.forward * 3f);
            }
        }

        // Kisileri doku karesine gore kovalara ayirip toplu cizer
        void KalabalikCiz()
        {
            // Stops when the atlas failed to load or no spectators exist.
            if (kartMat == null || kisiler.Count == 0) return;
            foreach (List<Matrix4x4> liste in kova.Values) liste.Clear();
            float zaman = Time.time;
            for (int i = 0; i < kisiler.Count; i++)
            {
                Kisi k = kisiler[i];
                // With cosku 0.5, every spectator whose esik is below 0.575 counts as excited.
                bool coskulu = k.esik < cosku * 1.15f;
                // Pose 1 is also used by half-column-1 spectators whose esik is below 0.2, even
                // when they are calm.
                int poz = (coskulu || (k.a == 1 && k.esik < 0.2f)) ? 1 : 0;
                // Excited spectators animate at 10 frames per second; calm ones at 7.2 to 10.8,
                // depending on faz.
                float hiz = poz == 1 ? 10f : 9f * (0.8f + k.faz * 0.4f);
                // With zaman 2, hiz 10 and faz 0.5 the frame is (20 + 4) % 8 = 0.
                int adim = (int)(zaman * hiz + k.faz * KARE) % KARE;
                // Row (v * 2 + poz) is 0..7 and column a * KARE + adim is 0..15. For v 3, poz 1, a 1
                // and frame 7 the key is 127.
                int anahtar = (k.v * 2 + poz) * SUTUN + k.a * KARE + adim;
                List<Matrix4x4> kovaListe;
                if (!kova.TryGetValue(anahtar, out kovaListe))
                {
                    kovaListe = new List<Matrix4x4>(64);
                    kova[anahtar] = kovaListe;
                }
                // Only excited spectators bounce, using the positive half of a sine wave, up to
                // 0.22 * cosku.
                float zipla = coskulu ? Mathf.Max(0f, Mathf.Sin(zaman * 7f + k.faz * 6.28f)) * 0.22f * cosku : 0f;
                // TransformPoint uses the parent's current transform, so spectators follow arena
                // and end-stand moves.
                kovaListe.Add(Matrix4x4.TRS(k.ust.TransformPoint(k.p) + new Vector3(0, zipla, 0), k.yon, Vector3.one));
            }
            // Material is filled per bucket below; shadows are off for the whole crowd.
            RenderParams rp = new RenderParams(null) { shadowCastingMode = ShadowCastingMode.Off, receiveShadows = false };
            foreach (KeyValuePair<int, List<Matrix4x4>> kv in kova)
            {
                List<Matrix4x4> liste = kv.Value;
                if (liste.Count == 0) continue;
                rp.material = kartMat[kv.Key];
                // Large buckets are split: 2500 instances draw as 1023, 1023 and 454.
                for (int bas = 0; bas < liste.Count; bas += 1023)
                {
                    int adet = Mathf.Min(1023, liste.Count - bas);
                    // Copies the chunk into the shared buffer passed to the draw call.
                    liste.CopyTo(bas, tampon, 0, adet);
                    Graphics.RenderMeshInstanced(rp, kartMesh, 0, tampon, adet, 0);
                }
            }
        }
    }
}
