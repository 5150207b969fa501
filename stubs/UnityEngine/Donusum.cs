// Stand-in for the Unity engine's Transform (not the engine's code): a hierarchy of local
// position, rotation and scale, with the world values worked out through the parents.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World, Self }

    /// <summary>
    /// GetSiblingIndex gives 0 for every root and SetSiblingIndex does nothing on a root, whereas
    /// Unity keeps root objects in an order among the scene's roots and lets them be reordered.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        internal Transform ust;
        internal List<Transform> cocuklar = new List<Transform>();
        Vector3 yerelKonum;
        Quaternion yerelDonus = Quaternion.identity;
        Vector3 yerelOlcek = Vector3.one;

        internal override void Yenile() { base.Yenile(); ust = null; cocuklar = new List<Transform>(); }

        public Vector3 localPosition { get => yerelKonum; set { yerelKonum = value; hasChanged = true; } }
        public Quaternion localRotation { get => yerelDonus; set { yerelDonus = value.normalized; hasChanged = true; } }
        public Vector3 localScale { get => yerelOlcek; set { yerelOlcek = value; hasChanged = true; } }
        public Vector3 localEulerAngles { get => yerelDonus.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public bool hasChanged { get; set; }

        public Vector3 position
        {
            get => ust == null ? yerelKonum : ust.TransformPoint(yerelKonum);
            set => localPosition = ust == null ? value : ust.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => ust == null ? yerelDonus : ust.rotation * yerelDonus;
            set => localRotation = ust == null ? value : Quaternion.Inverse(ust.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => ust == null ? yerelOlcek : Vector3.Scale(ust.lossyScale, yerelOlcek);

        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }
        public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }

        public Transform parent { get => ust; set => SetParent(value, true); }
        public Transform root => ust == null ? this : ust.root;
        public int childCount => cocuklar.Count;
        public Transform GetChild(int i) => cocuklar[i];
        public int GetSiblingIndex() => ust == null ? 0 : ust.cocuklar.IndexOf(this);
        public void SetSiblingIndex(int i)
        {
            if (ust == null) return;
            ust.cocuklar.Remove(this);
            ust.cocuklar.Insert(Mathf.Clamp(i, 0, ust.cocuklar.Count), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public IEnumerator GetEnumerator() => cocuklar.ToArray().GetEnumerator();
        public bool IsChildOf(Transform t)
        {
            for (var p = this; p != null; p = p.ust) if (p == t) return true;
            return false;
        }

        public Transform Find(string yol)
        {
            Transform t = this;
            foreach (var ad in yol.Split('/'))
            {
                Transform bulunan = null;
                foreach (var c in t.cocuklar) if (c.name == ad) { bulunan = c; break; }
                if (bulunan == null) return null;
                t = bulunan;
            }
            return t;
        }

        public void SetParent(Transform p, bool dunyadaKal)
        {
            if (p == this || (p != null && p.IsChildOf(this))) return;
            Vector3 k = position, o = lossyScale;
            Quaternion d = rotation;
            bool onceAktif = gameObject.activeInHierarchy;
            ust?.cocuklar.Remove(this);
            ust = p;
            ust?.cocuklar.Add(this);
            if (dunyadaKal)
            {
                position = k;
                rotation = d;
                var po = ust == null ? Vector3.one : ust.lossyScale;
                localScale = new Vector3(Bol(o.x, po.x), Bol(o.y, po.y), Bol(o.z, po.z));
            }
            bool sonraAktif = gameObject.activeInHierarchy;
            if (onceAktif != sonraAktif) gameObject.AltAgacaGonder(sonraAktif);
        }
        static float Bol(float a, float b) => Mathf.Abs(b) < 1e-8f ? a : a / b;

        public void SetPositionAndRotation(Vector3 k, Quaternion d) { position = k; rotation = d; }

        public Vector3 TransformPoint(Vector3 p)
        {
            var y = yerelKonum + yerelDonus * Vector3.Scale(yerelOlcek, p);
            return ust == null ? y : ust.TransformPoint(y);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var u = ust == null ? p : ust.InverseTransformPoint(p);
            var y = Quaternion.Inverse(yerelDonus) * (u - yerelKonum);
            return new Vector3(Bol(y.x, yerelOlcek.x), Bol(y.y, yerelOlcek.y), Bol(y.z, yerelOlcek.z));
        }
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;

        /// <summary>
        /// The space has no default in this overload, unlike Unity's Rotate(Vector3, Space =
        /// Space.Self), so a call with only the angles does not compile here.
        /// </summary>
        public void Rotate(Vector3 euler, Space uzay)
        {
            var q = Quaternion.Euler(euler);
            if (uzay == Space.Self) localRotation = localRotation * q;
            else rotation = q * rotation;
        }
        public void Rotate(float x, float y, float z, Space uzay = Space.Self) => Rotate(new Vector3(x, y, z), uzay);
        public void LookAt(Vector3 hedef) => LookAt(hedef, Vector3.up);
        public void LookAt(Vector3 hedef, Vector3 yukari)
        {
            var d = hedef - position;
            if (d.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(d, yukari);
        }

        internal override void Kaldir()
        {
            ust?.cocuklar.Remove(this);
            yokEdildi = true;
        }
    }
}
