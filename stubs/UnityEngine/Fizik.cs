// Stand-in for the Unity engine's physics (not the engine's code): plain but working. Rigid bodies
// move by their velocity under gravity; box, sphere and capsule colliders (with their transform's
// rotation and scale) stop and push out the bodies that run into them and take away the velocity
// into the contact; kinematic bodies follow MovePosition/MoveRotation; a joint holds its body to the
// connected body; trigger enter/stay/exit and collision enter/stay messages reach the scripts; the
// queries test the enabled colliders' real shapes. As in Unity with autoSyncTransforms off,
// transform changes reach the physics at the next step or at Physics.SyncTransforms; a collider
// added or edited since then is taken as it stands. Friction only slows sliding (a lone sphere or
// capsule is taken to roll); there are no rotation dynamics beyond the angular velocity that
// scripts set.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic, ContinuousSpeculative }
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }
    public enum PhysicsMaterialCombine { Average = 0, Multiply = 1, Minimum = 2, Maximum = 3 }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public class PhysicsMaterial : Object
    {
        public PhysicsMaterial(string ad) { name = ad; }
        public float bounciness { get; set; }
        public float dynamicFriction { get; set; } = 0.6f;
        /// <summary>
        /// Static friction is stored but never read by the step, which uses only dynamic friction;
        /// Unity also uses static friction to hold resting contacts still.
        /// </summary>
        public float staticFriction { get; set; } = 0.6f;
        public PhysicsMaterialCombine frictionCombine { get; set; }
        public PhysicsMaterialCombine bounceCombine { get; set; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
    }

    public class Collision
    {
        /// <summary>
        /// Only the other collider is carried, whereas Unity's Collision also gives the contact
        /// points, relative velocity, impulse, rigidbody and transform.
        /// </summary>
        internal Collision(Collider c) { collider = c; }
        public Collider collider { get; }
    }

    public struct SoftJointLimit
    {
        public float limit;
    }

    public class Collider : Component
    {
        bool acik = true, tetik;
        internal int sira = -1, parametre, sekilSurum = -1, parametreGoruldu = -1, govdeGoruldu = -1, sorgu;
        internal bool aktif, kirli, izgarada, buyuk;
        internal int hx0, hz0, hx1, hz1;
        internal Dugum dugum;
        internal Rigidbody govde;
        internal Sekil sekil, sekil0;
        internal List<Collider> adaylar;

        public bool enabled { get => acik; set { if (acik == value) return; acik = value; Physics.Kirlet(this); } }
        public bool isTrigger { get => tetik; set { tetik = value; Physics.Kirlet(this); } }
        public PhysicsMaterial sharedMaterial { get; set; }
        public Rigidbody attachedRigidbody => Physics.Govdesi(transform);
        public Bounds bounds
        {
            // These bounds are worked out even for a disabled collider or an inactive object,
            // whereas Unity then gives an empty box.
            get { var s = Physics.GuncelSekil(this); return new Bounds((s.min + s.max) * 0.5f, s.max - s.min); }
        }
        public Vector3 ClosestPoint(Vector3 p) => Sekil.EnYakin(Physics.GuncelSekil(this), p);

        internal virtual Sekil Olustur(Dugum d) => Sekil.Kutu(d, Vector3.zero, Vector3.one);
        internal void Degisti() { parametre++; Physics.Kirlet(this); }

        internal override void Bagla(GameObject go) { base.Bagla(go); Physics.Kaydet(this); }
        internal override void Kaldir() { base.Kaldir(); Physics.Cikar(this); }
        internal override void Yenile()
        {
            base.Yenile();
            sira = -1; sekilSurum = parametreGoruldu = govdeGoruldu = -1; sorgu = 0;
            aktif = kirli = izgarada = buyuk = false;
            dugum = null; govde = null; adaylar = null;
        }
    }

    public class BoxCollider : Collider
    {
        Vector3 merkez, boyut = Vector3.one;
        public Vector3 center { get => merkez; set { merkez = value; Degisti(); } }
        public Vector3 size { get => boyut; set { boyut = value; Degisti(); } }
        internal override Sekil Olustur(Dugum d) => Sekil.Kutu(d, merkez, boyut);
    }

    public class SphereCollider : Collider
    {
        Vector3 merkez;
        float yaricap = 0.5f;
        public Vector3 center { get => merkez; set { merkez = value; Degisti(); } }
        public float radius { get => yaricap; set { yaricap = value; Degisti(); } }
        internal override Sekil Olustur(Dugum d) => Sekil.Kure(d, merkez, yaricap);
    }

    public class CapsuleCollider : Collider
    {
        Vector3 merkez;
        float yaricap = 0.5f, boy = 2f;
        int yon = 1;
        public Vector3 center { get => merkez; set { merkez = value; Degisti(); } }
        public float radius { get => yaricap; set { yaricap = value; Degisti(); } }
        public float height { get => boy; set { boy = value; Degisti(); } }
        public int direction { get => yon; set { yon = value; Degisti(); } }
        internal override Sekil Olustur(Dugum d) => Sekil.Kapsul(d, merkez, yaricap, boy, yon);
    }

    /// <summary>Taken as a thin box of its mesh's bounds (a plane or quad is all it meets).</summary>
    public class MeshCollider : Collider
    {
        internal override Sekil Olustur(Dugum d)
        {
            var f = GetComponent<MeshFilter>();
            var m = f != null ? f.sharedMesh : null;
            // Without a mesh filter or mesh, this stub still collides as a flat 1 by 1 box at the
            // centre, whereas a Unity MeshCollider with no mesh collides with nothing.
            return m != null ? Sekil.Kutu(d, m.bounds.center, m.bounds.size) : Sekil.Kutu(d, Vector3.zero, new Vector3(1f, 0f, 1f));
        }
    }

    public class Rigidbody : Component
    {
        float kutle = 1f;
        internal Vector3 hiz, acisal, itki, ivme, acisalItki, acisalIvme, kinHiz;
        internal bool hedefKonumVar, hedefDonusVar;
        internal Vector3 hedefKonum;
        internal Quaternion hedefDonus;
        // The body's state within a step: its pose at the start and now.
        internal int sira = -1, ada, derinlik;
        internal Dugum dugum;
        internal bool simde, dinamik, oynadi, yuvarlanir, zincirde, degdi;
        internal float ters;
        internal Vector3 k0, k, kTahmin;
        internal Quaternion d0, d;
        internal List<Collider> cs = new List<Collider>();

        public float mass { get => kutle; set => kutle = Math.Max(value, 1e-7f); }
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public float linearDamping { get; set; }
        public float angularDamping { get; set; } = 0.05f;
        /// <summary>
        /// solverIterations, interpolation and collisionDetectionMode are kept but never read by
        /// the step: every body gets the same speed-based substeps and no interpolation, whereas
        /// Unity changes solving, smoothing and continuous detection by them.
        /// </summary>
        public int solverIterations { get; set; } = 6;
        public RigidbodyInterpolation interpolation { get; set; }
        public CollisionDetectionMode collisionDetectionMode { get; set; }
        public RigidbodyConstraints constraints { get; set; }
        public Vector3 linearVelocity { get => hiz; set => hiz = value; }
        public Vector3 angularVelocity { get => acisal; set => acisal = value; }
        public Vector3 position
        {
            get => transform.position;
            // The transform moves at once here, whereas in Unity setting Rigidbody.position moves
            // the body and the transform follows only after the next physics step.
            set { hedefKonumVar = false; transform.position = value; Physics.SenkronIste(); }
        }

        public void MovePosition(Vector3 p) { hedefKonum = p; hedefKonumVar = true; }
        public void MoveRotation(Quaternion q) { hedefDonus = q.normalized; hedefDonusVar = true; }
        public void AddForce(Vector3 f, ForceMode kip = ForceMode.Force)
        {
            if (isKinematic) return;
            switch (kip)
            {
                case ForceMode.Force: ivme += f / kutle; break;
                case ForceMode.Acceleration: ivme += f; break;
                case ForceMode.Impulse: itki += f / kutle; break;
                default: itki += f; break;
            }
        }
        public void AddTorque(Vector3 t, ForceMode kip = ForceMode.Force)
        {
            if (isKinematic) return;
            // Force and Impulse are divided by the inertia at the step; the other two are not.
            switch (kip)
            {
                case ForceMode.Force: acisalIvme += t; break;
                case ForceMode.Acceleration: acisalIvme += t * kutle; break;
                case ForceMode.Impulse: acisalItki += t; break;
                default: acisalItki += t * kutle; break;
            }
        }

        internal override void Bagla(GameObject go) { base.Bagla(go); Physics.Kaydet(this); }
        internal override void Kaldir() { base.Kaldir(); Physics.Cikar(this); }
        internal override void Yenile()
        {
            base.Yenile();
            sira = -1; dugum = null; simde = false; cs = new List<Collider>();
            hiz = acisal = itki = ivme = acisalItki = acisalIvme = Vector3.zero;
            hedefKonumVar = hedefDonusVar = false;
        }
    }

    [RequireComponent(typeof(Rigidbody))]
    public class Joint : Component
    {
        Rigidbody bagli;
        internal int sira = -1;
        internal bool hazir;
        internal Vector3 yerelBagli;
        internal Quaternion donus0;

        public Rigidbody connectedBody { get => bagli; set { bagli = value; hazir = false; } }
        /// <summary>
        /// enablePreprocessing is kept but never read by the step, whereas Unity uses it in solving
        /// the joint.
        /// </summary>
        public bool enablePreprocessing { get; set; } = true;
        /// <summary>How far, in degrees, the body may turn from its pose relative to the connected body.</summary>
        internal virtual float AciSiniri => 180f;

        internal override void Bagla(GameObject go) { base.Bagla(go); Physics.Kaydet(this); }
        internal override void Kaldir() { base.Kaldir(); Physics.Cikar(this); }
        internal override void Yenile() { base.Yenile(); sira = -1; hazir = false; }
    }

    public class CharacterJoint : Joint
    {
        public SoftJointLimit lowTwistLimit { get; set; } = new SoftJointLimit { limit = -20f };
        public SoftJointLimit highTwistLimit { get; set; } = new SoftJointLimit { limit = 70f };
        public SoftJointLimit swing1Limit { get; set; } = new SoftJointLimit { limit = 40f };
        public SoftJointLimit swing2Limit { get; set; } = new SoftJointLimit { limit = 40f };
        /// <summary>
        /// The projection settings are stored only, whereas Unity uses them to snap a joint that
        /// drifts too far back into place.
        /// </summary>
        public bool enableProjection { get; set; }
        public float projectionDistance { get; set; } = 0.1f;
        public float projectionAngle { get; set; } = 180f;
        /// <summary>
        /// All four limits fold into one cone angle, the largest magnitude (70 degrees with these
        /// defaults). Unity instead bounds the twist between the low and high limits and each swing
        /// axis on its own.
        /// </summary>
        internal override float AciSiniri => Math.Max(Math.Max(Math.Abs(lowTwistLimit.limit), Math.Abs(highTwistLimit.limit)),
            Math.Max(Math.Abs(swing1Limit.limit), Math.Abs(swing2Limit.limit)));
    }

    /// <summary>A transform's world frame as the physics last saw it (matrix columns, rotation).</summary>
    internal sealed class Dugum
    {
        internal Transform t;
        internal Dugum ust;
        internal int damga = -1, surum, ustSurum, derinlik;
        internal bool aktif;
        internal Vector3 yk, yo;
        internal Quaternion yd;
        internal Vector3 c0, c1, c2, p;
        internal Quaternion donus;
        internal Vector3 Nokta(Vector3 v) => p + c0 * v.x + c1 * v.y + c2 * v.z;
    }

    /// <summary>A collider's world shape: a box (centre, axes, half sizes) or a rounded segment
    /// (sphere when both ends meet, capsule otherwise), with its world AABB.</summary>
    internal struct Sekil
    {
        internal const byte KUTU = 0, YUVARLAK = 1;
        internal byte tur;
        internal Vector3 m, x, y, z, e, a, b, min, max;
        internal float r;

        static float Uz(Vector3 v) => MathF.Sqrt(v.x * v.x + v.y * v.y + v.z * v.z);
        static float D(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;

        internal static Sekil Kutu(Dugum d, Vector3 merkez, Vector3 boyut)
        {
            var s = new Sekil { tur = KUTU, m = d.Nokta(merkez), x = d.donus * Vector3.right, y = d.donus * Vector3.up, z = d.donus * Vector3.forward };
            s.e = new Vector3(MathF.Abs(boyut.x) * Uz(d.c0), MathF.Abs(boyut.y) * Uz(d.c1), MathF.Abs(boyut.z) * Uz(d.c2)) * 0.5f;
            s.Kutula();
            return s;
        }
        internal static Sekil Kure(Dugum d, Vector3 merkez, float yaricap)
        {
            var s = new Sekil { tur = YUVARLAK, m = d.Nokta(merkez) };
            s.a = s.b = s.m;
            s.r = MathF.Abs(yaricap) * MathF.Max(Uz(d.c0), MathF.Max(Uz(d.c1), Uz(d.c2)));
            s.Kutula();
            return s;
        }
        internal static Sekil Kapsul(Dugum d, Vector3 merkez, float yaricap, float boy, int yon)
        {
            var s = new Sekil { tur = YUVARLAK, m = d.Nokta(merkez) };
            float l0 = Uz(d.c0), l1 = Uz(d.c1), l2 = Uz(d.c2);
            Vector3 eksen = yon == 0 ? Vector3.right : yon == 2 ? Vector3.forward : Vector3.up;
            float boyOlcek = yon == 0 ? l0 : yon == 2 ? l2 : l1;
            float enOlcek = yon == 0 ? MathF.Max(l1, l2) : yon == 2 ? MathF.Max(l0, l1) : MathF.Max(l0, l2);
            s.r = MathF.Abs(yaricap) * enOlcek;
            float yari = MathF.Max(MathF.Abs(boy) * boyOlcek * 0.5f - s.r, 0f);
            Vector3 ek = d.donus * eksen * yari;
            s.a = s.m - ek; s.b = s.m + ek;
            s.Kutula();
            return s;
        }
        internal static Sekil KutuDunya(Vector3 merkez, Vector3 yari, Quaternion q)
        {
            var s = new Sekil { tur = KUTU, m = merkez, x = q * Vector3.right, y = q * Vector3.up, z = q * Vector3.forward };
            s.e = new Vector3(MathF.Abs(yari.x), MathF.Abs(yari.y), MathF.Abs(yari.z));
            s.Kutula();
            return s;
        }
        internal static Sekil KureDunya(Vector3 merkez, float r)
        {
            var s = new Sekil { tur = YUVARLAK, m = merkez, a = merkez, b = merkez, r = MathF.Abs(r) };
            s.Kutula();
            return s;
        }

        internal void Kutula()
        {
            if (tur == KUTU)
            {
                var h = new Vector3(
                    MathF.Abs(x.x) * e.x + MathF.Abs(y.x) * e.y + MathF.Abs(z.x) * e.z,
                    MathF.Abs(x.y) * e.x + MathF.Abs(y.y) * e.y + MathF.Abs(z.y) * e.z,
                    MathF.Abs(x.z) * e.x + MathF.Abs(y.z) * e.y + MathF.Abs(z.z) * e.z);
                min = m - h; max = m + h;
            }
            else
            {
                var h = new Vector3(r, r, r);
                min = new Vector3(MathF.Min(a.x, b.x), MathF.Min(a.y, b.y), MathF.Min(a.z, b.z)) - h;
                max = new Vector3(MathF.Max(a.x, b.x), MathF.Max(a.y, b.y), MathF.Max(a.z, b.z)) + h;
            }
        }
        internal void Kaydir(Vector3 v) { m += v; a += v; b += v; min += v; max += v; }
        /// <summary>The shape carried by a body's motion from (k0, d0) to (k, dq·d0).</summary>
        internal static Sekil Tasi(in Sekil s0, Vector3 k0, Quaternion dq, Vector3 k)
        {
            var s = s0;
            s.m = k + dq * (s0.m - k0);
            if (s.tur == KUTU) { s.x = dq * s0.x; s.y = dq * s0.y; s.z = dq * s0.z; }
            else { s.a = k + dq * (s0.a - k0); s.b = k + dq * (s0.b - k0); }
            s.Kutula();
            return s;
        }

        Vector3 Yerel(Vector3 p) { var v = p - m; return new Vector3(D(v, x), D(v, y), D(v, z)); }
        Vector3 YerelYon(Vector3 v) => new Vector3(D(v, x), D(v, y), D(v, z));
        Vector3 Dunya(Vector3 v) => x * v.x + y * v.y + z * v.z;

        static Vector3 SegmentNokta(Vector3 a, Vector3 b, Vector3 p)
        {
            var ab = b - a;
            float l = D(ab, ab);
            if (l < 1e-12f) return a;
            return a + ab * Math.Clamp(D(p - a, ab) / l, 0f, 1f);
        }

        internal static Vector3 EnYakin(in Sekil s, Vector3 p)
        {
            if (s.tur == KUTU)
            {
                var l = s.Yerel(p);
                var c = new Vector3(Math.Clamp(l.x, -s.e.x, s.e.x), Math.Clamp(l.y, -s.e.y, s.e.y), Math.Clamp(l.z, -s.e.z, s.e.z));
                if (c.x == l.x && c.y == l.y && c.z == l.z) return p;
                return s.m + s.Dunya(c);
            }
            var q = SegmentNokta(s.a, s.b, p);
            var d = p - q;
            float u = Uz(d);
            return u <= s.r ? p : q + d * (s.r / u);
        }

        /// <summary>Signed distance from a local point to a box of half sizes e, with the outward normal.</summary>
        static float KutuSd(Vector3 p, Vector3 e, out Vector3 n)
        {
            float dx = MathF.Abs(p.x) - e.x, dy = MathF.Abs(p.y) - e.y, dz = MathF.Abs(p.z) - e.z;
            float sx = p.x < 0 ? -1f : 1f, sy = p.y < 0 ? -1f : 1f, sz = p.z < 0 ? -1f : 1f;
            if (dx > 0 || dy > 0 || dz > 0)
            {
                var o = new Vector3(MathF.Max(dx, 0) * sx, MathF.Max(dy, 0) * sy, MathF.Max(dz, 0) * sz);
                float u = Uz(o);
                n = o / u;
                return u;
            }
            if (dx >= dy && dx >= dz) { n = new Vector3(sx, 0, 0); return dx; }
            if (dy >= dz) { n = new Vector3(0, sy, 0); return dy; }
            n = new Vector3(0, 0, sz);
            return dz;
        }
        static float KutuSd(Vector3 p, Vector3 e)
        {
            float dx = MathF.Abs(p.x) - e.x, dy = MathF.Abs(p.y) - e.y, dz = MathF.Abs(p.z) - e.z;
            if (dx > 0 || dy > 0 || dz > 0)
            {
                dx = MathF.Max(dx, 0); dy = MathF.Max(dy, 0); dz = MathF.Max(dz, 0);
                return MathF.Sqrt(dx * dx + dy * dy + dz * dz);
            }
            return MathF.Max(dx, MathF.Max(dy, dz));
        }

        /// <summary>The deepest point of a local segment against a box: the signed distance is convex
        /// along the segment, so a golden-section search finds it.</summary>
        static Vector3 SegmentKutu(Vector3 la, Vector3 lb, Vector3 e)
        {
            var ab = lb - la;
            if (D(ab, ab) < 1e-12f) return la;
            const float G = 0.618034f;
            float lo = 0f, hi = 1f, x1 = 1f - G, x2 = G;
            float f1 = KutuSd(la + ab * x1, e), f2 = KutuSd(la + ab * x2, e);
            for (int i = 0; i < 28; i++)
            {
                if (f1 <= f2) { hi = x2; x2 = x1; f2 = f1; x1 = hi - G * (hi - lo); f1 = KutuSd(la + ab * x1, e); }
                else { lo = x1; x1 = x2; f1 = f2; x2 = lo + G * (hi - lo); f2 = KutuSd(la + ab * x2, e); }
            }
            float t = (lo + hi) * 0.5f;
            float ft = KutuSd(la + ab * t, e), f0 = KutuSd(la, e), fb = KutuSd(lb, e);
            if (f0 < ft && f0 <= fb) t = 0f;
            else if (fb < ft) t = 1f;
            return la + ab * t;
        }

        static void SegmentSegment(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2, out Vector3 c1, out Vector3 c2)
        {
            Vector3 d1 = q1 - p1, d2 = q2 - p2, r = p1 - p2;
            float a = D(d1, d1), e = D(d2, d2), f = D(d2, r), s, t;
            if (a <= 1e-12f && e <= 1e-12f) { s = t = 0f; }
            else if (a <= 1e-12f) { s = 0f; t = Math.Clamp(f / e, 0f, 1f); }
            else
            {
                float c = D(d1, r);
                if (e <= 1e-12f) { t = 0f; s = Math.Clamp(-c / a, 0f, 1f); }
                else
                {
                    float b = D(d1, d2), den = a * e - b * b;
                    s = den > 1e-12f ? Math.Clamp((b * f - c * e) / den, 0f, 1f) : 0f;
                    t = (b * s + f) / e;
                    if (t < 0f) { t = 0f; s = Math.Clamp(-c / a, 0f, 1f); }
                    else if (t > 1f) { t = 1f; s = Math.Clamp((b - c) / a, 0f, 1f); }
                }
            }
            c1 = p1 + d1 * s; c2 = p2 + d2 * t;
        }

        /// <summary>Separation of a from b (negative when they overlap) and the normal that pushes a
        /// out of b.</summary>
        internal static float Ayrim(in Sekil a, in Sekil b, out Vector3 n)
        {
            if (a.tur == YUVARLAK && b.tur == YUVARLAK)
            {
                SegmentSegment(a.a, a.b, b.a, b.b, out var p, out var q);
                var f = p - q;
                float u = Uz(f);
                if (u > 1e-6f) n = f / u;
                else { var g = a.m - b.m; float ug = Uz(g); n = ug > 1e-6f ? g / ug : Vector3.up; }
                return u - a.r - b.r;
            }
            if (a.tur == YUVARLAK) return YuvarlakKutu(a, b, out n);
            if (b.tur == YUVARLAK) { float s = YuvarlakKutu(b, a, out n); n = -n; return s; }
            return KutuKutu(a, b, out n);
        }

        static float YuvarlakKutu(in Sekil y, in Sekil k, out Vector3 n)
        {
            var p = SegmentKutu(k.Yerel(y.a), k.Yerel(y.b), k.e);
            float sd = KutuSd(p, k.e, out var ln);
            n = k.Dunya(ln);
            return sd - y.r;
        }

        static Vector3 Eksen(in Sekil s, int i) => i == 0 ? s.x : i == 1 ? s.y : s.z;

        /// <summary>Separating-axis test of two boxes: the least overlap over the 15 axes.</summary>
        static float KutuKutu(in Sekil a, in Sekil b, out Vector3 n)
        {
            Vector3 t = a.m - b.m;
            float enAz = float.MaxValue, secilen = 0f;
            n = Vector3.up;
            for (int i = 0; i < 15; i++)
            {
                Vector3 l;
                if (i < 3) l = Eksen(a, i);
                else if (i < 6) l = Eksen(b, i - 3);
                else
                {
                    l = Vector3.Cross(Eksen(a, (i - 6) / 3), Eksen(b, (i - 6) % 3));
                    float u = Uz(l);
                    if (u < 1e-4f) continue;
                    l /= u;
                }
                float ra = a.e.x * MathF.Abs(D(a.x, l)) + a.e.y * MathF.Abs(D(a.y, l)) + a.e.z * MathF.Abs(D(a.z, l));
                float rb = b.e.x * MathF.Abs(D(b.x, l)) + b.e.y * MathF.Abs(D(b.y, l)) + b.e.z * MathF.Abs(D(b.z, l));
                float dt = D(t, l);
                float ortusme = ra + rb - MathF.Abs(dt);
                if (-ortusme > Physics.DERI) return -ortusme;
                // Face axes win near ties, so resting boxes get flat normals.
                float puan = i >= 6 ? ortusme + 1e-3f : ortusme;
                if (puan < enAz) { enAz = puan; secilen = ortusme; n = dt >= 0 ? l : -l; }
            }
            return -secilen;
        }

        /// <summary>First entry of a ray into a sphere; no hit from inside.</summary>
        static bool IsinKure(Vector3 o, Vector3 d, Vector3 c, float r, out float t)
        {
            t = 0f;
            var m = o - c;
            float b = D(m, d), cc = D(m, m) - r * r;
            if (cc <= 0f || b > 0f) return false;
            float disk = b * b - cc;
            if (disk < 0f) return false;
            t = -b - MathF.Sqrt(disk);
            return t >= 0f;
        }

        /// <summary>First entry of a ray into a capsule; no hit from inside.</summary>
        static bool IsinKapsul(Vector3 o, Vector3 d, Vector3 a, Vector3 b, float r, out float t)
        {
            t = float.MaxValue;
            var ab = b - a;
            float abab = D(ab, ab);
            if (abab < 1e-12f) return IsinKure(o, d, a, r, out t);
            var ao = o - a;
            if (Uz(o - SegmentNokta(a, b, o)) <= r) return false;
            var dp = d - ab * (D(d, ab) / abab);
            var op = ao - ab * (D(ao, ab) / abab);
            float A = D(dp, dp), B = 2f * D(dp, op), C = D(op, op) - r * r;
            if (A > 1e-12f)
            {
                float disk = B * B - 4f * A * C;
                if (disk >= 0f)
                {
                    float tt = (-B - MathF.Sqrt(disk)) / (2f * A);
                    float s = D(ao + d * tt, ab) / abab;
                    if (tt >= 0f && s >= 0f && s <= 1f) t = tt;
                }
            }
            if (IsinKure(o, d, a, r, out float t1) && t1 < t) t = t1;
            if (IsinKure(o, d, b, r, out float t2) && t2 < t) t = t2;
            return t < float.MaxValue;
        }

        /// <summary>Slab test of a local ray against a box of half sizes e; tmin may be negative.</summary>
        static bool Levha(Vector3 o, Vector3 d, Vector3 e, out float tmin, out int eksen)
        {
            tmin = float.NegativeInfinity; eksen = -1;
            float tmax = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float oi = i == 0 ? o.x : i == 1 ? o.y : o.z, di = i == 0 ? d.x : i == 1 ? d.y : d.z, ei = i == 0 ? e.x : i == 1 ? e.y : e.z;
                if (MathF.Abs(di) < 1e-12f)
                {
                    if (oi < -ei || oi > ei) return false;
                    continue;
                }
                float t1 = (-ei - oi) / di, t2 = (ei - oi) / di;
                if (t1 > t2) { float g = t1; t1 = t2; t2 = g; }
                if (t1 > tmin) { tmin = t1; eksen = i; }
                if (t2 < tmax) tmax = t2;
                if (tmin > tmax) return false;
            }
            return tmax >= 0f;
        }

        /// <summary>A ray against the shape: distance and normal of the first entry, none from inside.</summary>
        internal static bool Isin(in Sekil s, Vector3 o, Vector3 d, float enCok, out float t, out Vector3 n)
        {
            n = Vector3.zero;
            if (s.tur == KUTU)
            {
                var lo = s.Yerel(o);
                var ld = s.YerelYon(d);
                if (!Levha(lo, ld, s.e, out t, out int eksen) || t < 0f || eksen < 0 || t > enCok) return false;
                float di = eksen == 0 ? ld.x : eksen == 1 ? ld.y : ld.z;
                var ax = eksen == 0 ? s.x : eksen == 1 ? s.y : s.z;
                n = di > 0 ? -ax : ax;
                return true;
            }
            if (!IsinKapsul(o, d, s.a, s.b, s.r, out t) || t > enCok) return false;
            var pt = o + d * t;
            var f = pt - SegmentNokta(s.a, s.b, pt);
            float u = Uz(f);
            n = u > 1e-9f ? f / u : -d;
            return true;
        }

        /// <summary>A sphere swept along a ray: the distance to the first touch; a shape the sphere
        /// already overlaps at the start is not found (as in Unity).</summary>
        internal static bool Supur(in Sekil s, Vector3 o, Vector3 d, float yr, float enCok, out float t)
        {
            t = 0f;
            if (s.tur == YUVARLAK) return IsinKapsul(o, d, s.a, s.b, s.r + yr, out t) && t <= enCok;
            var lo = s.Yerel(o);
            var ld = s.YerelYon(d);
            var e = s.e;
            if (KutuSd(lo, e) <= yr) return false;
            if (!Levha(lo, ld, e + new Vector3(yr, yr, yr), out float tmin, out _)) return false;
            var p = lo + ld * MathF.Max(tmin, 0f);
            int alt = (p.x < -e.x ? 1 : 0) | (p.y < -e.y ? 2 : 0) | (p.z < -e.z ? 4 : 0);
            int ust = (p.x > e.x ? 1 : 0) | (p.y > e.y ? 2 : 0) | (p.z > e.z ? 4 : 0);
            int maske = alt | ust, sayi = (maske & 1) + ((maske >> 1) & 1) + ((maske >> 2) & 1);
            if (sayi <= 1)
            {
                t = tmin;
                return tmin >= 0f && tmin <= enCok;
            }
            // Edge or corner region: the rounded edges are capsules along the box's edges.
            var kose = new Vector3((ust & 1) != 0 ? e.x : -e.x, (ust & 2) != 0 ? e.y : -e.y, (ust & 4) != 0 ? e.z : -e.z);
            float enIyi = float.MaxValue;
            for (int k = 0; k < 3; k++)
            {
                int bit = 1 << k;
                if (sayi == 2 && (maske & bit) != 0) continue;
                Vector3 a = kose, b = kose;
                if (k == 0) { a.x = -e.x; b.x = e.x; } else if (k == 1) { a.y = -e.y; b.y = e.y; } else { a.z = -e.z; b.z = e.z; }
                if (IsinKapsul(lo, ld, a, b, yr, out float tk) && tk < enIyi) enIyi = tk;
            }
            t = enIyi;
            return enIyi <= enCok;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        internal const float DERI = 0.01f;          // contact offset: closer than this counts as touching
        const float HUCRE = 4f, SEKME_ESIGI = 2f, EN_COK_ACISAL = 50f;

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
        public static bool queriesHitTriggers { get; set; } = true;

        static readonly List<Collider> carpisanlar = new List<Collider>();
        static readonly List<Rigidbody> govdeler = new List<Rigidbody>();
        static readonly List<Joint> eklemler = new List<Joint>();
        static readonly List<Collider> kirliler = new List<Collider>();
        static readonly Dictionary<Transform, Dugum> dugumler = new Dictionary<Transform, Dugum>();
        static readonly Dictionary<long, List<Collider>> hucreler = new Dictionary<long, List<Collider>>();
        static readonly List<Collider> buyukler = new List<Collider>();
        static readonly HashSet<long> yoksayilan = new HashSet<long>();
        static Dictionary<long, (Collider a, Collider b)> temaslar = new Dictionary<long, (Collider, Collider)>();
        static Dictionary<long, (Collider a, Collider b)> yeniTemaslar = new Dictionary<long, (Collider, Collider)>();
        static Dictionary<long, (Collider a, Collider b)> tetikler = new Dictionary<long, (Collider, Collider)>();
        static Dictionary<long, (Collider a, Collider b)> yeniTetikler = new Dictionary<long, (Collider, Collider)>();
        static readonly List<Collider> sorguAday = new List<Collider>();
        static readonly List<Rigidbody> simdekiler = new List<Rigidbody>();
        static readonly List<Joint> etkinEklemler = new List<Joint>();
        static int damga, govdeSurum, sorguDamga;
        static bool senkron;

        static Physics()
        {
            Motor.FizikAdimi += Adim;
            Motor.Sifirlandi += Temizle;
        }

        static void Temizle()
        {
            foreach (var c in carpisanlar) c.sira = -1;
            foreach (var r in govdeler) r.sira = -1;
            foreach (var j in eklemler) j.sira = -1;
            carpisanlar.Clear(); govdeler.Clear(); eklemler.Clear(); kirliler.Clear(); dugumler.Clear();
            hucreler.Clear(); buyukler.Clear(); yoksayilan.Clear();
            temaslar.Clear(); yeniTemaslar.Clear(); tetikler.Clear(); yeniTetikler.Clear();
            gravity = new Vector3(0f, -9.81f, 0f);
            queriesHitTriggers = true;
            senkron = false;
            damga++; govdeSurum++;
        }

        // ---------------- registration ----------------

        internal static void Kaydet(Collider c)
        {
            if (c.sira >= 0) return;
            c.sira = carpisanlar.Count;
            carpisanlar.Add(c);
            Kirlet(c);
        }
        internal static void Cikar(Collider c)
        {
            if (c.sira < 0) return;
            var son = carpisanlar[carpisanlar.Count - 1];
            carpisanlar[c.sira] = son; son.sira = c.sira;
            carpisanlar.RemoveAt(carpisanlar.Count - 1);
            c.sira = -1;
            IzgaradanCikar(c);
        }
        internal static void Kaydet(Rigidbody r)
        {
            if (r.sira >= 0) return;
            r.sira = govdeler.Count;
            govdeler.Add(r);
            govdeSurum++;
        }
        internal static void Cikar(Rigidbody r)
        {
            if (r.sira < 0) return;
            var son = govdeler[govdeler.Count - 1];
            govdeler[r.sira] = son; son.sira = r.sira;
            govdeler.RemoveAt(govdeler.Count - 1);
            r.sira = -1;
            govdeSurum++;
        }
        internal static void Kaydet(Joint j) { if (j.sira < 0) { j.sira = eklemler.Count; eklemler.Add(j); } }
        internal static void Cikar(Joint j)
        {
            if (j.sira < 0) return;
            var son = eklemler[eklemler.Count - 1];
            eklemler[j.sira] = son; son.sira = j.sira;
            eklemler.RemoveAt(eklemler.Count - 1);
            j.sira = -1;
        }
        internal static void Kirlet(Collider c)
        {
            if (c.kirli) return;
            c.kirli = true;
            kirliler.Add(c);
        }
        internal static void SenkronIste() => senkron = true;

        internal static Rigidbody Govdesi(Transform t)
        {
            for (; t != null; t = t.ust)
                foreach (var c in t.gameObject.bilesenler)
                    if (c is Rigidbody r && !r.yokEdildi) return r;
            return null;
        }

        // ---------------- transforms and shapes ----------------

        static Dugum Al(Transform t)
        {
            if (!dugumler.TryGetValue(t, out var d)) dugumler[t] = d = new Dugum { t = t };
            return d;
        }

        static bool Ayni(Vector3 a, Vector3 b) => a.x == b.x && a.y == b.y && a.z == b.z;
        static bool Ayni(Quaternion a, Quaternion b) => a.x == b.x && a.y == b.y && a.z == b.z && a.w == b.w;

        /// <summary>Brings a transform's world frame up to date, once per stamp.</summary>
        static void Dogrula(Dugum d)
        {
            if (d.damga == damga) return;
            d.damga = damga;
            var t = d.t;
            var pt = t.ust;
            Dugum u = pt == null ? null : d.ust != null && d.ust.t == pt ? d.ust : Al(pt);
            if (u != null) Dogrula(u);
            var go = t.gameObject;
            d.aktif = go != null && go.activeSelf && !go.yokEdildi && !go.varlik && (u == null || u.aktif);
            Vector3 lp = t.localPosition, ls = t.localScale;
            Quaternion lr = t.localRotation;
            if (d.surum != 0 && u == d.ust && (u == null || u.surum == d.ustSurum) && Ayni(lp, d.yk) && Ayni(ls, d.yo) && Ayni(lr, d.yd)) return;
            d.ust = u; d.ustSurum = u == null ? 0 : u.surum;
            d.yk = lp; d.yo = ls; d.yd = lr;
            d.surum++;
            Vector3 l0 = lr * Vector3.right * ls.x, l1 = lr * Vector3.up * ls.y, l2 = lr * Vector3.forward * ls.z;
            if (u == null)
            {
                d.c0 = l0; d.c1 = l1; d.c2 = l2; d.p = lp;
                d.donus = lr; d.derinlik = 0;
            }
            else
            {
                d.c0 = u.c0 * l0.x + u.c1 * l0.y + u.c2 * l0.z;
                d.c1 = u.c0 * l1.x + u.c1 * l1.y + u.c2 * l1.z;
                d.c2 = u.c0 * l2.x + u.c1 * l2.y + u.c2 * l2.z;
                d.p = u.Nokta(lp);
                d.donus = u.donus * lr;
                d.derinlik = u.derinlik + 1;
            }
        }

        /// <summary>Brings a collider's shape, activity, body and grid cells up to date.</summary>
        static void Guncelle(Collider c)
        {
            if (c.yokEdildi || c.sira < 0) return;
            if (c.dugum == null) c.dugum = Al(c.transform);
            var d = c.dugum;
            Dogrula(d);
            c.aktif = d.aktif && c.enabled;
            bool sekilDegisti = c.sekilSurum != d.surum || c.parametreGoruldu != c.parametre;
            if (sekilDegisti || c.govdeGoruldu != govdeSurum)
            {
                c.govde = Govdesi(c.transform);
                c.govdeGoruldu = govdeSurum;
            }
            if (!sekilDegisti) return;
            c.sekil = c.Olustur(d);
            c.sekilSurum = d.surum; c.parametreGoruldu = c.parametre;
            Yerlestir(c);
        }

        internal static Sekil GuncelSekil(Collider c)
        {
            Hazirla();
            Guncelle(c);
            return c.sekil;
        }

        /// <summary>Before a query: colliders added or edited since the last step are taken in.</summary>
        static void Hazirla()
        {
            if (senkron) { SyncTransforms(); return; }
            if (kirliler.Count == 0) return;
            foreach (var c in kirliler) { c.kirli = false; Guncelle(c); }
            kirliler.Clear();
        }

        public static void SyncTransforms()
        {
            senkron = false;
            damga++;
            foreach (var c in kirliler) c.kirli = false;
            kirliler.Clear();
            for (int i = 0; i < carpisanlar.Count; i++) Guncelle(carpisanlar[i]);
            Buda();
        }

        /// <summary>Drops the frames of destroyed transforms once they pile up.</summary>
        static void Buda()
        {
            if (dugumler.Count < 4096 || dugumler.Count < 3 * (carpisanlar.Count + govdeler.Count)) return;
            var tut = new List<Dugum>();
            foreach (var c in carpisanlar) for (var d = c.dugum; d != null; d = d.ust) tut.Add(d);
            foreach (var r in govdeler) for (var d = r.dugum; d != null; d = d.ust) tut.Add(d);
            dugumler.Clear();
            foreach (var d in tut) if (!d.t.yokEdildi) dugumler[d.t] = d;
        }

        // ---------------- grid ----------------

        static int Hucre(float v)
        {
            if (float.IsNaN(v)) return 0;
            return (int)MathF.Floor(Math.Clamp(v / HUCRE, -1e6f, 1e6f));
        }
        static long Anahtar(int x, int z) => ((long)x << 32) ^ (uint)z;

        static void Yerlestir(Collider c)
        {
            var s = c.sekil;
            int x0 = Hucre(s.min.x), z0 = Hucre(s.min.z), x1 = Hucre(s.max.x), z1 = Hucre(s.max.z);
            bool buyuk = (long)(x1 - x0 + 1) * (z1 - z0 + 1) > 256;
            if (c.izgarada && c.buyuk == buyuk && (buyuk || (x0 == c.hx0 && z0 == c.hz0 && x1 == c.hx1 && z1 == c.hz1))) return;
            IzgaradanCikar(c);
            c.izgarada = true; c.buyuk = buyuk;
            c.hx0 = x0; c.hz0 = z0; c.hx1 = x1; c.hz1 = z1;
            if (buyuk) { buyukler.Add(c); return; }
            for (int x = x0; x <= x1; x++)
                for (int z = z0; z <= z1; z++)
                {
                    long k = Anahtar(x, z);
                    if (!hucreler.TryGetValue(k, out var l)) hucreler[k] = l = new List<Collider>();
                    l.Add(c);
                }
        }

        static void IzgaradanCikar(Collider c)
        {
            if (!c.izgarada) return;
            c.izgarada = false;
            if (c.buyuk) { buyukler.Remove(c); return; }
            for (int x = c.hx0; x <= c.hx1; x++)
                for (int z = c.hz0; z <= c.hz1; z++)
                    if (hucreler.TryGetValue(Anahtar(x, z), out var l))
                    {
                        l.Remove(c);
                        if (l.Count == 0) hucreler.Remove(Anahtar(x, z));
                    }
        }

        static bool Kesisir(in Sekil s, Vector3 min, Vector3 max) =>
            s.min.x <= max.x && s.max.x >= min.x && s.min.y <= max.y && s.max.y >= min.y && s.min.z <= max.z && s.max.z >= min.z;

        /// <summary>The colliders whose boxes meet an AABB, each once.</summary>
        static void Adaylar(Vector3 min, Vector3 max, List<Collider> l)
        {
            l.Clear();
            int damgaS = ++sorguDamga;
            float ux = (max.x - min.x) / HUCRE, uz = (max.z - min.z) / HUCRE;
            if (!(ux < 64f && uz < 64f && ux * uz < 1024f))
            {
                foreach (var c in carpisanlar) if (c.izgarada && Kesisir(c.sekil, min, max)) l.Add(c);
                return;
            }
            foreach (var c in buyukler) if (Kesisir(c.sekil, min, max)) { c.sorgu = damgaS; l.Add(c); }
            int x0 = Hucre(min.x), z0 = Hucre(min.z), x1 = Hucre(max.x), z1 = Hucre(max.z);
            for (int x = x0; x <= x1; x++)
                for (int z = z0; z <= z1; z++)
                    if (hucreler.TryGetValue(Anahtar(x, z), out var h))
                        foreach (var c in h)
                            if (c.sorgu != damgaS) { c.sorgu = damgaS; if (Kesisir(c.sekil, min, max)) l.Add(c); }
        }

        // ---------------- queries ----------------

        static bool Uyar(Collider c, int maske, bool tetikDahil) =>
            !c.yokEdildi && c.enabled && (c.gameObject.layer < 0 || c.gameObject.layer > 31 || ((1 << c.gameObject.layer) & maske) != 0)
            && (tetikDahil || !c.isTrigger);
        static bool Tetikli(QueryTriggerInteraction q) => q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);

        static Vector3 Min(Vector3 a, Vector3 b) => new Vector3(MathF.Min(a.x, b.x), MathF.Min(a.y, b.y), MathF.Min(a.z, b.z));
        static Vector3 Max(Vector3 a, Vector3 b) => new Vector3(MathF.Max(a.x, b.x), MathF.Max(a.y, b.y), MathF.Max(a.z, b.z));

        /// <summary>The nearest hit of a ray (yr = 0) or of a swept sphere; every hit, nearest
        /// first, when a list is given.</summary>
        static bool Tara(Vector3 o, Vector3 yon, float yr, float mesafe, int maske, QueryTriggerInteraction q, List<RaycastHit> hepsi, out RaycastHit enYakin)
        {
            enYakin = default;
            float u = yon.magnitude;
            if (u < 1e-9f || float.IsNaN(mesafe) || mesafe < 0f) return false;
            var d = yon / u;
            Hazirla();
            float uc = float.IsInfinity(mesafe) ? 1e7f : mesafe;
            var pad = new Vector3(yr, yr, yr);
            Adaylar(Min(o, o + d * uc) - pad, Max(o, o + d * uc) + pad, sorguAday);
            bool tetik = Tetikli(q), var = false;
            foreach (var c in sorguAday)
            {
                if (!Uyar(c, maske, tetik)) continue;
                float t; Vector3 n, p;
                if (yr <= 0f)
                {
                    if (!Sekil.Isin(c.sekil, o, d, mesafe, out t, out n)) continue;
                    p = o + d * t;
                }
                else
                {
                    if (!Sekil.Supur(c.sekil, o, d, yr, mesafe, out t)) continue;
                    var m = o + d * t;
                    p = Sekil.EnYakin(c.sekil, m);
                    n = m - p;
                    float un = n.magnitude;
                    n = un > 1e-6f ? n / un : -d;
                }
                if (!c.gameObject.activeInHierarchy) continue;
                var h = new RaycastHit { point = p, normal = n, distance = t, collider = c };
                hepsi?.Add(h);
                if (!var || t < enYakin.distance) enYakin = h;
                var = true;
            }
            // Every hit is sorted nearest first here, whereas Unity's RaycastAll gives its hits in
            // no set order.
            hepsi?.Sort((a, b) => a.distance.CompareTo(b.distance));
            return var;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Tara(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction, null, out _);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Tara(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction, null, out hitInfo);

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var l = new List<RaycastHit>();
            Tara(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction, l, out _);
            return l.ToArray();
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Tara(origin, direction, Math.Max(radius, 0f), maxDistance, layerMask, queryTriggerInteraction, null, out hitInfo);

        static Collider[] Ortusen(Sekil s, int maske, QueryTriggerInteraction q)
        {
            Hazirla();
            Adaylar(s.min, s.max, sorguAday);
            bool tetik = Tetikli(q);
            var l = new List<Collider>();
            foreach (var c in sorguAday)
                if (Uyar(c, maske, tetik) && Sekil.Ayrim(c.sekil, s, out _) <= 0f && c.gameObject.activeInHierarchy) l.Add(c);
            return l.ToArray();
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = ~0,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Ortusen(Sekil.KureDunya(position, radius), layerMask, queryTriggerInteraction);

        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = ~0,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Ortusen(Sekil.KutuDunya(center, halfExtents, orientation.normalized), layerMask, queryTriggerInteraction);

        static long Cift(Collider a, Collider b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            return x < y ? ((long)x << 32) | (uint)y : ((long)y << 32) | (uint)x;
        }

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            if (collider1 == null || collider2 == null) return;
            if (ignore) yoksayilan.Add(Cift(collider1, collider2));
            else yoksayilan.Remove(Cift(collider1, collider2));
        }

        // ---------------- the step ----------------

        static Vector3 Kisit(Vector3 v, RigidbodyConstraints k, int kaydir)
        {
            int f = (int)k >> kaydir;
            if ((f & 2) != 0) v.x = 0f;
            if ((f & 4) != 0) v.y = 0f;
            if ((f & 8) != 0) v.z = 0f;
            return v;
        }

        static void Itme(Rigidbody r, Vector3 v)
        {
            v = Kisit(v, r.constraints, 0);
            if (v.sqrMagnitude == 0f) return;
            r.k += v;
            foreach (var c in r.cs) c.sekil.Kaydir(v);
        }

        static void Tasi(Rigidbody r)
        {
            var dq = r.d * Quaternion.Inverse(r.d0);
            foreach (var c in r.cs) c.sekil = Sekil.Tasi(c.sekil0, r.k0, dq, r.k);
        }

        static Quaternion AcisalDonus(Vector3 w, float dt)
        {
            float aci = w.magnitude * dt;
            if (aci < 1e-9f) return Quaternion.identity;
            var e = w.normalized * MathF.Sin(aci * 0.5f);
            return new Quaternion(e.x, e.y, e.z, MathF.Cos(aci * 0.5f));
        }

        /// <summary>The pair's bounciness or friction, by the combine rule that ranks higher.</summary>
        static float Malzeme(Collider a, Collider b, bool sekme)
        {
            PhysicsMaterial ma = a.sharedMaterial, mb = b.sharedMaterial;
            float ea = ma == null ? (sekme ? 0f : 0.6f) : sekme ? ma.bounciness : ma.dynamicFriction;
            float eb = mb == null ? (sekme ? 0f : 0.6f) : sekme ? mb.bounciness : mb.dynamicFriction;
            var ka = ma == null ? PhysicsMaterialCombine.Average : sekme ? ma.bounceCombine : ma.frictionCombine;
            var kb = mb == null ? PhysicsMaterialCombine.Average : sekme ? mb.bounceCombine : mb.frictionCombine;
            int Oncelik(PhysicsMaterialCombine k) => k == PhysicsMaterialCombine.Maximum ? 3 : k == PhysicsMaterialCombine.Multiply ? 2 : k == PhysicsMaterialCombine.Minimum ? 1 : 0;
            switch (Oncelik(ka) >= Oncelik(kb) ? ka : kb)
            {
                case PhysicsMaterialCombine.Maximum: return MathF.Max(ea, eb);
                case PhysicsMaterialCombine.Minimum: return MathF.Min(ea, eb);
                case PhysicsMaterialCombine.Multiply: return ea * eb;
                default: return (ea + eb) * 0.5f;
            }
        }

        static int Kok(Rigidbody r)
        {
            while (r.ada != r.sira) r = govdeler[r.ada];
            return r.sira;
        }

        static void Adim(float dt)
        {
            if (dt <= 0f) return;
            // 1. Transforms are taken in, then the bodies and their colliders.
            SyncTransforms();
            simdekiler.Clear();
            foreach (var r in govdeler)
            {
                r.simde = false;
                r.cs.Clear();
                if (r.yokEdildi) continue;
                if (r.dugum == null) r.dugum = Al(r.transform);
                Dogrula(r.dugum);
                if (!r.dugum.aktif) continue;
                r.simde = true; r.oynadi = false;
                r.dinamik = !r.isKinematic;
                r.ters = r.dinamik ? 1f / r.mass : 0f;
                r.k0 = r.k = r.dugum.p;
                r.d0 = r.d = r.dugum.donus;
                r.derinlik = r.dugum.derinlik;
                r.ada = r.sira;
                r.kinHiz = Vector3.zero;
                simdekiler.Add(r);
            }
            foreach (var c in carpisanlar)
                if (c.aktif && c.govde != null && c.govde.simde) { c.govde.cs.Add(c); c.sekil0 = c.sekil; }

            // 2. Forces and velocities; kinematic bodies go where they were sent.
            float enHizli = 0f;
            foreach (var r in simdekiler)
            {
                if (!r.dinamik)
                {
                    if (r.hedefKonumVar) { r.kinHiz = (r.hedefKonum - r.k0) / dt; r.k = r.hedefKonum; r.oynadi = true; }
                    if (r.hedefDonusVar) { r.d = r.hedefDonus; r.oynadi = true; }
                    if (r.oynadi) Tasi(r);
                }
                else
                {
                    if (r.hedefKonumVar) { r.k0 = r.k = r.hedefKonum; r.oynadi = true; }
                    if (r.hedefDonusVar) { r.d0 = r.d = r.hedefDonus; r.oynadi = true; }
                    var v = r.hiz + r.itki + ((r.useGravity ? gravity : Vector3.zero) + r.ivme) * dt;
                    v *= MathF.Max(0f, 1f - dt * r.linearDamping);
                    r.hiz = Kisit(v, r.constraints, 0);
                    var w = r.acisal;
                    if (r.acisalItki.sqrMagnitude > 0f || r.acisalIvme.sqrMagnitude > 0f)
                    {
                        float yari = 0.05f;
                        foreach (var c in r.cs) yari = MathF.Max(yari, (c.sekil.max - c.sekil.min).magnitude * 0.5f);
                        float eylemsizlik = 0.4f * r.mass * yari * yari;
                        w += (r.acisalItki + r.acisalIvme * dt) / eylemsizlik;
                    }
                    w *= MathF.Max(0f, 1f - dt * r.angularDamping);
                    if (w.magnitude > EN_COK_ACISAL) w = w.normalized * EN_COK_ACISAL;
                    r.acisal = Kisit(w, r.constraints, 3);
                    enHizli = MathF.Max(enHizli, r.hiz.magnitude);
                    if (r.oynadi) foreach (var c in r.cs) c.sekil0 = c.sekil = Sekil.Tasi(c.sekil, r.dugum.p, r.d * Quaternion.Inverse(r.dugum.donus), r.k);
                }
                r.itki = r.ivme = r.acisalItki = r.acisalIvme = Vector3.zero;
                r.hedefKonumVar = r.hedefDonusVar = false;
            }
            foreach (var r in simdekiler) if (!r.dinamik && r.oynadi) foreach (var c in r.cs) Yerlestir(c);

            // 3. Joints that hold something dynamic, and the groups they join (their bodies do not
            // collide with each other).
            etkinEklemler.Clear();
            foreach (var j in eklemler)
            {
                var a = j.yokEdildi ? null : Govdesi(j.transform);
                var b = j.connectedBody;
                bool etkin = a != null && a.simde && a.gameObject == j.gameObject && (b == null || (!b.yokEdildi && b.simde)) && (a.dinamik || (b != null && b.dinamik));
                if (!etkin) { j.hazir = false; continue; }
                if (!j.hazir)
                {
                    // The pose relative to the connected body when the joint takes hold is the one kept.
                    var qb = b != null ? b.d : Quaternion.identity;
                    j.yerelBagli = b != null ? Quaternion.Inverse(b.d) * (a.k - b.k) : a.k;
                    j.donus0 = Quaternion.Inverse(qb) * a.d;
                    j.hazir = true;
                }
                etkinEklemler.Add(j);
                if (b != null) { int ka = Kok(a), kb = Kok(b); if (ka != kb) govdeler[ka].ada = kb; }
            }
            foreach (var r in simdekiler)
            {
                r.ada = Kok(r);
                r.yuvarlanir = r.dinamik;
                foreach (var c in r.cs) if (c.sekil.tur == Sekil.KUTU) r.yuvarlanir = false;
            }
            foreach (var j in etkinEklemler)
            {
                Govdesi(j.transform).yuvarlanir = false;
                if (j.connectedBody != null) j.connectedBody.yuvarlanir = false;
            }

            // 4. Candidates for each dynamic collider, from its box grown by the step's motion.
            yeniTemaslar.Clear();
            foreach (var r in simdekiler)
            {
                if (!r.dinamik) continue;
                float pay = r.hiz.magnitude * dt + 0.3f;
                var p = new Vector3(pay, pay, pay);
                foreach (var c in r.cs)
                {
                    if (c.isTrigger) continue;
                    c.adaylar ??= new List<Collider>();
                    Adaylar(c.sekil.min - p, c.sekil.max + p, c.adaylar);
                    for (int i = c.adaylar.Count - 1; i >= 0; i--)
                    {
                        var o = c.adaylar[i];
                        var og = o.govde != null && o.govde.simde ? o.govde : null;
                        bool at = o == c || !o.aktif || o.isTrigger || og == r || yoksayilan.Contains(Cift(c, o))
                            || (og != null && og.dinamik && og.ada == r.ada);
                        if (at) c.adaylar.RemoveAt(i);
                    }
                }
            }

            // 5. Substeps: move, then hold the joints and push out of the contacts a few times.
            int adimSayi = Math.Clamp((int)MathF.Ceiling(enHizli * dt / 0.15f), 1, 8);
            int tekrar = etkinEklemler.Count > 0 ? 4 : 2;
            float h = dt / adimSayi;
            for (int s = 0; s < adimSayi; s++)
            {
                foreach (var r in simdekiler)
                {
                    if (!r.dinamik) continue;
                    r.oynadi = true;
                    r.k += r.hiz * h;
                    r.kTahmin = r.k;
                    if (r.acisal.sqrMagnitude > 0f) r.d = (AcisalDonus(r.acisal, h) * r.d).normalized;
                    Tasi(r);
                }
                for (int i = 0; i < tekrar; i++)
                {
                    foreach (var j in etkinEklemler) EklemCoz(j);
                    foreach (var r in simdekiler)
                        if (r.dinamik)
                            foreach (var c in r.cs)
                                if (c.adaylar != null && !c.isTrigger) TemaslariCoz(r, c);
                }
                // A jointed body held back while its chain touches something loses the velocity
                // that the hold took away (a chain's velocities do not settle in a few passes
                // otherwise); in the air the joints alone keep the momentum.
                foreach (var r in simdekiler) if (r.degdi) { govdeler[r.ada].zincirde = true; r.degdi = false; }
                foreach (var r in simdekiler)
                {
                    if (!r.dinamik || r.yuvarlanir || !govdeler[r.ada].zincirde) continue;
                    var duz = (r.k - r.kTahmin) / h;
                    float u = duz.magnitude;
                    if (u < 1e-6f) continue;
                    var yon = duz / u;
                    float vy = Vector3.Dot(r.hiz, yon);
                    if (vy < 0f) r.hiz += yon * (MathF.Min(0f, vy + u) - vy);
                }
                foreach (var r in simdekiler) r.zincirde = false;
            }

            // 6. The new poses go to the transforms, parents first.
            simdekiler.Sort((a, b) => a.derinlik != b.derinlik ? a.derinlik.CompareTo(b.derinlik) : a.sira.CompareTo(b.sira));
            foreach (var r in simdekiler)
            {
                if (!r.oynadi) continue;
                var t = r.transform;
                if (!Ayni(r.d, r.dugum.donus)) t.SetPositionAndRotation(r.k, r.d);
                else if (!Ayni(r.k, r.dugum.p)) t.position = r.k;
            }
            damga++;
            foreach (var r in simdekiler) if (r.oynadi) foreach (var c in r.cs) Guncelle(c);

            // 7. Triggers: pairs with a trigger where at least one side has a body.
            yeniTetikler.Clear();
            foreach (var r in simdekiler)
                foreach (var c in r.cs)
                {
                    Adaylar(c.sekil.min, c.sekil.max, sorguAday);
                    foreach (var o in sorguAday)
                    {
                        if (o == c || !o.aktif || (!c.isTrigger && !o.isTrigger)) continue;
                        var og = o.govde != null && o.govde.simde ? o.govde : null;
                        if (og == r || (og != null && o.GetInstanceID() < c.GetInstanceID())) continue;
                        long k = Cift(c, o);
                        if (yoksayilan.Contains(k) || yeniTetikler.ContainsKey(k)) continue;
                        if (Sekil.Ayrim(c.sekil, o.sekil, out _) <= 0f) yeniTetikler[k] = (c, o);
                    }
                }

            // 8. Messages, after the step as in Unity.
            var cikanlar = new List<(Collider, Collider)>();
            foreach (var kv in tetikler)
                if (!yeniTetikler.ContainsKey(kv.Key) && Canli(kv.Value.a) && Canli(kv.Value.b)) cikanlar.Add(kv.Value);
            var tetikListe = new List<(long, Collider, Collider)>();
            foreach (var kv in yeniTetikler) tetikListe.Add((kv.Key, kv.Value.a, kv.Value.b));
            var temasListe = new List<(long, Collider, Collider)>();
            foreach (var kv in yeniTemaslar) temasListe.Add((kv.Key, kv.Value.a, kv.Value.b));
            var eskiTetik = tetikler; tetikler = yeniTetikler; yeniTetikler = eskiTetik;
            var eskiTemas = temaslar; temaslar = yeniTemaslar; yeniTemaslar = eskiTemas;
            foreach (var (a, b) in cikanlar) Bildir(a, b, "OnTriggerExit", false);
            foreach (var (k, a, b) in tetikListe) Bildir(a, b, eskiTetik.ContainsKey(k) ? "OnTriggerStay" : "OnTriggerEnter", false);
            // Only collision enter and stay are sent, because no pair that stopped touching is
            // reported; Unity also sends OnCollisionExit.
            foreach (var (k, a, b) in temasListe) Bildir(a, b, eskiTemas.ContainsKey(k) ? "OnCollisionStay" : "OnCollisionEnter", true);
        }

        static bool Canli(Collider c) => !c.yokEdildi && c.enabled && c.gameObject.activeInHierarchy;

        static void Bildir(Collider a, Collider b, string ad, bool carpisma)
        {
            Gonder(a, ad, carpisma ? new Collision(b) : (object)b);
            Gonder(b, ad, carpisma ? new Collision(a) : (object)a);
        }

        static void Gonder(Collider kendi, string ad, object arg)
        {
            if (kendi.yokEdildi) return;
            var go = kendi.gameObject;
            Motor.NesneyeGonder(go, ad, arg);
            var r = kendi.govde;
            if (r != null && !r.yokEdildi && r.gameObject != go) Motor.NesneyeGonder(r.gameObject, ad, arg);
        }

        static readonly List<(float, Collider)> derinler = new List<(float, Collider)>();

        /// <summary>Pushes one collider of a body out of its contacts, deepest first, so that a
        /// floor's seam is not taken for a step.</summary>
        static void TemaslariCoz(Rigidbody r, Collider c)
        {
            derinler.Clear();
            foreach (var o in c.adaylar)
            {
                if (!Kesisir(o.sekil, c.sekil.min - new Vector3(DERI, DERI, DERI), c.sekil.max + new Vector3(DERI, DERI, DERI))) continue;
                float ayrim = Sekil.Ayrim(c.sekil, o.sekil, out _);
                if (ayrim > DERI) continue;
                long k = Cift(c, o);
                if (!yeniTemaslar.ContainsKey(k)) yeniTemaslar[k] = (c, o);
                if (ayrim < 0f) derinler.Add((ayrim, o));
            }
            if (derinler.Count > 1) derinler.Sort((a, b) => a.Item1.CompareTo(b.Item1));
            foreach (var (_, o) in derinler) TemasCoz(r, c, o);
        }

        static void TemasCoz(Rigidbody r, Collider c, Collider o)
        {
            float ayrim = Sekil.Ayrim(c.sekil, o.sekil, out var n);
            if (ayrim >= 0f) return;
            var og = o.govde != null && o.govde.simde && o.govde != r ? o.govde : null;
            float wa = r.ters, wb = og != null && og.dinamik ? og.ters : 0f, w = wa + wb;
            if (w <= 0f) return;
            Itme(r, n * (-ayrim * wa / w));
            if (wb > 0f) Itme(og, n * (ayrim * wb / w));
            r.degdi = true;
            var vb = og == null ? Vector3.zero : og.dinamik ? og.hiz : og.kinHiz;
            float vn = Vector3.Dot(r.hiz - vb, n);
            if (vn >= 0f) return;
            float e = -vn > SEKME_ESIGI ? Malzeme(c, o, true) : 0f;
            float j = -(1f + e) * vn / w;
            // Sliding is slowed by the materials' friction, up to friction times the push; a lone
            // round body is taken to roll, which friction does not slow.
            var vt = r.hiz - vb - n * vn;
            float ut = vt.magnitude, jt = r.yuvarlanir || ut < 1e-6f ? 0f : MathF.Min(Malzeme(c, o, false) * j, ut / w);
            var itki = n * j - vt * (jt / MathF.Max(ut, 1e-6f));
            r.hiz = r.hiz + Kisit(itki * wa, r.constraints, 0);
            if (wb > 0f) og.hiz = og.hiz - Kisit(itki * wb, og.constraints, 0);
        }

        static void EklemCoz(Joint j)
        {
            var a = Govdesi(j.transform);
            var b = j.connectedBody;
            float wa = a.dinamik ? a.ters : 0f, wb = b != null && b.dinamik ? b.ters : 0f, w = wa + wb;
            if (w <= 0f) return;
            var hedef = b != null ? b.k + b.d * j.yerelBagli : j.yerelBagli;
            var hata = a.k - hedef;
            if (hata.sqrMagnitude > 1e-12f)
            {
                if (wa > 0f) Itme(a, hata * (-wa / w));
                if (wb > 0f) Itme(b, hata * (wb / w));
            }
            var vb = b == null ? Vector3.zero : b.dinamik ? b.hiz : b.kinHiz;
            var fark = a.hiz - vb;
            if (wa > 0f) a.hiz -= Kisit(fark * (wa / w), a.constraints, 0);
            if (wb > 0f) b.hiz += Kisit(fark * (wb / w), b.constraints, 0);
            // The turn away from the kept relative pose stays within the joint's limit.
            if (!a.dinamik) return;
            var qb = b != null ? b.d : Quaternion.identity;
            var sapma = Quaternion.Inverse(qb) * a.d * Quaternion.Inverse(j.donus0);
            if (sapma.w < 0f) sapma = new Quaternion(-sapma.x, -sapma.y, -sapma.z, -sapma.w);
            float aci = 2f * MathF.Acos(Math.Clamp(sapma.w, -1f, 1f)), sinir = j.AciSiniri * Mathf.Deg2Rad;
            if (aci <= sinir || aci < 1e-6f) return;
            var eksen = new Vector3(sapma.x, sapma.y, sapma.z).normalized * MathF.Sin(sinir * 0.5f);
            a.d = (qb * new Quaternion(eksen.x, eksen.y, eksen.z, MathF.Cos(sinir * 0.5f)) * j.donus0).normalized;
            a.acisal = b != null && b.dinamik ? b.acisal : Vector3.zero;
            Tasi(a);
        }
    }
}
