// Stand-in for the Unity engine's object model (not the engine's code): Object, GameObject,
// Component, Behaviour, MonoBehaviour and the attributes that src/ uses, written from how src/
// calls them. Messages are found by name and run by Motor's player loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's object model on a plain scene list held by Motor. Destroyed objects compare
    /// equal to null, and a GameObject always holds its Transform as component 0. Adding a script
    /// to an active object runs Awake and OnEnable through Motor at once. Activating, destroying
    /// and copying all walk the Transform tree, sending Awake, OnEnable, OnDisable and OnDestroy in
    /// the order that Behaviour and MonoBehaviour keep with their uyandi, basladi and
    /// acikBildirildi flags.
    /// </summary>
    public enum FindObjectsSortMode { None, InstanceID }

    public class Object
    {
        static int sonKimlik;
        internal int kimlik = ++sonKimlik;
        internal bool yokEdildi;
        string ad = "";

        public virtual string name { get => ad; set => ad = value ?? ""; }
        public int GetInstanceID() => kimlik;
        public override string ToString() => name + " (" + GetType().FullName + ")";
        public override int GetHashCode() => kimlik;
        public override bool Equals(object o) => o is Object b ? ReferenceEquals(this, b) : o == null && yokEdildi;

        static bool Yok(Object o) => ReferenceEquals(o, null) || o.yokEdildi;
        public static bool operator ==(Object a, Object b)
        {
            if (Yok(a) || Yok(b)) return Yok(a) && Yok(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Yok(o);

        public static void Destroy(Object o) => Destroy(o, 0f);
        public static void Destroy(Object o, float t)
        {
            if (Yok(o)) return;
            Motor.YokEtmeSirasi(o, t);
        }
        public static void DestroyImmediate(Object o)
        {
            if (Yok(o)) return;
            Motor.HemenYokEt(o);
        }
        /// <summary>
        /// This does nothing in this stub, whereas in Unity it keeps the object alive when a new
        /// scene is loaded.
        /// </summary>
        public static void DontDestroyOnLoad(Object o) { }

        public static T Instantiate<T>(T asil, Transform ust) where T : Object => Instantiate(asil, ust, false);
        public static T Instantiate<T>(T asil, Transform ust, bool dunyadaKal) where T : Object
        {
            if (asil is GameObject go) return GameObject.Kopyala(go, ust, dunyadaKal) as T;
            if (asil is Component c) return GameObject.Kopyala(c.gameObject, ust, dunyadaKal).GetComponent(c.GetType()) as T;
            var k = (T)asil.MemberwiseClone();
            k.Yenile();
            return k;
        }

        /// <summary>A clone gets its own identity.</summary>
        internal virtual void Yenile() { yokEdildi = false; kimlik = ++sonKimlik; }
        internal Object KopyaNesne() { var k = (Object)MemberwiseClone(); return k; }

        public static T FindAnyObjectByType<T>() where T : Object => FindObjectsByType<T>(FindObjectsSortMode.None).FirstOrDefault();
        /// <summary>
        /// The sort mode is ignored here: results come in scene-list order, with each GameObject
        /// ahead of its components, whereas Unity sorts by instance ID when InstanceID is asked
        /// for.
        /// </summary>
        public static T[] FindObjectsByType<T>(FindObjectsSortMode sira) where T : Object
        {
            var l = new List<T>();
            foreach (var go in Motor.Sahne)
            {
                if (!go.activeInHierarchy) continue;
                if (go is T g) l.Add(g);
                foreach (var c in go.bilesenler)
                    if (c is T t && !c.yokEdildi && (!(c is Behaviour b) || b.enabled)) l.Add(t);
            }
            return l.ToArray();
        }
    }

    public partial class GameObject : Object
    {
        internal readonly List<Component> bilesenler = new List<Component>();
        internal bool varlik;           // an asset (Resources) that is not in the scene
        bool aktif = true;
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string ad) : this(ad, false) { }
        public GameObject(string ad, params Type[] turler) : this(ad, false)
        {
            foreach (var t in turler) AddComponent(t);
        }
        internal GameObject(string ad, bool varlik)
        {
            name = ad;
            this.varlik = varlik;
            var t = new Transform();
            t.Bagla(this);
            bilesenler.Add(t);
            if (!varlik) Motor.Sahne.Add(this);
        }

        public Transform transform => (Transform)bilesenler[0];
        public bool activeSelf => aktif;
        public bool activeInHierarchy => aktif && !yokEdildi && !varlik && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool deger)
        {
            if (aktif == deger) return;
            bool once = activeInHierarchy;
            if (!deger && once) AltAgacaGonder(false);
            aktif = deger;
            if (deger && activeInHierarchy) AltAgacaGonder(true);
        }

        /// <summary>Awake/OnEnable or OnDisable for every script that changes state under this object.</summary>
        internal void AltAgacaGonder(bool acildi)
        {
            foreach (var c in bilesenler.ToArray())
                if (c is Behaviour b)
                {
                    if (acildi) b.Uyandir();
                    else if (b.enabled) b.KapandiBildir();
                }
            foreach (var cocuk in transform.cocuklar.ToArray())
                if (cocuk.gameObject.activeSelf) cocuk.gameObject.AltAgacaGonder(acildi);
        }

        public static GameObject Find(string ad)
        {
            foreach (var go in Motor.Sahne) if (go.name == ad && go.activeInHierarchy) return go;
            return null;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type tur)
        {
            foreach (RequireComponent r in tur.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var g in new[] { r.m_Type0, r.m_Type1 })
                    if (g != null && GetComponent(g) == null) AddComponent(g);
            var c = (Component)Activator.CreateInstance(tur, true);
            c.Bagla(this);
            bilesenler.Add(c);
            if (c is Behaviour b && activeInHierarchy) b.Uyandir();
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type tur)
        {
            foreach (var c in bilesenler) if (!c.yokEdildi && tur.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>() => bilesenler.Where(c => !c.yokEdildi).OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool pasifDahil = false) => GetComponentsInChildren<T>(pasifDahil).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool pasifDahil = false)
        {
            var l = new List<T>();
            Topla(l, pasifDahil);
            return l.ToArray();
        }
        void Topla<T>(List<T> l, bool pasifDahil)
        {
            if (!pasifDahil && !activeInHierarchy && !varlik) return;
            foreach (var c in bilesenler) if (!c.yokEdildi && c is T t) l.Add(t);
            foreach (var cocuk in transform.cocuklar) cocuk.gameObject.Topla(l, pasifDahil);
        }
        public T GetComponentInParent<T>(bool pasifDahil = false)
        {
            for (var t = transform; t != null; t = t.parent)
            {
                if (!pasifDahil && !t.gameObject.activeInHierarchy) continue;
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        /// <summary>Copies a hierarchy with its components; the copy wakes in the scene.</summary>
        internal static GameObject Kopyala(GameObject asil, Transform ust, bool dunyadaKal)
        {
            var k = KopyaAgac(asil);
            if (ust != null) k.transform.SetParent(ust, dunyadaKal);
            if (k.activeInHierarchy) k.AltAgacaGonder(true);
            return k;
        }
        static GameObject KopyaAgac(GameObject asil)
        {
            // A name that already ends in (Clone) is kept unchanged, so copying a copy gives a
            // single suffix, whereas Unity appends (Clone) again.
            var k = new GameObject(asil.name.EndsWith("(Clone)") ? asil.name : asil.name + "(Clone)") { layer = asil.layer, tag = asil.tag };
            k.aktif = asil.aktif;
            k.bilesenler.Clear();
            foreach (var c in asil.bilesenler)
            {
                if (c.yokEdildi) continue;
                var kc = (Component)c.KopyaNesne();
                kc.Yenile();
                kc.Bagla(k);
                k.bilesenler.Add(kc);
            }
            foreach (var cocuk in asil.transform.cocuklar)
            {
                var kk = KopyaAgac(cocuk.gameObject);
                kk.name = cocuk.gameObject.name;
                kk.transform.ust = k.transform;
                k.transform.cocuklar.Add(kk.transform);
            }
            return k;
        }

        internal void SahnedenCikar()
        {
            foreach (var cocuk in transform.cocuklar.ToArray()) cocuk.gameObject.SahnedenCikar();
            foreach (var c in bilesenler.ToArray()) c.Kaldir();
            yokEdildi = true;
            Motor.Sahne.Remove(this);
        }
    }

    public class Component : Object
    {
        GameObject sahip;
        internal virtual void Bagla(GameObject go) { sahip = go; }
        internal override void Yenile() { base.Yenile(); }

        public GameObject gameObject => sahip;
        public Transform transform => sahip.transform;
        public override string name { get => sahip.name; set => sahip.name = value; }
        public bool CompareTag(string t) => sahip.tag == t;

        public T GetComponent<T>() => sahip.GetComponent<T>();
        public T[] GetComponents<T>() => sahip.GetComponents<T>();
        public T GetComponentInChildren<T>(bool pasifDahil = false) => sahip.GetComponentInChildren<T>(pasifDahil);
        public T[] GetComponentsInChildren<T>(bool pasifDahil = false) => sahip.GetComponentsInChildren<T>(pasifDahil);
        public T GetComponentInParent<T>(bool pasifDahil = false) => sahip.GetComponentInParent<T>(pasifDahil);

        /// <summary>Removed from its object: OnDisable and OnDestroy for a script.</summary>
        internal virtual void Kaldir()
        {
            if (yokEdildi) return;
            if (this is MonoBehaviour m) m.Bitir();
            yokEdildi = true;
            sahip?.bilesenler.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        bool acik = true;
        internal bool uyandi, basladi, acikBildirildi;

        public bool enabled
        {
            get => acik;
            set
            {
                if (acik == value) return;
                acik = value;
                if (gameObject == null || !gameObject.activeInHierarchy || !uyandi) return;
                if (value) AcildiBildir(); else KapandiBildir();
            }
        }
        public bool isActiveAndEnabled => acik && gameObject.activeInHierarchy;
        internal override void Yenile() { base.Yenile(); uyandi = basladi = acikBildirildi = false; }

        internal void Uyandir()
        {
            if (yokEdildi) return;
            if (!uyandi)
            {
                uyandi = true;
                if (this is MonoBehaviour) Motor.Kaydet(this);
                Motor.Mesaj(this, "Awake");
                if (yokEdildi || !gameObject.activeInHierarchy) return;
            }
            if (acik) AcildiBildir();
        }
        internal void AcildiBildir()
        {
            if (acikBildirildi) return;
            acikBildirildi = true;
            Motor.Mesaj(this, "OnEnable");
            if (!basladi) Motor.BaslatSirasi(this);
        }
        internal void KapandiBildir()
        {
            if (!acikBildirildi) return;
            acikBildirildi = false;
            Motor.Mesaj(this, "OnDisable");
            if (this is MonoBehaviour m) m.CoroutineleriDurdur(true);
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal List<Coroutine> coroutineler = new List<Coroutine>();
        internal override void Yenile() { base.Yenile(); coroutineler = new List<Coroutine>(); }

        public Coroutine StartCoroutine(IEnumerator r)
        {
            var c = new Coroutine(this, r);
            if (!gameObject.activeInHierarchy) { Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!"); c.bitti = true; return c; }
            coroutineler.Add(c);
            Motor.Coroutineler.Add(c);
            c.Ilerle();
            return c;
        }
        public void StopCoroutine(Coroutine c) { if (c != null) c.Durdur(); }
        internal void CoroutineleriDurdur(bool nesneKapandi)
        {
            // Disabling the script alone keeps its coroutines; deactivating its object stops them.
            if (nesneKapandi && gameObject.activeInHierarchy) return;
            foreach (var c in coroutineler.ToArray()) c.Durdur();
        }

        internal void Bitir()
        {
            if (acikBildirildi) { acikBildirildi = false; Motor.Mesaj(this, "OnDisable"); }
            foreach (var c in coroutineler.ToArray()) c.Durdur();
            if (uyandi) Motor.Mesaj(this, "OnDestroy");
            Motor.Cikar(this);
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1;
        public RequireComponent(Type t) { m_Type0 = t; }
        public RequireComponent(Type t, Type t1) { m_Type0 = t; m_Type1 = t1; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DefaultExecutionOrder : Attribute
    {
        public int order { get; }
        public DefaultExecutionOrder(int sira) { order = sira; }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    /// <summary>
    /// The text is dropped in this stub, whereas Unity's TooltipAttribute keeps it in its tooltip
    /// field.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string t) { } }
    /// <summary>
    /// The text is dropped in this stub, whereas Unity's HeaderAttribute keeps it in its header
    /// field.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string t) { } }
    /// <summary>
    /// Both bounds are dropped in this stub, whereas Unity's RangeAttribute keeps them in its min
    /// and max fields.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float a, float b) { } }

    public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad, AfterAssembliesLoaded, BeforeSplashScreen, SubsystemRegistration }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeLoadType loadType { get; }
        public RuntimeInitializeOnLoadMethodAttribute() : this(RuntimeInitializeLoadType.AfterSceneLoad) { }
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType tur) { loadType = tur; }
    }
}
