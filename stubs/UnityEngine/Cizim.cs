// Stand-in for the Unity engine's rendering (not the engine's code): materials, shaders, meshes,
// renderers, lights, cameras, line renderers, text meshes, particle systems, Graphics, the
// screen, the cursor and the quality settings. Everything is stored, nothing is drawn: a material
// keeps its properties in a dictionary, a mesh its arrays and bounds, a particle system its
// modules' settings. Real: Camera.main by the "MainCamera" tag, Screen.SetResolution changing
// Screen.width/height, and GameObject.CreatePrimitive building a mesh of the shape with a collider.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}

namespace UnityEngine.SceneManagement
{
    // src/ names the namespace only; no member of it is called.
    public static class SceneManager { }
}

namespace UnityEngine
{
    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }
    public enum LightType { Spot, Directional, Point }
    public enum LightShadows { None, Hard, Soft }
    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }
    public enum CursorLockMode { None, Locked, Confined }
    public enum TextAlignment { Left, Center, Right }
    public enum LineAlignment { View, TransformZ }
    public enum LineTextureMode { Stretch, Tile }
    public enum SkinQuality { Auto = 0, Bone1 = 1, Bone2 = 2, Bone4 = 4 }
    public enum MaterialGlobalIlluminationFlags { None = 0, RealtimeEmissive = 1, BakedEmissive = 2, EmissiveIsBlack = 4 }
    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }
    public enum ParticleSystemSimulationSpace { Local, World, Custom }
    public enum ParticleSystemScalingMode { Hierarchy, Local, Shape }
    public enum ParticleSystemRenderMode { Billboard = 0, Stretch = 1, Mesh = 4 }
    public enum ParticleSystemRenderSpace { View, World, Local }
    public enum ParticleSystemSortMode { None, Distance }
    public enum ParticleSystemShapeType { Sphere = 0, Cone = 4, Box = 5, Circle = 10 }
    public enum ParticleSystemGradientMode { Color, Gradient, TwoColors, TwoGradients, RandomColor }
    public enum ParticleSystemAnimationType { WholeSheet, SingleRow }
    public enum ParticleSystemVertexStream { Position = 0, Color = 3, UV = 4, UV2 = 5, AnimBlend = 8 }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> bulunan = new Dictionary<string, Shader>();
        internal Shader() { }

        /// <summary>Every name is found; one name gives the same shader each time.</summary>
        public static Shader Find(string ad)
        {
            // Unity returns null for a shader name not found in the build; here a missing or
            // destroyed entry is simply made anew.
            if (!bulunan.TryGetValue(ad, out var s) || !s) bulunan[ad] = s = new Shader { name = ad };
            return s;
        }
    }

    public class Material : Object
    {
        Dictionary<string, object> degerler = new Dictionary<string, object>();
        HashSet<string> anahtarlar = new HashSet<string>();

        public Material(Shader shader) { this.shader = shader; }
        public Material(Material kaynak)
        {
            name = kaynak.name;
            shader = kaynak.shader;
            enableInstancing = kaynak.enableInstancing;
            globalIlluminationFlags = kaynak.globalIlluminationFlags;
            degerler = new Dictionary<string, object>(kaynak.degerler);
            anahtarlar = new HashSet<string>(kaynak.anahtarlar);
        }
        internal override void Yenile()
        {
            base.Yenile();
            degerler = new Dictionary<string, object>(degerler);
            anahtarlar = new HashSet<string>(anahtarlar);
        }

        public Shader shader { get; set; }
        public bool enableInstancing { get; set; }
        public MaterialGlobalIlluminationFlags globalIlluminationFlags { get; set; } = MaterialGlobalIlluminationFlags.EmissiveIsBlack;
        /// <summary>
        /// Always the "_MainTex" slot here; in Unity the property follows the shader's
        /// [MainTexture] property, which for URP's Lit shader is _BaseMap.
        /// </summary>
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

        T Al<T>(string ad, T yoksa = default) => degerler.TryGetValue(ad, out var v) && v is T t ? t : yoksa;
        public void SetColor(string ad, Color c) => degerler[ad] = c;
        public Color GetColor(string ad) => Al<Color>(ad);
        public void SetFloat(string ad, float f) => degerler[ad] = f;
        public void SetTexture(string ad, Texture t) => degerler[ad] = t;
        public Texture GetTexture(string ad) => Al<Texture>(ad);

        // Scale and offset live in "<name>_ST" as (scale.x, scale.y, offset.x, offset.y), as in the engine.
        Vector4 ST(string ad) => Al(ad + "_ST", new Vector4(1f, 1f, 0f, 0f));
        public void SetTextureScale(string ad, Vector2 o) { var s = ST(ad); degerler[ad + "_ST"] = new Vector4(o.x, o.y, s.z, s.w); }
        public void SetTextureOffset(string ad, Vector2 k) { var s = ST(ad); degerler[ad + "_ST"] = new Vector4(s.x, s.y, k.x, k.y); }
        public void EnableKeyword(string k) => anahtarlar.Add(k);
    }

    public class Mesh : Object
    {
        Vector3[] konumlar = new Vector3[0], normaller = new Vector3[0];
        Vector2[] uvler = new Vector2[0];
        int[] ucgenler = new int[0];

        public Bounds bounds { get; set; }
        public Vector3[] vertices { get => (Vector3[])konumlar.Clone(); set => konumlar = (Vector3[])value.Clone(); }
        public Vector3[] normals { get => (Vector3[])normaller.Clone(); set => normaller = (Vector3[])value.Clone(); }
        public Vector2[] uv { get => (Vector2[])uvler.Clone(); set => uvler = (Vector2[])value.Clone(); }
        /// <summary>Setting the triangles works out the bounds again, as the engine does.</summary>
        public int[] triangles { get => (int[])ucgenler.Clone(); set { ucgenler = (int[])value.Clone(); RecalculateBounds(); } }

        public void SetVertices(List<Vector3> l) => konumlar = l.ToArray();
        public void SetNormals(List<Vector3> l) => normaller = l.ToArray();
        /// <summary>
        /// Only channel 0 is kept; Unity stores channels 1 to 7 as uv2 to uv8 rather than dropping
        /// them.
        /// </summary>
        public void SetUVs(int kanal, List<Vector2> l) { if (kanal == 0) uvler = l.ToArray(); }
        /// <summary>
        /// The submesh index is ignored and indices are not checked against the vertex count,
        /// whereas Unity sets that submesh and rejects out-of-range indices with an error.
        /// </summary>
        public void SetTriangles(List<int> l, int altMesh) { ucgenler = l.ToArray(); RecalculateBounds(); }
        /// <summary>
        /// Empty here; Unity computes tangents from the positions, normals and uvs.
        /// </summary>
        public void RecalculateTangents() { }
        public void RecalculateBounds()
        {
            if (konumlar.Length == 0) { bounds = default; return; }
            Vector3 a = konumlar[0], b = a;
            foreach (var p in konumlar)
            {
                a = new Vector3(Mathf.Min(a.x, p.x), Mathf.Min(a.y, p.y), Mathf.Min(a.z, p.z));
                b = new Vector3(Mathf.Max(b.x, p.x), Mathf.Max(b.y, p.y), Mathf.Max(b.z, p.z));
            }
            bounds = new Bounds((a + b) * 0.5f, b - a);
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public class Renderer : Component
    {
        Material[] malzemeler = new Material[0];
        Material kopya;     // the renderer's own copy, made by material
        internal override void Yenile() { base.Yenile(); kopya = null; }

        public bool enabled { get; set; } = true;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
        public Material[] sharedMaterials { get => (Material[])malzemeler.Clone(); set => malzemeler = (Material[])value.Clone(); }
        public Material sharedMaterial
        {
            get => malzemeler.Length > 0 ? malzemeler[0] : null;
            set
            {
                var d = malzemeler.Length > 0 ? (Material[])malzemeler.Clone() : new Material[1];
                d[0] = value;
                malzemeler = d;
            }
        }
        /// <summary>The first time, the shared material is copied for this renderer alone.</summary>
        public Material material
        {
            get
            {
                var m = sharedMaterial;
                if (!m || ReferenceEquals(m, kopya)) return m;
                sharedMaterial = kopya = new Material(m) { name = m.name + " (Instance)" };
                return kopya;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public bool updateWhenOffscreen { get; set; }
        public SkinQuality quality { get; set; }
    }

    public class LineRenderer : Renderer
    {
        Vector3[] noktalar = { Vector3.zero, Vector3.forward };
        internal override void Yenile() { base.Yenile(); noktalar = (Vector3[])noktalar.Clone(); }

        public int positionCount { get => noktalar.Length; set => Array.Resize(ref noktalar, Math.Max(0, value)); }
        public bool useWorldSpace { get; set; } = true;
        public LineAlignment alignment { get; set; }
        public LineTextureMode textureMode { get; set; }
        public int numCapVertices { get; set; }
        public AnimationCurve widthCurve { get; set; }
        public Gradient colorGradient { get; set; }
        public void SetPosition(int i, Vector3 p) => noktalar[i] = p;
    }

    [RequireComponent(typeof(MeshRenderer))]
    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Font font { get; set; }
        public int fontSize { get; set; }
        public float characterSize { get; set; } = 1f;
        public TextAnchor anchor { get; set; }
        public TextAlignment alignment { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public float spotAngle { get; set; } = 30f;
        public float innerSpotAngle { get; set; } = 21.80208f;
        public LightShadows shadows { get; set; }
    }

    public class Camera : Behaviour
    {
        static readonly List<Camera> kameralar = new List<Camera>();
        internal override void Bagla(GameObject go) { base.Bagla(go); kameralar.Add(this); }
        internal override void Kaldir() { base.Kaldir(); kameralar.Remove(this); }

        /// <summary>The first enabled camera, in order of creation, whose object is tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (var k in kameralar) if (!k.yokEdildi && k.isActiveAndEnabled && k.CompareTag("MainCamera")) return k;
                return null;
            }
        }

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public RenderTexture targetTexture { get; set; }
        /// <summary>Width over height of what it draws into: its target texture, else the screen.</summary>
        public float aspect => targetTexture ? targetTexture.width / (float)targetTexture.height : Screen.width / (float)Screen.height;
    }

    [RequireComponent(typeof(ParticleSystemRenderer))]
    public class ParticleSystem : Component
    {
        // The modules' settings by "module.property"; a module is a handle that writes through to here.
        Dictionary<string, object> ayarlar = new Dictionary<string, object>();
        internal Burst[] patlamalar = new Burst[0];
        internal bool oynuyor = true;   // playOnAwake is on for a new system
        internal override void Yenile() { base.Yenile(); ayarlar = new Dictionary<string, object>(ayarlar); }

        internal T Al<T>(string modul, T yoksa, [CallerMemberName] string ad = "") => ayarlar.TryGetValue(modul + ad, out var v) ? (T)v : yoksa;
        internal void Koy<T>(string modul, T deger, [CallerMemberName] string ad = "") => ayarlar[modul + ad] = deger;

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public ShapeModule shape => new ShapeModule(this);
        public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule(this);
        public SizeOverLifetimeModule sizeOverLifetime => new SizeOverLifetimeModule(this);
        public RotationOverLifetimeModule rotationOverLifetime => new RotationOverLifetimeModule(this);
        public LimitVelocityOverLifetimeModule limitVelocityOverLifetime => new LimitVelocityOverLifetimeModule(this);
        public TextureSheetAnimationModule textureSheetAnimation => new TextureSheetAnimationModule(this);
        public TrailModule trails => new TrailModule(this);

        /// <summary>
        /// Both arguments are ignored and only a flag changes; in Unity, Play and Stop also reach
        /// child systems when the first argument is true, and StopEmittingAndClear removes live
        /// particles.
        /// </summary>
        public void Play(bool cocuklarla = true) => oynuyor = true;
        public void Stop(bool cocuklarla = true, ParticleSystemStopBehavior nasil = ParticleSystemStopBehavior.StopEmitting) => oynuyor = false;
        /// <summary>
        /// Emits nothing; Unity spawns adet particles, using the values set in the EmitParams in
        /// place of the start values.
        /// </summary>
        public void Emit(EmitParams p, int adet) { }

        public struct MinMaxCurve
        {
            internal readonly float enAz, enCok;
            internal readonly AnimationCurve egri;
            public MinMaxCurve(float sabit) { enAz = enCok = sabit; egri = null; }
            public MinMaxCurve(float enAz, float enCok) { this.enAz = enAz; this.enCok = enCok; egri = null; }
            public MinMaxCurve(float carpan, AnimationCurve egri) { enAz = enCok = carpan; this.egri = egri; }
            public static implicit operator MinMaxCurve(float f) => new MinMaxCurve(f);
        }

        public struct MinMaxGradient
        {
            internal readonly Color renkA, renkB;
            internal readonly Gradient gradyan;
            public ParticleSystemGradientMode mode { get; set; }
            public MinMaxGradient(Color c) { renkA = renkB = c; gradyan = null; mode = ParticleSystemGradientMode.Color; }
            public MinMaxGradient(Color a, Color b) { renkA = a; renkB = b; gradyan = null; mode = ParticleSystemGradientMode.TwoColors; }
            public MinMaxGradient(Gradient g) { renkA = renkB = Color.white; gradyan = g; mode = ParticleSystemGradientMode.Gradient; }
            public static implicit operator MinMaxGradient(Color c) => new MinMaxGradient(c);
        }

        public struct Burst
        {
            internal readonly float zaman, aralik;
            internal readonly MinMaxCurve sayi;
            internal readonly int dongu;
            public Burst(float t, short n) : this(t, new MinMaxCurve(n)) { }
            public Burst(float t, MinMaxCurve n) { zaman = t; sayi = n; dongu = 1; aralik = 0.01f; }
            public Burst(float t, short enAz, short enCok, int dongu, float aralik) { zaman = t; sayi = new MinMaxCurve(enAz, enCok); this.dongu = dongu; this.aralik = aralik; }
        }

        public struct EmitParams
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float startSize { get; set; }
            public float startLifetime { get; set; }
            public Color32 startColor { get; set; }
            public float rotation { get; set; }
        }

        public struct MainModule
        {
            const string O = "main.";
            readonly ParticleSystem s;
            internal MainModule(ParticleSystem s) { this.s = s; }
            public bool loop { get => s.Al(O, true); set => s.Koy(O, value); }
            public bool playOnAwake { get => s.Al(O, true); set => s.Koy(O, value); }
            public ParticleSystemSimulationSpace simulationSpace { get => s.Al(O, ParticleSystemSimulationSpace.Local); set => s.Koy(O, value); }
            public ParticleSystemScalingMode scalingMode { get => s.Al(O, ParticleSystemScalingMode.Local); set => s.Koy(O, value); }
            public int maxParticles { get => s.Al(O, 1000); set => s.Koy(O, value); }
            public MinMaxCurve startLifetime { get => s.Al<MinMaxCurve>(O, 5f); set => s.Koy(O, value); }
            public MinMaxCurve startSpeed { get => s.Al<MinMaxCurve>(O, 5f); set => s.Koy(O, value); }
            public MinMaxCurve startSize { get => s.Al<MinMaxCurve>(O, 1f); set => s.Koy(O, value); }
            public MinMaxCurve startRotation { get => s.Al<MinMaxCurve>(O, 0f); set => s.Koy(O, value); }
            public bool startRotation3D { get => s.Al(O, false); set => s.Koy(O, value); }
            public MinMaxCurve startRotationX { get => s.Al<MinMaxCurve>(O, 0f); set => s.Koy(O, value); }
            public MinMaxCurve startRotationY { get => s.Al<MinMaxCurve>(O, 0f); set => s.Koy(O, value); }
            public MinMaxCurve startRotationZ { get => s.Al<MinMaxCurve>(O, 0f); set => s.Koy(O, value); }
            public MinMaxGradient startColor { get => s.Al<MinMaxGradient>(O, Color.white); set => s.Koy(O, value); }
            public MinMaxCurve gravityModifier { get => s.Al<MinMaxCurve>(O, 0f); set => s.Koy(O, value); }
        }

        public struct EmissionModule
        {
            const string O = "emission.";
            readonly ParticleSystem s;
            internal EmissionModule(ParticleSystem s) { this.s = s; }
            public MinMaxCurve rateOverTime { get => s.Al<MinMaxCurve>(O, 10f); set => s.Koy(O, value); }
            public MinMaxCurve rateOverDistance { get => s.Al<MinMaxCurve>(O, 0f); set => s.Koy(O, value); }
            public void SetBursts(Burst[] b) => s.patlamalar = (Burst[])b.Clone();
        }

        public struct ShapeModule
        {
            const string O = "shape.";
            readonly ParticleSystem s;
            internal ShapeModule(ParticleSystem s) { this.s = s; }
            public ParticleSystemShapeType shapeType { get => s.Al(O, ParticleSystemShapeType.Cone); set => s.Koy(O, value); }
            public float radius { get => s.Al(O, 1f); set => s.Koy(O, value); }
            public float angle { get => s.Al(O, 25f); set => s.Koy(O, value); }
            public Vector3 scale { get => s.Al(O, Vector3.one); set => s.Koy(O, value); }
            public Vector3 rotation { get => s.Al(O, Vector3.zero); set => s.Koy(O, value); }
        }

        public struct ColorOverLifetimeModule
        {
            const string O = "colorOverLifetime.";
            readonly ParticleSystem s;
            internal ColorOverLifetimeModule(ParticleSystem s) { this.s = s; }
            public bool enabled { get => s.Al(O, false); set => s.Koy(O, value); }
            public MinMaxGradient color { get => s.Al<MinMaxGradient>(O, Color.white); set => s.Koy(O, value); }
        }

        public struct SizeOverLifetimeModule
        {
            const string O = "sizeOverLifetime.";
            readonly ParticleSystem s;
            internal SizeOverLifetimeModule(ParticleSystem s) { this.s = s; }
            public bool enabled { get => s.Al(O, false); set => s.Koy(O, value); }
            public MinMaxCurve size { get => s.Al<MinMaxCurve>(O, 1f); set => s.Koy(O, value); }
        }

        public struct RotationOverLifetimeModule
        {
            const string O = "rotationOverLifetime.";
            readonly ParticleSystem s;
            internal RotationOverLifetimeModule(ParticleSystem s) { this.s = s; }
            public bool enabled { get => s.Al(O, false); set => s.Koy(O, value); }
            public bool separateAxes { get => s.Al(O, false); set => s.Koy(O, value); }
            public MinMaxCurve x { get => s.Al<MinMaxCurve>(O, 0f); set => s.Koy(O, value); }
            public MinMaxCurve y { get => s.Al<MinMaxCurve>(O, 0f); set => s.Koy(O, value); }
        }

        public struct LimitVelocityOverLifetimeModule
        {
            const string O = "limitVelocityOverLifetime.";
            readonly ParticleSystem s;
            internal LimitVelocityOverLifetimeModule(ParticleSystem s) { this.s = s; }
            public bool enabled { get => s.Al(O, false); set => s.Koy(O, value); }
            public float dampen { get => s.Al(O, 0f); set => s.Koy(O, value); }
            public MinMaxCurve limit { get => s.Al<MinMaxCurve>(O, 1f); set => s.Koy(O, value); }
        }

        public struct TextureSheetAnimationModule
        {
            const string O = "textureSheetAnimation.";
            readonly ParticleSystem s;
            internal TextureSheetAnimationModule(ParticleSystem s) { this.s = s; }
            public bool enabled { get => s.Al(O, false); set => s.Koy(O, value); }
            public int numTilesX { get => s.Al(O, 1); set => s.Koy(O, value); }
            public int numTilesY { get => s.Al(O, 1); set => s.Koy(O, value); }
            public ParticleSystemAnimationType animation { get => s.Al(O, ParticleSystemAnimationType.WholeSheet); set => s.Koy(O, value); }
            public int cycleCount { get => s.Al(O, 1); set => s.Koy(O, value); }
            public MinMaxCurve frameOverTime { get => s.Al<MinMaxCurve>(O, 0f); set => s.Koy(O, value); }
        }

        public struct TrailModule
        {
            const string O = "trails.";
            readonly ParticleSystem s;
            internal TrailModule(ParticleSystem s) { this.s = s; }
            public bool enabled { get => s.Al(O, false); set => s.Koy(O, value); }
            public MinMaxCurve lifetime { get => s.Al<MinMaxCurve>(O, 1f); set => s.Koy(O, value); }
            public float minVertexDistance { get => s.Al(O, 0.2f); set => s.Koy(O, value); }
            public MinMaxCurve widthOverTrail { get => s.Al<MinMaxCurve>(O, 1f); set => s.Koy(O, value); }
            public bool inheritParticleColor { get => s.Al(O, true); set => s.Koy(O, value); }
            public bool dieWithParticles { get => s.Al(O, true); set => s.Koy(O, value); }
        }
    }

    public class ParticleSystemRenderer : Renderer
    {
        internal List<ParticleSystemVertexStream> akislar = new List<ParticleSystemVertexStream>();
        internal override void Yenile() { base.Yenile(); akislar = new List<ParticleSystemVertexStream>(akislar); }

        public ParticleSystemRenderMode renderMode { get; set; }
        public ParticleSystemSortMode sortMode { get; set; }
        public ParticleSystemRenderSpace alignment { get; set; }
        public float maxParticleSize { get; set; } = 0.5f;
        public Vector3 flip { get; set; }
        public float velocityScale { get; set; }
        public float lengthScale { get; set; } = 2f;
        public Mesh mesh { get; set; }
        public Material trailMaterial { get; set; }
        public void SetActiveVertexStreams(List<ParticleSystemVertexStream> l) => akislar = new List<ParticleSystemVertexStream>(l);
    }

    public struct RenderParams
    {
        public RenderParams(Material m) { this = default; material = m; shadowCastingMode = ShadowCastingMode.On; receiveShadows = true; }
        public Material material { get; set; }
        public ShadowCastingMode shadowCastingMode { get; set; }
        public bool receiveShadows { get; set; }
    }

    public static class Graphics
    {
        /// <summary>
        /// Draws nothing; Unity renders adet instances of the mesh from ornekler starting at bas,
        /// where -1 means the whole array.
        /// </summary>
        public static void RenderMeshInstanced<T>(in RenderParams rp, Mesh mesh, int altMesh, T[] ornekler, int adet = -1, int bas = 0) where T : unmanaged { }
    }

    public static class QualitySettings
    {
        internal static int duzey;
        public static int vSyncCount { get; set; }
        /// <summary>
        /// Only the index is kept; Unity also applies that level's settings.
        /// </summary>
        public static void SetQualityLevel(int d) => duzey = d;
        public static int GetQualityLevel() => duzey;
    }

    public static class Screen
    {
        static int genislik, yukseklik;
        static Screen() { Baslangic(); Motor.Sifirlandi += Baslangic; }

        /// <summary>The player's start size: -screen-width and -screen-height when given, else 1080×1920.</summary>
        static void Baslangic() { genislik = Arg("-screen-width", 1080); yukseklik = Arg("-screen-height", 1920); }
        static int Arg(string ad, int yoksa)
        {
            var a = Environment.GetCommandLineArgs();
            int i = Array.IndexOf(a, ad);
            return i >= 0 && i + 1 < a.Length && int.TryParse(a[i + 1], out int d) && d > 0 ? d : yoksa;
        }

        public static int width => genislik;
        public static int height => yukseklik;
        /// <summary>
        /// Always the whole screen; on devices with cutouts, Unity's safe area is smaller.
        /// </summary>
        public static Rect safeArea => new Rect(0f, 0f, genislik, yukseklik);
        /// <summary>
        /// The mode is dropped and the new size takes effect at once, whereas Unity applies a
        /// resolution change when the current frame ends.
        /// </summary>
        public static void SetResolution(int g, int y, FullScreenMode kip) { genislik = g; yukseklik = y; }
        public static void SetResolution(int g, int y, bool tamEkran) => SetResolution(g, y, tamEkran ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed);
    }

    public class Display
    {
        public static Display main { get; } = new Display();
        /// <summary>
        /// These are fixed numbers, not linked to Screen; Unity reports the connected monitor's
        /// native resolution.
        /// </summary>
        public int systemWidth => 1920;
        public int systemHeight => 1080;
    }

    public static class Cursor
    {
        /// <summary>
        /// Only stored; Unity locks and hides the real pointer.
        /// </summary>
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    public static class SystemInfo
    {
        static string kimlik;
        /// <summary>Stable for one user on one machine: a SHA-1 of their names.</summary>
        public static string deviceUniqueIdentifier =>
            kimlik ??= Convert.ToHexStringLower(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "|" + Environment.UserName)));
    }

    public partial class GameObject
    {
        /// <summary>A primitive of the engine's sizes with its mesh, the default material and its collider.</summary>
        public static GameObject CreatePrimitive(PrimitiveType tur)
        {
            var go = new GameObject(tur.ToString());
            go.AddComponent<MeshFilter>().sharedMesh = Ilkel.Al(tur);
            go.AddComponent<MeshRenderer>().sharedMaterial = Ilkel.Malzeme;
            switch (tur)
            {
                case PrimitiveType.Cube: go.AddComponent<BoxCollider>(); break;
                case PrimitiveType.Sphere: go.AddComponent<SphereCollider>(); break;
                case PrimitiveType.Capsule:
                case PrimitiveType.Cylinder: go.AddComponent<CapsuleCollider>(); break;
                default: go.AddComponent<MeshCollider>(); break;
            }
            return go;
        }
    }

    /// <summary>The primitives' shared meshes and default material, as the engine's built-in assets.</summary>
    static class Ilkel
    {
        static readonly Dictionary<PrimitiveType, Mesh> meshler = new Dictionary<PrimitiveType, Mesh>();
        static Material varsayilan;

        internal static Material Malzeme => varsayilan ? varsayilan : varsayilan = new Material(Shader.Find("Universal Render Pipeline/Lit")) { name = "Default-Material" };

        /// <summary>Cube ±0.5, sphere of radius 0.5, capsule and cylinder of radius 0.5 and height 2, plane 10×10, quad 1×1.</summary>
        internal static Mesh Al(PrimitiveType tur)
        {
            if (meshler.TryGetValue(tur, out var m) && m) return m;
            var v = new List<Vector3>(); var n = new List<Vector3>(); var uv = new List<Vector2>(); var t = new List<int>();
            switch (tur)
            {
                case PrimitiveType.Cube:
                    foreach (var (yon, u) in new[] { (Vector3.up, Vector3.right), (Vector3.down, Vector3.right), (Vector3.forward, Vector3.right),
                                                     (Vector3.back, Vector3.left), (Vector3.right, Vector3.back), (Vector3.left, Vector3.forward) })
                        Yuz(v, n, uv, t, yon * 0.5f, yon, u, 1f);
                    break;
                case PrimitiveType.Plane: Yuz(v, n, uv, t, Vector3.zero, Vector3.up, Vector3.right, 10f); break;
                case PrimitiveType.Quad: Yuz(v, n, uv, t, Vector3.zero, Vector3.back, Vector3.left, 1f); break;
                case PrimitiveType.Cylinder:
                    Vector2 alt = new Vector2(0f, -1f), yan = new Vector2(1f, 0f), ust = new Vector2(0f, 1f);
                    Dondur(v, n, uv, t, new[] { new Vector2(0f, -1f), new Vector2(0.5f, -1f), new Vector2(0.5f, -1f), new Vector2(0.5f, 1f), new Vector2(0.5f, 1f), new Vector2(0f, 1f) },
                           new[] { alt, alt, yan, yan, ust, ust });
                    break;
                default:
                    // A sphere, or a capsule: its two half spheres 1 apart, joined by the side.
                    bool kapsul = tur == PrimitiveType.Capsule;
                    var p = new List<Vector2>(); var pn = new List<Vector2>();
                    for (int i = 0; i <= 8; i++)
                    {
                        float a = (i / 8f - 0.5f) * Mathf.PI;
                        var d = new Vector2(Mathf.Cos(a), Mathf.Sin(a));
                        if (kapsul && i == 4) { p.Add(new Vector2(0.5f, -0.5f)); pn.Add(d); }
                        p.Add(d * 0.5f + new Vector2(0f, kapsul ? (i < 4 ? -0.5f : 0.5f) : 0f)); pn.Add(d);
                    }
                    Dondur(v, n, uv, t, p.ToArray(), pn.ToArray());
                    break;
            }
            m = new Mesh { name = tur.ToString() };
            m.SetVertices(v); m.SetNormals(n); m.SetUVs(0, uv); m.SetTriangles(t, 0);
            return meshler[tur] = m;
        }

        /// <summary>A square face of side boy about merkez, facing yon, u along its width; clockwise seen from the front.</summary>
        static void Yuz(List<Vector3> v, List<Vector3> n, List<Vector2> uv, List<int> t, Vector3 merkez, Vector3 yon, Vector3 u, float boy)
        {
            int b = v.Count;
            Vector3 w = Vector3.Cross(yon, u) * (boy * 0.5f);
            u *= boy * 0.5f;
            v.Add(merkez - u - w); v.Add(merkez + u - w); v.Add(merkez + u + w); v.Add(merkez - u + w);
            uv.Add(new Vector2(0f, 0f)); uv.Add(new Vector2(1f, 0f)); uv.Add(new Vector2(1f, 1f)); uv.Add(new Vector2(0f, 1f));
            for (int i = 0; i < 4; i++) n.Add(yon);
            t.Add(b); t.Add(b + 1); t.Add(b + 2); t.Add(b); t.Add(b + 2); t.Add(b + 3);
        }

        /// <summary>Turns a profile of (radius, height) points with their normals about the y axis, in 16 slices.</summary>
        static void Dondur(List<Vector3> v, List<Vector3> n, List<Vector2> uv, List<int> t, Vector2[] profil, Vector2[] normal)
        {
            // Round profiles get 16 slices, and the sphere gets 8 segments from pole to pole, so
            // these meshes are coarser than the engine's own sphere, capsule and cylinder, though
            // their sizes match.
            const int dilim = 16;
            int b = v.Count, k = profil.Length;
            for (int i = 0; i <= dilim; i++)
            {
                float a = 2f * Mathf.PI * i / dilim, c = Mathf.Cos(a), s = Mathf.Sin(a);
                for (int j = 0; j < k; j++)
                {
                    v.Add(new Vector3(profil[j].x * c, profil[j].y, profil[j].x * s));
                    n.Add(new Vector3(normal[j].x * c, normal[j].y, normal[j].x * s));
                    uv.Add(new Vector2(i / (float)dilim, j / (float)(k - 1)));
                }
            }
            for (int i = 0; i < dilim; i++)
                for (int j = 0; j < k - 1; j++)
                {
                    if (profil[j] == profil[j + 1]) continue;     // a crease: one point with two normals
                    int a = b + i * k + j, c = a + k;
                    if (profil[j].x > 0f) { t.Add(a); t.Add(a + 1); t.Add(c); }            // none at a pole
                    if (profil[j + 1].x > 0f) { t.Add(c); t.Add(a + 1); t.Add(c + 1); }
                }
        }
    }
}
