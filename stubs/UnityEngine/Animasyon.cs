// Stand-in for the Unity engine's animation (not the engine's code): Animator, HumanBodyBones,
// AnimationClip and the playables that mix clips. The graph, its clips, times, speeds and weights
// are stored; nothing plays. An enabled animator holds its bones each frame, after Update and before
// LateUpdate, in the local pose they had when it first ran (as a clip of that pose would), so a body
// the physics moved (a ragdoll) comes back under its root; the scripts pose the bones on top. Real:
// Animator.GetBoneTransform finds the descendant named after the HumanBodyBones member.
using System.Collections.Generic;
using UnityEngine.Playables;

namespace UnityEngine
{
    public enum HumanBodyBones
    {
        Hips, LeftUpperLeg, RightUpperLeg, LeftLowerLeg, RightLowerLeg, LeftFoot, RightFoot, Spine, Chest, Neck, Head,
        LeftShoulder, RightShoulder, LeftUpperArm, RightUpperArm, LeftLowerArm, RightLowerArm, LeftHand, RightHand,
        LeftToes, RightToes, LeftEye, RightEye, Jaw,
        LeftThumbProximal, LeftThumbIntermediate, LeftThumbDistal, LeftIndexProximal, LeftIndexIntermediate, LeftIndexDistal,
        LeftMiddleProximal, LeftMiddleIntermediate, LeftMiddleDistal, LeftRingProximal, LeftRingIntermediate, LeftRingDistal,
        LeftLittleProximal, LeftLittleIntermediate, LeftLittleDistal,
        RightThumbProximal, RightThumbIntermediate, RightThumbDistal, RightIndexProximal, RightIndexIntermediate, RightIndexDistal,
        RightMiddleProximal, RightMiddleIntermediate, RightMiddleDistal, RightRingProximal, RightRingIntermediate, RightRingDistal,
        RightLittleProximal, RightLittleIntermediate, RightLittleDistal,
        UpperChest, LastBone
    }

    public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }

    public class AnimationClip : Object
    {
        public float length { get; internal set; }
    }

    public class Animator : Behaviour
    {
        Dictionary<HumanBodyBones, Transform> kemikler = new Dictionary<HumanBodyBones, Transform>();
        internal override void Yenile() { base.Yenile(); kemikler = new Dictionary<HumanBodyBones, Transform>(); poz = null; }

        static readonly List<Animator> hepsi = new List<Animator>();
        Transform[] poz;
        Vector3[] pozKonum;
        Quaternion[] pozDonus;
        static Animator() { Motor.AnimasyonAdimi += Tut; Motor.Sifirlandi += hepsi.Clear; }
        internal override void Bagla(GameObject go) { base.Bagla(go); hepsi.Add(this); }
        internal override void Kaldir() { base.Kaldir(); hepsi.Remove(this); }

        static void Tut()
        {
            foreach (var a in hepsi)
            {
                if (a.yokEdildi || !a.isActiveAndEnabled) continue;
                if (a.poz == null)
                {
                    a.poz = a.GetComponentsInChildren<Transform>(true);
                    a.pozKonum = new Vector3[a.poz.Length];
                    a.pozDonus = new Quaternion[a.poz.Length];
                    for (int i = 0; i < a.poz.Length; i++) { a.pozKonum[i] = a.poz[i].localPosition; a.pozDonus[i] = a.poz[i].localRotation; }
                }
                for (int i = 0; i < a.poz.Length; i++)
                    if (a.poz[i] && a.poz[i] != a.transform) { a.poz[i].localPosition = a.pozKonum[i]; a.poz[i].localRotation = a.pozDonus[i]; }
            }
        }

        public bool applyRootMotion { get; set; }
        public AnimatorCullingMode cullingMode { get; set; }

        /// <summary>The first descendant (depth first) whose name is the bone's member name, or null.</summary>
        public Transform GetBoneTransform(HumanBodyBones kemik)
        {
            if (kemikler.TryGetValue(kemik, out var t) && t && t.IsChildOf(transform) && t.name == kemik.ToString()) return t;
            t = Ara(transform, kemik.ToString());
            if (t) kemikler[kemik] = t;
            return t;
        }
        static Transform Ara(Transform ust, string ad)
        {
            foreach (var c in ust.cocuklar)
            {
                if (c.name == ad) return c;
                var b = Ara(c, ad);
                if (b) return b;
            }
            return null;
        }
    }
}

namespace UnityEngine.Playables
{
    public enum DirectorUpdateMode { DSPClock, GameTime, UnscaledGameTime, Manual }

    /// <summary>A node of a graph: its clip, local time and speed, and its inputs with their weights.</summary>
    internal sealed class Oynatilabilir
    {
        internal AnimationClip klip;
        internal double zaman, hiz = 1;
        internal bool ayakIK;
        internal Oynatilabilir[] girisler;
        internal float[] agirliklar;
        internal Oynatilabilir(int giris) { girisler = new Oynatilabilir[giris]; agirliklar = new float[giris]; }
    }

    public interface IPlayable
    {
        internal Oynatilabilir Dugum { get; }
    }

    public struct PlayableGraph
    {
        sealed class Grafik
        {
            internal string ad;
            internal DirectorUpdateMode kip = DirectorUpdateMode.GameTime;
            internal bool oynuyor, gecerli = true;
        }
        readonly Grafik g;
        PlayableGraph(Grafik g) { this.g = g; }

        public static PlayableGraph Create(string ad) => new PlayableGraph(new Grafik { ad = ad });
        public bool IsValid() => g != null && g.gecerli;
        public void SetTimeUpdateMode(DirectorUpdateMode kip) => g.kip = kip;
        public void Play() => g.oynuyor = true;
        public void Stop() => g.oynuyor = false;
        public void Destroy() => g.gecerli = false;
        /// <summary>
        /// Empty here; Unity's Evaluate advances the graph by dt and writes the result to the
        /// animators of its outputs.
        /// </summary>
        public void Evaluate(float dt = 0f) { }

        /// <summary>Plugs the source into the destination's input port.</summary>
        public bool Connect<U, V>(U kaynak, int kaynakCikis, V hedef, int hedefGiris) where U : struct, IPlayable where V : struct, IPlayable
        {
            // The source output port is ignored here, while Unity connects through the given port;
            // only the destination input index is checked.
            var h = hedef.Dugum;
            if (hedefGiris < 0 || hedefGiris >= h.girisler.Length) return false;
            h.girisler[hedefGiris] = kaynak.Dugum;
            return true;
        }
    }
}

namespace UnityEngine.Animations
{
    public struct AnimationMixerPlayable : IPlayable
    {
        readonly Oynatilabilir d;
        AnimationMixerPlayable(Oynatilabilir d) { this.d = d; }
        Oynatilabilir IPlayable.Dugum => d;

        /// <summary>
        /// The graph argument is ignored, so nodes stay usable after PlayableGraph.Destroy, whereas
        /// in Unity destroying a graph destroys its playables.
        /// </summary>
        public static AnimationMixerPlayable Create(PlayableGraph graf, int girisSayisi = 0) => new AnimationMixerPlayable(new Oynatilabilir(girisSayisi));
        public void SetInputWeight(int giris, float agirlik) => d.agirliklar[giris] = agirlik;
    }

    public struct AnimationClipPlayable : IPlayable
    {
        readonly Oynatilabilir d;
        AnimationClipPlayable(Oynatilabilir d) { this.d = d; }
        Oynatilabilir IPlayable.Dugum => d;

        public static AnimationClipPlayable Create(PlayableGraph graf, AnimationClip klip) => new AnimationClipPlayable(new Oynatilabilir(0) { klip = klip });
        public AnimationClip GetAnimationClip() => d.klip;
        public void SetTime(double t) => d.zaman = t;
        public double GetTime() => d.zaman;
        public void SetSpeed(double h) => d.hiz = h;
        public void SetApplyFootIK(bool acik) => d.ayakIK = acik;
    }

    public struct AnimationPlayableOutput
    {
        sealed class Cikis
        {
            internal string ad;
            internal Animator hedef;
            internal Oynatilabilir kaynak;
        }
        readonly Cikis c;
        AnimationPlayableOutput(Cikis c) { this.c = c; }

        public static AnimationPlayableOutput Create(PlayableGraph graf, string ad, Animator hedef) => new AnimationPlayableOutput(new Cikis { ad = ad, hedef = hedef });
        /// <summary>
        /// Only remembered; no animator is driven, while in Unity the output applies the source's
        /// evaluated pose to its animator.
        /// </summary>
        public void SetSourcePlayable<U>(U kaynak) where U : struct, IPlayable => c.kaynak = kaynak.Dugum;
    }
}
