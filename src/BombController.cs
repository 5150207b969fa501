/*
 * Builds a procedural C-4 bomb model with a four-digit seven-segment clock, runs its countdown,
 * and moves the bomb between the player's hand and free physics. Awake adds the Rigidbody and
 * BoxCollider, then builds the model (Gorunus, whose last step draws the starting time) and the
 * ground marker (Isaret). Hazirla sets the time and silently puts the bomb in hand; Baslat then
 * lets Update count down. Each frame Update lowers Kalan and drives the beeps, LCD, LED and
 * last-five-seconds pulse. While the bomb lies loose, Update also places the marker, tries a
 * pickup and pulls the bomb back if it leaves the play area. ElindenDusur and EleAl switch the
 * body between kinematic-in-hand and dynamic, and Patlat runs once at zero, hiding the model and
 * throwing the player.
 */
using UnityEngine;

namespace ObneRex
{
    /// <summary>
    /// Bomba kompleti C-4 (1.3 ölçek): deri kılıfta dolgu + saat + 4 renk kablo.
    /// Gövde el/sırt/yürüyüş hiyerarşisinde kalır. Geri sayım fizik dışıdır —
    /// savrulma veya baygınlık süreye dokunmaz. 5 sn’den az kalınca kasa kırmızı
    /// nabız atar ve titrer; 100 sn’den az kalınca rakamlar saniye:salise gösterir.
    /// </summary>
    public class BombController : MonoBehaviour
    {
        /// <summary>
        /// Shared instance set in Awake; the last BombController to wake replaces any earlier one.
        /// </summary>
        public static BombController I;
        Rigidbody rb;
        BoxCollider kutu;
        Transform gorunus;       // el/sırt/yerdeki model
        Transform fitilUcu;      // LED (ışık noktası)
        Material govdeMat;       // ekran emisyonu (kırmızı nabız)
        ParticleSystem kivilcim;
        Light isik;
        AudioSource fitilSes;

        Transform isaret;        // küp/ok (yerdeyken)
        Transform isaretOk;
        /// <summary>
        /// sonBip collects time since the last beep; alKilit is the pickup lock, set to 0.9 s on
        /// each drop and counted down only while the bomb is loose.
        /// </summary>
        float sonBip, alKilit;
        /// <summary>
        /// Lets Update activate the marker once per drop instead of calling SetActive every frame.
        /// </summary>
        bool isaretAcik;
        /// <summary>
        /// Seconds the bomb has spent continuously outside the safety bounds; goes back to zero as
        /// soon as it is inside again.
        /// </summary>
        float disariT;

        // --- Saat ekranı: 4 hane × 7 segment (LCD) ---
        Renderer[] seg;            // 4×7 ışıklı malzeme atanan render'lar
        Material segYanik, segSonuk, ekranMat, ledMat; // yanık/sönük + siyah cam + LED
        Renderer iki1, iki2, ledR; // ara iki noktası + zamanlama LED'i
        /// <summary>
        /// Phase accumulator for the LED blink; its fractional part decides whether the LED is lit.
        /// </summary>
        float ledT;

        /// <summary>
        /// Model scale while loose; in hand Olcek gives 1 instead.
        /// </summary>
        const float OLCEK = 1.3f;
        // Segment haritası: a üst, b sağ üst, c sağ alt, d alt, e sol alt, f sol üst, g orta.
        static readonly Color govdeRenk = new(0.07f, 0.07f, 0.09f);
        /// <summary>
        /// Indexed by digit 0–9; Ekran treats bit j as segment j in the a..g order above, with a as
        /// bit 0.
        /// </summary>
        static readonly int[] RAKAM = { // a b c d e f g → maske
            0b111111, 0b000110, 0b1011011, 0b1001111, 0b1100110,
            0b1101101, 0b1111101, 0b0000111, 0b1111111, 0b1101111
        };

        // --- Durum ---
        public float Kalan { get; private set; }
        /// <summary>
        /// Largest countdown value so far; SureEkle raises it when a bonus pushes Kalan above it.
        /// </summary>
        public float Toplam { get; private set; }
        /// <summary>
        /// Time is subtracted in Update only while this is true; Baslat sets it, Durdur and Patlat
        /// clear it.
        /// </summary>
        public bool Isliyor { get; private set; }
        public bool Elde { get; private set; }
        public bool Patladi { get; private set; }

        /// <summary>
        /// Patlama comes from Patlat, Dustu from ElindenDusur, and Alindi from a non-silent EleAl,
        /// so Hazirla's silent hand-over raises none of them.
        /// </summary>
        public event System.Action Patlama, Dustu, Alindi;

        void Awake()
        {
            I = this;
            gameObject.layer = 0;
            rb = gameObject.AddComponent<Rigidbody>();
            rb.mass = 4f;
            rb.interpolation = RigidbodyInterpolation.Interpolate;
            // Continuous dynamic detection keeps the thrown bomb, which leaves the hand at up to
            // 11 plus the player's speed, from passing through thin colliders.
            rb.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
            rb.linearDamping = 0.1f;
            rb.angularDamping = 0.4f;
            kutu = gameObject.AddComponent<BoxCollider>();
            // Base box scaled by 1.3, matching the loose model size.
            kutu.size = new Vector3(0.52f, 0.2f, 0.30f) * OLCEK;
            // Maximum combine means the bounce is at least 0.45 against any surface, so a dropped
            // bomb rebounds visibly.
            kutu.sharedMaterial = new PhysicsMaterial("Bomba")
            { bounciness = 0.45f, dynamicFriction = 0.5f, staticFriction = 0.5f,
              bounceCombine = PhysicsMaterialCombine.Maximum };

            // Order matters: Gorunus creates the segments and LED and calls Ekran, and the marker
            // must exist before EleAl or Update touch it.
            Gorunus();
            fitilSes = Ses.Dongu(gameObject, "fitil", 0.35f);
            Isaret();
        }

        /// <summary>
        /// Update reapplies this every frame, so a bomb in hand renders at 1 and a loose one at
        /// 1.3.
        /// </summary>
        float Olcek => Elde ? 1f : OLCEK; // elde 1.0, yerde 1.3

        // --- Görünüm: deri kılıfta dolgu (eldiven gurubu: aynı ölçü + gölge tabanı) ---
        void Gorunus()
        {
            // Every visible part hangs under this child, so tilting, pulsing and hiding change the
            // model without moving the physics body.
            gorunus = new GameObject("Gorunus").transform;
            gorunus.SetParent(transform, false);
            Material deri = Malzeme.Doku("deri", new Color(0.36f, 0.40f, 0.24f), 0.6f, 0.42f);
            Material beyaz = Malzeme.Al("C4Kil", new Color(0.86f, 0.84f, 0.76f), 0.15f);
            Material kaucuk = Malzeme.Doku("kaucuk", new Color(0.09f, 0.09f, 0.10f), 0.5f, 0.35f);
            Material kasaMat = Malzeme.Al("C4Kasa", new Color(0.05f, 0.05f, 0.055f), 0.55f, .1f);
            Material vidaMat = Malzeme.Al("C4Vida", new Color(0.6f, 0.6f, 0.62f), 0.7f, 1f);

            // deri kılıf: 3 blok (dolu astar + iki tel) + 2 kauçuk bant
            for (int i = 0; i < 3; i++)
            {
                // Three blocks along local Z at -0.09, 0 and 0.09.
                float gx = (i - 1) * 0.09f;
                Malzeme.Sekil(PrimitiveType.Cube, "Kalip" + i, gorunus, new Vector3(0, 0, gx),
                    new Vector3(0.50f, 0.11f, 0.084f), deri, false);
                Malzeme.Sekil(PrimitiveType.Cube, "KilUc" + i, gorunus, new Vector3(-0.252f, 0, gx),
                    new Vector3(0.006f, 0.10f, 0.076f), beyaz, false);
                Malzeme.Sekil(PrimitiveType.Cube, "KilUc2" + i, gorunus, new Vector3(0.252f, 0, gx),
                    new Vector3(0.006f, 0.10f, 0.076f), beyaz, false);
                var y = LevelGenerator.Yazi(gorunus, "CHARGE DEMOLITION M112  C-4",
                    new Vector3(0, -0.056f, gx), 0.0028f, new Color(0.85f, 0.75f, 0.25f));
                // Rotates each label onto the block face at y = -0.056.
                y.transform.localRotation = Quaternion.Euler(-90, 0, 180);
            }
            foreach (float bx in new[] { -0.17f, 0.17f })
                Malzeme.Sekil(PrimitiveType.Cube, "Bant", gorunus, new Vector3(bx, 0, 0),
                    new Vector3(0.045f, 0.12f, 0.276f), kaucuk, false);
            // saatin altlık kasası
            Malzeme.Sekil(PrimitiveType.Cube, "Kasa", gorunus, new Vector3(0f, 0.082f, 0f),
                new Vector3(0.34f, 0.054f, 0.20f), kasaMat, false);
            // One screw at each corner of the clock case top.
            foreach (Vector3 v in new[] { new Vector3(-.155f, .11f, -.085f), new Vector3(.155f, .11f, -.085f),
                     new Vector3(-.155f, .11f, .085f), new Vector3(.155f, .11f, .085f) })
                Malzeme.Sekil(PrimitiveType.Cylinder, "Vida", gorunus, v, new Vector3(.014f,.002f,.014f), vidaMat, false);
            // Saat ekranı: daha küçük, ışıklı malzemeye dayalı 7-segment LCD
            ekranMat = new Material(Malzeme.Al("C4Ekran", new Color(0.03f, 0.005f, 0.005f), 0.9f));
            // The emission keyword must be on for _EmissionColor to show; Update rewrites that
            // colour every frame.
            ekranMat.EnableKeyword("_EMISSION");
            ekranMat.SetColor("_EmissionColor", new Color(0.05f, 0f, 0f));
            // govdeMat and ekranMat refer to the same material instance.
            govdeMat = ekranMat; // eski nabız akışı ekran modülünü kullanır
            Malzeme.Sekil(PrimitiveType.Cube, "Ekran", gorunus, new Vector3(0f, .1095f, -.005f),
                new Vector3(.28f, .002f, .12f), ekranMat, false);

            // 4 hane × 7 segment = 28 dikdörtgen.
            segYanik = Malzeme.Isikli("C4Seg", new Color(1f,.1f,.06f), new Color(1f,.06f,.02f)*3.6f);
            segSonuk = Malzeme.Al("C4SegSonuk", new Color(.035f,.006f,.005f), 0.3f);
            seg = new Renderer[28];
            // Two digits on each side of the gap at x = 0, where the colon dots sit.
            float[] haneX = { -0.098f, -0.044f, 0.044f, 0.098f };
            for (int h = 0; h < 4; h++)
            {
                Vector3 hane = new Vector3(haneX[h], .111f, -.005f);
                // Offsets for segments a..g in RAKAM bit order: top, upper right, lower right,
                // bottom, lower left, upper left, middle.
                var parcalar = new[] {
                    new Vector3(0,0,.034f), new Vector3(.019f,0,.017f), new Vector3(.019f,0,-.017f),
                    new Vector3(0,0,-.034f), new Vector3(-.019f,0,-.017f), new Vector3(-.019f,0,.017f), Vector3.zero };
                for (int s = 0; s < 7; s++)
                {
                    // Horizontal segments are long in X, vertical ones long in Z.
                    bool yatay = s == 0 || s == 3 || s == 6; // üst/alt/orta
                    var rr = Malzeme.Sekil(PrimitiveType.Cube, "Seg", gorunus,
                        hane + parcalar[s],
                        yatay ? new Vector3(.0323f, .002f, .008f) : new Vector3(.008f, .002f, .0289f),
                        segSonuk, false).GetComponent<Renderer>();
                    rr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                    // Ekran relies on the index h*7+s, meaning digit h and segment s.
                    seg[h * 7 + s] = rr;
                }
            }
            // ara iki noktası ve zamanlama LED'i
            iki1 = Malzeme.Sekil(PrimitiveType.Cube, "Iki1", gorunus, new Vector3(0, .111f, .008f),
                new Vector3(.008f, .002f, .008f), segYanik, false).GetComponent<Renderer>();
            iki2 = Malzeme.Sekil(PrimitiveType.Cube, "Iki2", gorunus, new Vector3(0, .111f, -.018f),
                new Vector3(.008f, .002f, .008f), segYanik, false).GetComponent<Renderer>();
            // A private copy, because Update writes its emission colour every frame for the blink.
            ledMat = new Material(Malzeme.Al("C4Led", new Color(.3f,.02f,.02f), 0.9f));
            ledMat.EnableKeyword("_EMISSION");
            ledR = Malzeme.Sekil(PrimitiveType.Sphere, "Led", gorunus, new Vector3(0.135f, 0.112f, 0.075f),
                Vector3.one * 0.014f, ledMat, false).GetComponent<Renderer>();
            Malzeme.Sekil(PrimitiveType.Cylinder, "Anahtar", gorunus, new Vector3(-0.135f, 0.118f, 0.075f),
                new Vector3(0.010f, 0.012f, 0.010f), vidaMat, false);
            // 4 kablo (kırmızı/mavi/sarı/yeşil) dolguların üzerinden üste uzanır
            Kablo(new Vector3(-0.12f, .09f, 0.10f), new Vector3(-0.20f, .16f, 0.20f),
                new Vector3(-0.28f, .05f, 0.16f), new Vector3(-0.22f, .02f, 0.13f), new Color(.75f,.06f,.05f));
            Kablo(new Vector3(-0.06f, .09f, 0.10f), new Vector3(-0.05f, .14f, 0.24f),
                new Vector3(0.02f, .06f, 0.20f), new Vector3(0.05f, .03f, 0.135f), new Color(.08f,.2f,.7f));
            Kablo(new Vector3(0.10f, .09f, 0.10f), new Vector3(0.20f, .17f, 0.19f),
                new Vector3(0.29f, .07f, 0.12f), new Vector3(0.23f, .02f, 0.05f), new Color(.85f,.7f,.08f));
            Kablo(new Vector3(0.12f, .08f, -0.10f), new Vector3(0.24f, .14f, -0.2f),
                new Vector3(0.30f, .00f, -0.15f), new Vector3(0.22f, -.03f, -0.135f), new Color(.12f,.5f,.15f));

            // El/sırt/yürüyüş hiyerarşi içinde gölge üretir.
            foreach (var rr in gorunus.GetComponentsInChildren<Renderer>())
                if (!System.Array.Exists(seg, x => x == rr))
                    rr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;

            // Sadece Gorunus döner ve ökçe temasındaki taban sabit kalır.
            gorunus.localRotation = Quaternion.Euler(-38f, 0, 0);
            gorunus.localScale = Vector3.one * OLCEK;

            // fitilUcu points at the LED sphere's transform.
            fitilUcu = ledR.transform;
            var isikGo = new GameObject("LedIsik");
            isikGo.transform.SetParent(gorunus, false);
            isikGo.transform.localPosition = new Vector3(0, 0.20f, -0.05f);
            isik = isikGo.AddComponent<Light>();
            isik.type = LightType.Point;
            isik.color = new Color(1f, 0.12f, 0.05f);
            isik.range = 1.6f;
            isik.intensity = 0.6f;
            isik.shadows = LightShadows.None;
            // Shows the starting time from settings, or 30 s when GameSettings.Aktif is null.
            Ekran(GameSettings.Aktif != null ? GameSettings.Aktif.bombaSuresi : 30f);
        }

        /// <summary>
        /// Builds a cable along a cubic Bézier curve through a..d in model space.
        /// </summary>
        void Kablo(Vector3 a, Vector3 b, Vector3 c, Vector3 d, Color renk)
        {
            // eğri: 8 silindir segmentiyle çizilmiş kıvrımlı kablo
            var m = Malzeme.Al("C4Kablo" + ColorUtility.ToHtmlStringRGB(renk), renk, 0.55f);
            Vector3 p = a;
            for (int i = 1; i <= 8; i++)
            {
                float t = i / 8f, u = 1 - t;
                // Cubic Bézier point at t; at t = 1 it equals d, so the cable ends exactly on the
                // fourth point.
                Vector3 n = u*u*u*a + 3*u*u*t*b + 3*u*t*t*c + t*t*t*d;
                var s = Malzeme.Sekil(PrimitiveType.Cylinder, "Kablo", gorunus,
                    (p + n) / 2, new Vector3(0.011f, (n - p).magnitude / 2 + 0.003f, 0.011f), m, false);
                // Aligns the cylinder's up axis with the segment direction.
                s.transform.localRotation = Quaternion.FromToRotation(Vector3.up, n - p);
                p = n;
            }
        }

        /// <summary>Kalan süreyi (sn) dijital LCD'de verir; 100 sn ve üstü dakika:saniyedir,
        /// altında saniye:salisedir. Sayım sürerken iki nokta yanıp söner.</summary>
        void Ekran(float k)
        {
            // Returns early until Gorunus has built the segments.
            if (seg == null) return;
            k = Mathf.Max(0f, k);
            int v; // dakika/saniye iki hane veya saniye/salise iki hane
            // From 100 s up, the time shows as minutes:seconds, rounded up: 125.3 s → 126 → 2 min
            // 6 s → 206, shown as 0206; minutes cap at 99.
            if (k >= 100f) { int tc = Mathf.CeilToInt(k); v = Mathf.Min(99, tc / 60) * 100 + (tc % 60); }
            else { int s = Mathf.FloorToInt(k), sl = Mathf.FloorToInt((k - s) * 100f); v = s * 100 + sl; }
            v = Mathf.Clamp(v, 0, 9999);
            // Four decimal digits with leading zeros kept.
            int[] h = { (v/1000)%10, (v/100)%10, (v/10)%10, v%10 };
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 7; j++)
                {
                    var m = (RAKAM[h[i]] >> j & 1) == 1 ? segYanik : segSonuk;
                    // Assigns only on change, so the 28 renderers are not rewritten every frame.
                    if (seg[i*7+j].sharedMaterial != m) seg[i*7+j].sharedMaterial = m;
                }
            // The colon stays lit while stopped and blinks at 1 Hz, half on and half off, while
            // counting.
            bool nokta = !Isliyor || Mathf.Repeat(Time.time, 1f) < .5f;
            iki1.enabled = iki2.enabled = nokta;
        }

        void Isaret()
        {
            // "Bomba üzerinde" işareti: dönen sarı kademeli çember + havada ok
            isaret = new GameObject("BombaIsareti").transform;
            var m = Malzeme.Isikli("Isaret", new Color(1f, .85f, .1f), new Color(1f, .7f, .1f));
            for (int i = 0; i < 32; i++)
            {
                // 32 evenly spaced pieces on a circle of radius 1.
                float a = i / 32f * Mathf.PI * 2;
                var p = Malzeme.Sekil(PrimitiveType.Cube, "halka", isaret,
                    new Vector3(Mathf.Cos(a), 0.03f, Mathf.Sin(a)) * 1f, new Vector3(.05f, .02f, .2f), m, false);
                p.GetComponent<Renderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                // Turns each piece so its long Z side follows the circle's tangent at angle a.
                p.transform.localRotation = Quaternion.Euler(0, -a * Mathf.Rad2Deg, 0);
                p.transform.localPosition = new Vector3(Mathf.Cos(a), .03f, Mathf.Sin(a));
            }
            isaretOk = new GameObject("Ok").transform;
            isaretOk.SetParent(isaret, false);
            Malzeme.Sekil(PrimitiveType.Cube, "sap", isaretOk, new Vector3(0, 0.45f, 0), new Vector3(.22f, .50f, .08f), m, false);
            for (int i = 0; i < 5; i++)
            {
                // Five bars narrowing from 0.62 to 0.14 downward, forming the arrowhead below the
                // shaft.
                float g = 0.62f - i * 0.12f;
                Malzeme.Sekil(PrimitiveType.Cube, "uc" + i, isaretOk, new Vector3(0, 0.15f - i*0.065f, 0),
                    new Vector3(g, .07f, .08f), m, false);
            }
            // Hidden until the bomb is loose.
            isaret.gameObject.SetActive(false);
        }

        // --------- Durum denetimleri ---------
        /// <summary>Bombayı yeni süreyle kurar ve sessizce oyuncunun eline verir.</summary>
        public void Hazirla(float sure)
        {
            // Clears both flags, so an exploded bomb can be reused; counting waits for Baslat.
            Toplam = Kalan = sure; Isliyor = false; Patladi = false;
            // Shows the model again after Patlat hid it.
            gorunus.gameObject.SetActive(true);
            // Silent pickup: no sound and no Alindi event.
            EleAl(true);
            // From the next frame, Update replaces this scale with Olcek.
            gorunus.localScale = Vector3.one * OLCEK;
            Ekran(Kalan);
        }
        /// <summary>
        /// Has no effect after an explosion until Hazirla clears Patladi.
        /// </summary>
        public void Baslat() { if (!Patladi) Isliyor = true; }
        public void Durdur() { Isliyor = false; fitilSes.Stop(); }

        /// <summary>Oyun içi bonus: geri sayıma eklenir, toplam gerekirse büyür.</summary>
        public void SureEkle(float sn)
        {
            // Result held to 1–999 s; 3 s left with -5 added gives 1, never zero.
            Kalan = Mathf.Clamp(Kalan + sn, 1f, 999f);
            Toplam = Mathf.Max(Toplam, Kalan);
        }

        void Start()
        {
            // If PlayerController.I is null here, no knockback handler is attached and knockbacks
            // never knock the bomb loose.
            var p = PlayerController.I;
            if (p != null)
                p.Savruldu += (darbe, baygin, dussun) =>
                { if (Elde && dussun) ElindenDusur(darbe); };
        }

        void EleAl(bool sessiz = false)
        {
            var p = PlayerController.I;
            // Without a player nothing changes.
            if (p == null) return;
            Elde = true;
            // Kinematic, uninterpolated and without a collider, so only the hand transform moves
            // it and it cannot push the player.
            rb.interpolation = RigidbodyInterpolation.None;
            rb.isKinematic = true;
            kutu.enabled = false;
            // Attaches to the rig's hand point with zero local pose; the model's own tilt lives on
            // gorunus.
            transform.SetParent(p.Rig.ElNoktasi, false);
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            isaret.gameObject.SetActive(false);
            isaretAcik = false;
            if (!sessiz) { Ses.Cal("al", transform.position, .8f, 1f); Alindi?.Invoke(); }
        }

        /// <summary>Darbe bombayı ellerden savurur; geri sayım devam eder, el ile de
        /// tekrar toplanabilir.</summary>
        public void ElindenDusur(Vector3 darbe)
        {
            if (!Elde) return;
            var p = PlayerController.I;
            // Player velocity is read before unparenting so the bomb inherits it.
            Vector3 hiz = p != null ? p.Hiz : Vector3.zero;
            transform.SetParent(null, true);
            Elde = false;
            rb.isKinematic = false;
            rb.interpolation = RigidbodyInterpolation.Interpolate;
            kutu.enabled = true;
            // Ignoring every player collider keeps the bomb from hitting the body it just left.
            if (p != null) foreach (var c in p.Rig.Carpismalar)
                Physics.IgnoreCollision(kutu, c, true);
            // Very small impulses get a random direction.
            Vector3 y = darbe.sqrMagnitude > 0.01f ? darbe.normalized : Random.onUnitSphere;
            // Throw speed is the impulse magnitude / 40, held to 4–11: 200 → 5, 40 → 4, 600 → 11;
            // an upward 5 is always added.
            rb.linearVelocity = hiz + y * Mathf.Clamp(darbe.magnitude / 40f, 4f, 11f) + Vector3.up * 5f;
            rb.angularVelocity = Random.onUnitSphere * 12f;
            // Blocks re-pickup for 0.9 s, counted down in Update.
            alKilit = 0.9f;
            Ses.Cal("dusur", transform.position, .8f, 1f);
            Dustu?.Invoke();
        }

        /// <summary>Bombanın görünen modeli.</summary>
        public Transform Govde => gorunus;

        /// <summary>Yerdeki bombayı oyuncunun eline geri verir.</summary>
        public void GeriVer()
        {
            // No pickup while already in hand or after the explosion.
            if (Elde || Patladi) return;
            EleAl();
        }

        // --------- Dongu ---------
        void Update()
        {
            float dt = Time.deltaTime;
            if (Isliyor)
            {
                Kalan -= dt;
                // Clamps to zero and explodes; the return skips the rest of this frame's display
                // and marker work.
                if (Kalan <= 0f) { Kalan = 0f; Patlat(); return; }
            }
            // panik katsayıları: son 5 sn ve son 10 sn
            float panik = Isliyor ? Mathf.Clamp01(1f - Kalan / 5f) : 0;
            float panik2 = Isliyor ? Mathf.Clamp01(1f - Kalan / 10f) : 0;
            // Bip aralığı: 10 sn'ye kadar 1 sn, sonra 850 ms'den 110 ms'ye iner.
            float aralik = Isliyor ? (Kalan > 10f ? 1f : Mathf.Lerp(.85f, .11f, Mathf.Pow(panik2, 1.4f))) : 999f;
            sonBip += dt;
            if (sonBip >= aralik)
            {
                sonBip = 0;
                // In the last 3 s the final beep is used; volume is 0.12 above 10 s, otherwise
                // 0.16→0.6 by panik2², and pitch goes 1→1.18.
                Ses.Cal(Kalan > 3 ? "bip" : "bipSon", transform.position,
                    Kalan > 10f ? .12f : Mathf.Lerp(.16f, .6f, panik2 * panik2),
                    Mathf.Lerp(1f, 1.18f, panik2));
                // Within 5 s a heartbeat joins only the beeps that fall in the upper half of a
                // second.
                if (Kalan <= 5f && Mathf.Repeat(Kalan, 1f) > .5f) Ses.Cal("kalp", transform.position, Mathf.Lerp(.2f,.5f,panik), 1f);
            }
            Ekran(Kalan);

            // 1 − e^(−8·dt) gives easing that does not depend on frame rate, toward -48 in first
            // person and -38 otherwise.
            if (Elde)
                gorunus.localRotation = Quaternion.Slerp(gorunus.localRotation,
                    Quaternion.Euler(ThirdPersonCamera.FpsAktif ? -48f : -38f, 0, 0),
                    1f - Mathf.Exp(-8f * dt));

            // LED nabzı — zamanlama hızlanır
            float hiz = Isliyor ? (Kalan > 5f ? 1f : Mathf.Lerp(3f, 12f, panik)) : .5f;
            ledT += dt * hiz;
            // Lit for the first 35% of each cycle.
            bool yak = Mathf.Repeat(ledT, 1f) < 0.35f;
            ledMat.SetColor("_EmissionColor", yak ? new Color(1f, 0.05f, 0.02f) * 6f : Color.black);
            // LCD kırmızı arka ışığı son 5 sn'de nabız atar ve titrer.
            if (Isliyor && Kalan <= 5f)
            {
                // Square wave from the sign of the sine; frequency rises from 8 to 30 rad/s with
                // panik.
                float nabiz = Mathf.Sin(Time.time * Mathf.Lerp(8f, 30f, panik)) > 0 ? 1f : 0f;
                ekranMat.SetColor("_EmissionColor", new Color(.6f,.02f,.01f) * nabiz * Mathf.Lerp(.3f,1.2f,panik));
                // Scale pulses up by 3%→10% at 6→16 rad/s, on top of Olcek.
                float titre = 1f + Mathf.Abs(Mathf.Sin(Time.time * Mathf.Lerp(6f, 16f, panik))) * Mathf.Lerp(0.03f, 0.10f, panik);
                gorunus.localScale = Vector3.one * (Olcek * titre);
            }
            else
            {
                ekranMat.SetColor("_EmissionColor", new Color(0.05f, 0, 0));
                gorunus.localScale = Vector3.one * Olcek;
            }
            // The point light follows the LED blink.
            isik.intensity = yak ? 0.5f : 0.1f;

            if (!Elde && !Patladi)
            {
                alKilit -= dt;
                if (!isaretAcik) { isaret.gameObject.SetActive(true); isaretAcik = true; }
                // çember zemine oturur (döşeme Y=0; delik zemininde de boşluk bırakmaz)
                float zeminY = transform.position.y - 0.3f;
                if (Physics.Raycast(transform.position, Vector3.down, out var rh, 20f, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore))
                    zeminY = rh.point.y;
                isaret.position = new Vector3(transform.position.x, zeminY, transform.position.z);
                // Spins 90 degrees per second about world Y.
                isaret.Rotate(0, 90 * dt, 0, Space.World);
                isaretOk.position = transform.position + Vector3.up *
                    (1.2f + Mathf.Abs(Mathf.Sin(Time.time * 4)) * 0.35f);
                // The arrow faces the camera's horizontal heading, or identity without a main
                // camera.
                isaretOk.rotation = Camera.main
                    ? Quaternion.LookRotation(Vector3.ProjectOnPlane(Camera.main.transform.forward, Vector3.up))
                    : Quaternion.identity;

                // geri alma: temas yeter (baygınken alınmaz); en son sarsıntıdan 0,9 sn sonra
                var p = PlayerController.I;
                // Pickup by touch: within 1.5 of a point 0.8 above the player's origin, once the
                // lock has run out and the player is not fainted.
                if (p != null && alKilit <= 0f && !p.Baygin &&
                    (transform.position - (p.transform.position + Vector3.up * 0.8f)).magnitude < 1.5f)
                    EleAl();

                // güvenlik ağı — uzun uçuş veya uçurum altı; hemen kabul edilmez.
                bool disarda = Mathf.Abs(transform.position.x) > 5.25f || transform.position.y < -2.5f;
                disariT = disarda ? disariT + Time.deltaTime : 0f;
                if (disariT > 0.8f || transform.position.y < (GameManager.I ? GameManager.I.dusmeY + 6f : -6f))
                {
                    disariT = 0f;
                    // A conscious player gets a teleport effect and the bomb back in hand; for a
                    // fainted player, who cannot pick it up, the bomb is placed 1.2 above them
                    // with its velocity cleared.
                    if (p != null && !p.Baygin) { Efekt.Isinlanma(transform.position, new Color(1f, .5f, .2f)); GeriVer(); }
                    else if (p != null) { transform.position = p.transform.position + Vector3.up * 1.2f;
                        var bombaRb = GetComponent<Rigidbody>(); if (bombaRb) bombaRb.linearVelocity = Vector3.zero; }
                }
            }
        }

        // --------- Patlama ---------
        void Patlat()
        {
            // Runs once; only Hazirla clears Patladi.
            if (Patladi) return;
            Patladi = true;
            Isliyor = false;
            fitilSes.Stop();
            Vector3 m = transform.position;
            Efekt.Patlama(m, 1.2f);
            Ses.Cal("patlama", m, 1f, 1f);
            if (ThirdPersonCamera.I) ThirdPersonCamera.I.Salla(1.2f, 0.9f);
            gorunus.gameObject.SetActive(false);
            isaret.gameObject.SetActive(false);
            if (Elde) transform.SetParent(null, true);
            Elde = false;
            // Physics switched off, so the hidden body stays inert at the blast point.
            rb.isKinematic = true;
            kutu.enabled = false;
            var p = PlayerController.I;
            if (p != null)
            {
                // Horizontal push away from the blast; if the player stands at the centre, the
                // push goes along -Model.forward.
                Vector3 y = p.Merkez - m; y.y = 0;
                y = y.sqrMagnitude < .01f ? -p.Model.forward : y.normalized;
                // Fixed force of 380 sideways and 1100 upward, independent of distance.
                p.Savur(y * 380f + Vector3.up * 1100f, 3.5f, false);
            }
            // Listeners run after the player has been thrown.
            Patlama?.Invoke();
        }
    }
}
