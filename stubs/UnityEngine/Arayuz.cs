// Stand-in for the Unity engine's UI (not the engine's code): RectTransform, Canvas and the
// UnityEngine.UI and UnityEngine.EventSystems members that src/ uses. The state is real: texts,
// colours, sprites, fills, listeners, anchors and sizes are kept, and a RectTransform's local
// position follows its anchors and its parent's rect, so the screen and local points of the UI
// add up. Nothing is drawn, and layout groups, fitters and mesh effects arrange or change nothing.
// A UI component put on an object whose transform is a plain Transform swaps it for a
// RectTransform that takes over its place in the hierarchy.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum HorizontalWrapMode { Wrap, Overflow }
    public enum VerticalWrapMode { Truncate, Overflow }
    public enum SpriteMeshType { FullRect, Tight }

    public class RectTransform : Transform
    {
        static readonly List<GameObject> fazlalar = new List<GameObject>();
        Vector2 capaMin = new Vector2(.5f, .5f), capaMax = new Vector2(.5f, .5f), eksen = new Vector2(.5f, .5f), boy = new Vector2(100f, 100f);
        Vector2 kayma;              // anchoredPosition
        Vector3 yazilan;            // the local position last worked out here; another one was set from outside
        internal Canvas tuval;

        static RectTransform() => Motor.KareSonu += Guncelle;

        public Vector2 anchorMin { get => capaMin; set { Kayma(); capaMin = value; Yerlestir(); } }
        public Vector2 anchorMax { get => capaMax; set { Kayma(); capaMax = value; Yerlestir(); } }
        public Vector2 pivot { get => eksen; set { Kayma(); eksen = value; Yerlestir(); } }
        public Vector2 sizeDelta { get => boy; set { Kayma(); boy = value; Yerlestir(); } }
        public Vector2 anchoredPosition { get => Kayma(); set { Kayma(); kayma = value; Yerlestir(); } }
        public Vector2 offsetMin
        {
            get => Kayma() - Carp(boy, eksen);
            set
            {
                var d = value - offsetMin;
                boy -= d; kayma += Carp(d, Vector2.one - eksen);
                Yerlestir();
            }
        }
        public Vector2 offsetMax
        {
            get => Kayma() + Carp(boy, Vector2.one - eksen);
            set
            {
                var d = value - offsetMax;
                boy += d; kayma += Carp(d, eksen);
                Yerlestir();
            }
        }

        static Vector2 Carp(Vector2 a, Vector2 b) => new Vector2(a.x * b.x, a.y * b.y);

        /// <summary>A root canvas drawn on the screen: its rect is the screen's, in canvas units.</summary>
        bool EkranTuvali
        {
            get
            {
                if (!tuval || tuval.renderMode == RenderMode.WorldSpace) return false;
                for (var p = ust; p != null; p = p.ust) if (p is RectTransform r && r.tuval) return false;
                return true;
            }
        }

        internal Vector2 Boyut()
        {
            if (EkranTuvali) { float o = tuval.Olcek; return new Vector2(Screen.width / o, Screen.height / o); }
            return Carp(capaMax - capaMin, ust is RectTransform p ? p.Boyut() : Vector2.zero) + boy;
        }

        /// <summary>The anchors' point at the pivot, in the parent's space: where anchoredPosition counts from.</summary>
        Vector2 Referans()
        {
            if (!(ust is RectTransform p)) return Vector2.zero;
            Vector2 pb = p.Boyut(), alt = -Carp(p.eksen, pb), a = alt + Carp(capaMin, pb), b = alt + Carp(capaMax, pb);
            return a + Carp(eksen, b - a);
        }

        /// <summary>anchoredPosition, taken again from the local position when that was set from outside.</summary>
        Vector2 Kayma()
        {
            if (localPosition != yazilan) { yazilan = localPosition; kayma = (Vector2)yazilan - Referans(); }
            return kayma;
        }

        /// <summary>Works out the local position of this rect and those under it, as the canvas update does.</summary>
        internal void Yerlestir()
        {
            var k = Kayma();
            if (EkranTuvali)
            {
                position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
                localScale = Vector3.one * tuval.Olcek;
            }
            else if (ust is RectTransform)
            {
                var r = Referans() + k;
                localPosition = new Vector3(r.x, r.y, localPosition.z);
            }
            yazilan = localPosition;
            foreach (var c in cocuklar) if (c is RectTransform rt) rt.Yerlestir();
        }

        /// <summary>Takes the place of the plain Transform of its object in the hierarchy.</summary>
        void Devral(Transform eski)
        {
            ust = eski.ust;
            cocuklar = eski.cocuklar;
            if (ust != null) ust.cocuklar[ust.cocuklar.IndexOf(eski)] = this;
            foreach (var c in cocuklar) c.ust = this;
            localPosition = eski.localPosition; localRotation = eski.localRotation; localScale = eski.localScale;
            yazilan = localPosition;
            kayma = (Vector2)yazilan - Referans();
            eski.yokEdildi = true;
        }

        /// <summary>AddComponent(typeof(RectTransform)): swaps the object's transform in place.</summary>
        internal override void Bagla(GameObject go)
        {
            base.Bagla(go);
            var l = go.bilesenler;
            if (l.Count == 0 || l[0] is RectTransform) return;     // a copy being put together
            Devral((Transform)l[0]);
            // AddComponent appends this next: alone it lands first; beside other components it is
            // put first now and the appended entry goes at the end of the frame.
            if (l.Count == 1) l.Clear();
            else { l[0] = this; fazlalar.Add(go); }
        }
        void Sahiplen(GameObject go) => base.Bagla(go);

        /// <summary>A UI component on an object with a plain Transform: the transform becomes a RectTransform.</summary>
        internal static void Gecir(GameObject go)
        {
            var l = go.bilesenler;
            if (l.Count == 0 || l[0] is RectTransform) return;
            var r = new RectTransform();
            r.Sahiplen(go);
            r.Devral((Transform)l[0]);
            l[0] = r;
        }

        /// <summary>End of the frame: the screen canvases follow the screen's size.</summary>
        static void Guncelle()
        {
            foreach (var go in fazlalar)
            {
                int i = go.bilesenler.LastIndexOf(go.transform);
                if (i > 0) go.bilesenler.RemoveAt(i);
            }
            fazlalar.Clear();
            Canvas.hepsi.RemoveAll(c => !c);
            foreach (var c in Canvas.hepsi)
                if (c.transform is RectTransform r && r.EkranTuvali) r.Yerlestir();
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>The point under a screen point on the rect's plane, in the rect's space. The canvases are
        /// screen overlays here (screen units are world units), so the camera is not used.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 n = rect.rotation * Vector3.forward, p = rect.position;
            localPoint = Vector2.zero;
            if (Mathf.Abs(n.z) < 1e-6f) return false;
            float z = ((p.x - screenPoint.x) * n.x + (p.y - screenPoint.y) * n.y + p.z * n.z) / n.z;
            localPoint = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, z));
            return true;
        }
    }

    public class Canvas : Behaviour
    {
        internal static readonly List<Canvas> hepsi = new List<Canvas>();
        public RenderMode renderMode { get; set; }
        public int sortingOrder { get; set; }

        internal override void Bagla(GameObject go)
        {
            base.Bagla(go);
            RectTransform.Gecir(go);
            ((RectTransform)go.transform).tuval = this;
            hepsi.Add(this);
        }

        /// <summary>The scale factor that the CanvasScaler beside it gives (match width or height).</summary>
        internal float Olcek
        {
            get
            {
                var s = GetComponent<UI.CanvasScaler>();
                if (!s || !s.enabled || s.uiScaleMode != UI.CanvasScaler.ScaleMode.ScaleWithScreenSize || Screen.width <= 0 || Screen.height <= 0) return 1f;
                float g = MathF.Log2(Screen.width / s.referenceResolution.x), y = MathF.Log2(Screen.height / s.referenceResolution.y);
                return MathF.Pow(2f, g + (y - g) * s.matchWidthOrHeight);
            }
        }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }

    public class RectOffset
    {
        public int left { get; set; }
        public int right { get; set; }
        public int top { get; set; }
        public int bottom { get; set; }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
    }

    public struct UIVertex
    {
        public Color32 color;
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public static Sprite Create(Texture2D doku, Rect alan, Vector2 eksen) => new Sprite { texture = doku, rect = alan };
        public static Sprite Create(Texture2D doku, Rect alan, Vector2 eksen, float birimPiksel, uint tasma, SpriteMeshType tur, Vector4 kenar) => Create(doku, alan, eksen);
    }

    /// <summary>The clipboard: kept here, so a test can put a text in it.</summary>
    public static class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = "";
    }

    public class Font : Object
    {
        Material malzeme;
        /// <summary>No glyph atlas is built here, so it is never rebuilt.</summary>
        public static event Action<Font> textureRebuilt;
        public Material material => malzeme ??= new Material(Shader.Find("UI/Default")) { name = "Font Material" };
        public static Font CreateDynamicFontFromOSFont(string ad, int boy) => new Font { name = ad };
    }
}

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        internal virtual bool Dikdortgen => true;      // lives on a RectTransform
        internal override void Bagla(GameObject go)
        {
            base.Bagla(go);
            if (Dikdortgen) RectTransform.Gecir(go);
        }
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }
        internal override bool Dikdortgen => false;
        void OnEnable() => current = this;
        void OnDisable() { if (current == this) current = null; }
        /// <summary>No input module runs here: pointer events reach the handlers only when a test
        /// calls them, so the pointer is never over the UI.</summary>
        public bool IsPointerOverGameObject() => false;
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem es) { }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Camera pressEventCamera => null;        // screen overlay canvases
    }

    public interface IPointerDownHandler { void OnPointerDown(PointerEventData e); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData e); }
    public interface IDragHandler { void OnDrag(PointerEventData e); }
}

namespace UnityEngine.UI
{
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public ScaleMode uiScaleMode { get; set; }
        public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
        public float matchWidthOrHeight { get; set; }
    }

    public class GraphicRaycaster : UIBehaviour { }

    public abstract class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform => (RectTransform)transform;
        /// <summary>Nothing is drawn, so there is no mesh to build again.</summary>
        public void SetVerticesDirty() { }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        string metin = "";
        public string text { get => metin; set => metin = value ?? ""; }
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public TextAnchor alignment { get; set; }
        public HorizontalWrapMode horizontalOverflow { get; set; }
        public VerticalWrapMode verticalOverflow { get; set; }
        public bool resizeTextForBestFit { get; set; }
        public int resizeTextMinSize { get; set; } = 10;
        public int resizeTextMaxSize { get; set; } = 40;
        public bool supportRichText { get; set; } = true;
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
        public enum Origin360 { Bottom, Right, Top, Left }
        float dolu = 1f;
        public Sprite sprite { get; set; }
        public Type type { get; set; }
        public FillMethod fillMethod { get; set; } = FillMethod.Radial360;
        public int fillOrigin { get; set; }
        public bool fillClockwise { get; set; } = true;
        public float fillAmount { get => dolu; set => dolu = Mathf.Clamp01(value); }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }

    public class Button : UIBehaviour
    {
        public class ButtonClickedEvent
        {
            readonly List<Action> dinleyiciler = new List<Action>();
            public void AddListener(Action a) => dinleyiciler.Add(a);
            public void Invoke() { foreach (var a in dinleyiciler.ToArray()) a(); }
        }
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
    }

    public class Mask : UIBehaviour
    {
        public bool showMaskGraphic { get; set; } = true;
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding { get; set; } = new RectOffset(0, 0, 0, 0);
        public TextAnchor childAlignment { get; set; }
    }

    public class VerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }
        public bool childControlWidth { get; set; } = true;
        public bool childControlHeight { get; set; } = true;
        public bool childForceExpandWidth { get; set; } = true;
        public bool childForceExpandHeight { get; set; } = true;
    }

    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }
        public FitMode horizontalFit { get; set; }
        public FitMode verticalFit { get; set; }
    }

    public class LayoutElement : UIBehaviour
    {
        public float minHeight { get; set; } = -1f;
        public float preferredWidth { get; set; } = -1f;
        public float preferredHeight { get; set; } = -1f;
    }

    public class VertexHelper
    {
        readonly List<UIVertex> koseler = new List<UIVertex>();
        public int currentVertCount => koseler.Count;
        public void PopulateUIVertex(ref UIVertex v, int i) => v = koseler[i];
        public void SetUIVertex(UIVertex v, int i) => koseler[i] = v;
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        protected Graphic graphic => GetComponent<Graphic>();
        public abstract void ModifyMesh(VertexHelper vh);
    }

    public class Shadow : BaseMeshEffect
    {
        public Color effectColor { get; set; } = new Color(0f, 0f, 0f, .5f);
        public Vector2 effectDistance { get; set; } = new Vector2(1f, -1f);
        public bool useGraphicAlpha { get; set; } = true;
        /// <summary>The shadow's copies of the glyphs are drawing: the mesh is left as it is.</summary>
        public override void ModifyMesh(VertexHelper vh) { }
    }

    public class Outline : Shadow { }
}
