/*
 * Builds a humanoid runner from a Resources prefab, plays eight locomotion clips through a
 * PlayableGraph mixer, and keeps a kinematic rigidbody-and-joint skeleton on the same bones that
 * can switch into a ragdoll. Kur adds the component and runs Olustur, which loads and scales the
 * model, builds the graph, evaluates it once, adds the physics bodies, records every bone's local
 * position and leaves physics kinematic. A caller drives Canlandir with movement state to pick and
 * smooth mixer weights, and LateUpdate then edits the animated pose: head and arm scale, the
 * ElNoktasi point, hip yaw, the blend out of a ragdoll pose, and arm reach plus finger grip on the
 * bomb handles. RagdollAc, Kalk, RagdollKapat and PozaOturt move between ragdoll and animation
 * through the shared agirlik/hedefA arrays and the kalkisT and karisim timers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Playables;

namespace ObneRex
{
    /// <summary>
    /// Karakter: GORSEL kosucu modeli + gorunmez FIZIK iskeleti (ragdoll).
    /// Hareket klipleri bir mikserde karistirilir; bomba tasinirken kollar, eller ve
    /// parmaklar bombanin tutamaclarina uzanir.
    /// </summary>
    public class CharacterRig : MonoBehaviour
    {
        /// <summary>Omuz ve kalca hattinin ileri yone gore acisi (hata ayiklama).</summary>
        public string DbgYon
        {
            get
            {
                // The two Cross products give a horizontal vector perpendicular to each bone pair;
                // with the right shoulder at +x of the left, Cross(+x, up) is +z, so a body
                // squarely facing +z reads 0 degrees.
                var omuzL = anim.GetBoneTransform(HumanBodyBones.LeftUpperArm);
                var omuzR = anim.GetBoneTransform(HumanBodyBones.RightUpperArm);
                var kalcaL = anim.GetBoneTransform(HumanBodyBones.LeftUpperLeg);
                var kalcaR = anim.GetBoneTransform(HumanBodyBones.RightUpperLeg);
                Vector3 on = Vector3.ProjectOnPlane(transform.parent ? transform.parent.forward : transform.forward, Vector3.up);
                Vector3 omuzYon = Vector3.Cross(omuzR.position - omuzL.position, Vector3.up);
                Vector3 kalcaYon = Vector3.Cross(kalcaR.position - kalcaL.position, Vector3.up);
                return $"omuz={Vector3.SignedAngle(on, omuzYon, Vector3.up):0} kalca={Vector3.SignedAngle(on, kalcaYon, Vector3.up):0} " +
                       $"kalkisT={kalkisT:0.00} kalkA={agirlik[(int)K.Kalk]:0.00}";
            }
        }

        /// <summary>Elin geri cekilmesi, bombaya yaklasmasi ve kol olcegi (hata ayiklama).</summary>
        public string DbgC4 => $"geri={c4Geri:0.00} yaklas={yaklas:0.00} kol={kolOlcekAnlik:0.00} kafa={(Kafa ? Kafa.position.y.ToString("0.00") : "-")}";

        /// <summary>Ragdoll bitince kemiklerin bag pozuna gore en buyuk KAYMA miktari (m).</summary>
        public float SonKayma { get; private set; }
        /// <summary>
        /// Both are written by LateUpdate while the bomb is held: DbgBoy is the right arm's segment
        /// length and SonAsim is the largest overreach of either shoulder past 92% of its arm.
        /// </summary>
        public float DbgBoy, SonAsim;
        /// <summary>
        /// Right shoulder and right handle positions in the root's local space, written by the
        /// bomb-reach loop in LateUpdate.
        /// </summary>
        public Vector3 DbgOmuz, DbgHedef;
        /// <summary>Kafanin boyu icin olcek katsayisi.</summary>
        public float KafaOlcegi = 1f;

        /// <summary>
        /// These bone references are set once in Olustur and never reassigned.
        /// </summary>
        public Transform Kalca { get; private set; }
        public Transform Govde { get; private set; }   // belin ustundeki kemik (Chest/Spine)
        public Transform Kafa { get; private set; }
        /// <summary>
        /// Child of the root with the root's axes, not the model's; LateUpdate places it in world
        /// space every frame, so the local position given at creation only lasts until the first
        /// frame.
        /// </summary>
        public Transform ElNoktasi { get; private set; }
        /// <summary>
        /// True from the first RagdollAc until Kalk or RagdollKapat.
        /// </summary>
        public bool Ragdoll { get; private set; }
        /// <summary>
        /// kalkisT is -1 when no get-up is running and counts up from 0 during one.
        /// </summary>
        public bool Kalkiyor => kalkisT >= 0f;

        /// <summary>
        /// One entry per physics bone, holding the transform, the rigidbody and collider added to
        /// it.
        /// </summary>
        class Kemik
        {
            public Transform t;
            public Rigidbody rb;
            public Collider col;
        }
        /// <summary>
        /// Holds only the bones Fizik asked for that exist on the avatar, each at most once because
        /// KemikEkle skips keys already present.
        /// </summary>
        readonly Dictionary<HumanBodyBones, Kemik> k = new Dictionary<HumanBodyBones, Kemik>();
        /// <summary>Fizik iskeletinin tum carpisanlari.</summary>
        public readonly List<Collider> Carpismalar = new List<Collider>();

        Animator anim;
        Transform kok;
        /// <summary>
        /// tumKemikler, anlik and bagKonum are index-aligned; the list includes the model root
        /// itself, which FizikAyarla skips.
        /// </summary>
        Transform[] tumKemikler;
        /// <summary>
        /// World rotations captured at the moment of a get-up, used as the blend source in
        /// LateUpdate.
        /// </summary>
        Quaternion[] anlik;
        /// <summary>
        /// Local positions recorded after the graph's first evaluation; FizikAyarla writes them
        /// back when a ragdoll ends.
        /// </summary>
        Vector3[] bagKonum;
        Vector3 kafaTemel = Vector3.one;
        /// <summary>
        /// Vector3.zero marks "not yet initialised", and LateUpdate then starts the easing from
        /// kafaTemel.
        /// </summary>
        Vector3 kafaAnlik;
        /// <summary>
        /// Zero is the uninitialised sentinel checked in LateUpdate before smoothing.
        /// </summary>
        Vector3 omuzOrt;
        /// <summary>
        /// Seconds left of the ragdoll-to-animation blend; Kalk sets it to 0.3.
        /// </summary>
        float karisim;
        float kalcaSapma;
        /// <summary>
        /// Weight from 0 to 1 of the arm reach and grip, moved at 5 per second in LateUpdate.
        /// </summary>
        float bombaA;
        float c4Geri;
        float yaklas;
        /// <summary>
        /// A non-positive kafaYort means no sample yet, so the first frame copies the raw head
        /// values.
        /// </summary>
        float kafaYort, kafaZort;
        float kolOlcekAnlik = 1f;
        /// <summary>
        /// Static cache shared by every instance, filled on the first Klip call.
        /// </summary>
        static Dictionary<string, AnimationClip> klipler;

        public static CharacterRig Kur(Transform model, Color a, Color r, Color b) // renklerin hicbiri kullanilmiyor
        {
            // Everything is built inside this call, so the returned rig is usable at once.
            var rig = model.gameObject.AddComponent<CharacterRig>();
            rig.Olustur();
            return rig;
        }

        void Olustur()
        {
            kok = transform;
            // The prefab is instantiated under this transform; the 180-degree yaw below belongs to
            // the child only, so the root keeps its own axes.
            var obj = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Model/kosucu"), transform);
            obj.name = "Kosucu";
            obj.transform.localPosition = Vector3.zero;
            // Oynanis kodu Vector3.forward'u ileri sanir — model oyunun "ileri"sine dondurulur.
            obj.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
            obj.transform.localScale = Vector3.one;

            const int FIZIK_K = 2; // Ignore Raycast
            // Every object in the model, bone colliders included, goes on this layer, so the
            // ground ray in Kalk, which uses Physics.DefaultRaycastLayers, does not hit the rig's
            // own bones.
            foreach (var t in obj.GetComponentsInChildren<Transform>(true)) t.gameObject.layer = FIZIK_K;

            // Tum Renderer'lar Kosucu malzemesiyle boyanir.
            var rendererlar = obj.GetComponentsInChildren<Renderer>();
            var mat = Resources.Load<Material>("Malzeme/Kosucu");
            // The sharedMaterials getter returns a copy of the array, so each slot is replaced in
            // the copy and the whole array is assigned back.
            if (mat) foreach (var rn in rendererlar)
            {
                var dizi = rn.sharedMaterials;
                for (int i = 0; i < dizi.Length; i++) dizi[i] = mat;
                rn.sharedMaterials = dizi;
            }
            foreach (var rn in rendererlar)
            {
                rn.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
                // Kapsama alaninin disinda donmesin.
                if (rn is SkinnedMeshRenderer sk) { sk.updateWhenOffscreen = true; sk.quality = SkinQuality.Bone4; }
            }

            anim = obj.GetComponent<Animator>();
            if (!anim) anim = obj.AddComponent<Animator>();
            // Clip root motion must not move the model; position comes from whatever moves the
            // root.
            anim.applyRootMotion = false;
            anim.cullingMode = AnimatorCullingMode.AlwaysAnimate;   // kapsama alanindan cikinca poz donmasin

            Kalca = anim.GetBoneTransform(HumanBodyBones.Hips);
            Govde = anim.GetBoneTransform(HumanBodyBones.Chest);
            if (Govde == null) Govde = anim.GetBoneTransform(HumanBodyBones.Spine);
            Kafa = anim.GetBoneTransform(HumanBodyBones.Head);
            // Captured before any rescale, so later head scaling is relative to the prefab's own
            // head scale.
            kafaTemel = Kafa.localScale;

            // Model boyu yaklasik 1.8 m'ye olceklenir.
            float boy = Kafa.position.y - obj.transform.position.y + 0.12f;
            if (boy > 0.2f) obj.transform.localScale = Vector3.one * (1.8f / boy);

            Hareketler();
            graf.Evaluate(0f);   // fizigi olcu sifir pozla DEGIL gercek pozla kur
            var el = new GameObject("ElNoktasi").transform;
            el.SetParent(transform, false);
            // 2.05 m up and 0.05 m forward of the root as an initial value.
            el.localPosition = new Vector3(0f, 2.05f, 0.05f);
            ElNoktasi = el;
            Fizik();

            // Collected after Fizik so the arrays cover the final hierarchy;
            // GetComponentsInChildren without true returns active transforms only.
            tumKemikler = obj.GetComponentsInChildren<Transform>();
            anlik = new Quaternion[tumKemikler.Length];
            bagKonum = new Vector3[tumKemikler.Length];
            for (int i = 0; i < tumKemikler.Length; i++) bagKonum[i] = tumKemikler[i].localPosition;
            // Starts kinematic with colliders disabled and the animator and graph running.
            FizikAyarla(false, Vector3.zero);
        }

        // Klipler Resources/Model/Hareket/ altinda ADINA gore aranir.
        static AnimationClip Klip(string ad)
        {
            // On first use every clip under Model/Hareket is loaded once; a name like
            // "X|Jump_Loop" is stored as "Jump_Loop", and a later clip with the same stripped name
            // replaces an earlier one. Unknown names return null.
            if (klipler == null)
            {
                klipler = new Dictionary<string, AnimationClip>();
                // Onizleme artiklari (__preview) atlanir.
                foreach (var c in Resources.LoadAll<AnimationClip>("Model/Hareket"))
                {
                    var n = c.name;
                    int cizgi = n.IndexOf('|');                      // "Iskelet|Klip" adlarinda on ek atilir
                    if (cizgi >= 0) n = n.Substring(cizgi + 1);
                    if (!n.StartsWith("__preview")) klipler[n] = c;
                }
            }
            return klipler.TryGetValue(ad, out var klip) ? klip : null;
        }

        AnimationMixerPlayable mikser;
        PlayableGraph graf;
        /// <summary>
        /// One clip playable per K slot, indexed by (int)K.
        /// </summary>
        readonly AnimationClipPlayable[] klip = new AnimationClipPlayable[8];
        /// <summary>
        /// agirlik holds the smoothed weights actually used, hedefA the targets they ease toward;
        /// both are indexed by K.
        /// </summary>
        readonly float[] agirlik = new float[8], hedefA = new float[8];
        /// <summary>
        /// kalkisT and inisT use -1 for inactive; kalkisSure is set per get-up by Kalk.
        /// </summary>
        float kalkisT = -1f, kalkisSure = 1f, inisT = -1f;

        void Hareketler()
        {
            graf = PlayableGraph.Create("Kosucu");
            // GameTime mode advances with the scaled frame time, so the clips freeze when
            // Time.timeScale is zero.
            graf.SetTimeUpdateMode(DirectorUpdateMode.GameTime);
            mikser = AnimationMixerPlayable.Create(graf, 8);
            // Sira <see cref="K"/> ile ayni.
            string[] adlar = { "Idle_Loop", "Jog_Fwd_Loop", "Sprint_Loop", "Jump_Loop", "Slide_Loop",
                               "LayToIdle", "Jump_Land", "Dance_Loop" };
            for (int i = 0; i < 8; i++)
            {
                var c = Klip(adlar[i]);
                // A missing clip is replaced by Idle_Loop with a warning, so all eight mixer
                // inputs stay connected.
                if (c == null) { Debug.LogWarning("Hareket yok: " + adlar[i]); c = Klip("Idle_Loop"); }
                klip[i] = AnimationClipPlayable.Create(graf, c);
                // Foot IK is enabled on every clip.
                klip[i].SetApplyFootIK(true);
                graf.Connect(klip[i], 0, mikser, i);
            }
            var cikis = AnimationPlayableOutput.Create(graf, "cikis", anim);
            cikis.SetSourcePlayable(mikser);
            // Only the idle slot starts at weight 1, so the first evaluation in Olustur samples
            // the idle pose.
            agirlik[(int)K.Dur] = hedefA[(int)K.Dur] = 1f;
            Agirliklar();
            graf.Play();
        }

        /// <summary>
        /// A PlayableGraph is not garbage-collected, so it is destroyed here together with the
        /// component.
        /// </summary>
        void OnDestroy() { if (graf.IsValid()) graf.Destroy(); }

        void Fizik()
        {
            // The eleven masses sum to 64 kg; the torso body sits on Chest, or on Spine when no
            // Chest bone exists.
            KemikEkle(HumanBodyBones.Hips, 11, Govdesel(0.14f, 0.34f, 0.04f));
            // Chooses the same bone Govde resolved to, so exactly one torso body exists; GovdeRb
            // reads it back the same way.
            KemikEkle(anim.GetBoneTransform(HumanBodyBones.Spine) == Govde
                      ? HumanBodyBones.Spine : HumanBodyBones.Chest, 16, Govdesel(0.15f, 0.40f, 0.12f));
            KemikEkle(HumanBodyBones.Head, 5, Kure(0.12f));
            KemikEkle(HumanBodyBones.LeftUpperArm, 2.5f, Uzun(0.055f));
            KemikEkle(HumanBodyBones.RightUpperArm, 2.5f, Uzun(0.055f));
            KemikEkle(HumanBodyBones.LeftLowerArm, 2.0f, Uzun(0.050f));
            KemikEkle(HumanBodyBones.RightLowerArm, 2.0f, Uzun(0.050f));
            KemikEkle(HumanBodyBones.LeftUpperLeg, 7.0f, Uzun(0.080f));
            KemikEkle(HumanBodyBones.RightUpperLeg, 7.0f, Uzun(0.080f));
            KemikEkle(HumanBodyBones.LeftLowerLeg, 4.5f, Uzun(0.065f));
            KemikEkle(HumanBodyBones.RightLowerLeg, 4.5f, Uzun(0.065f));

            // BAGLAR — her kemik hiyerarsideki en yakin fizikli atasina baglanir.
            foreach (var kv in k)
            {
                // Hips is the root body and gets no joint.
                if (kv.Key == HumanBodyBones.Hips) continue;
                Rigidbody baba = null;
                // Walks up the parents until one owns a body: a lower arm attaches to its upper
                // arm, an upper arm to the torso body, the head to the torso.
                for (var p = kv.Value.t.parent; p != null && baba == null; p = p.parent)
                    foreach (var q in k.Values) if (q.t == p) baba = q.rb;
                var jo = kv.Value.t.gameObject.AddComponent<CharacterJoint>();
                jo.connectedBody = baba;
                string kemik = kv.Key.ToString();
                // Limb class comes from the enum name: "LeftLowerLeg" contains Lower and Leg, so
                // it gets twist -5..120 and swing 6; "RightUpperArm" has Arm without Lower and
                // gets twist ±70 with swings 80 and 40; Hips, Spine, Chest and Head fall to the
                // last case.
                bool alt = kemik.Contains("Lower"), kol = kemik.Contains("Arm"), bacak = kemik.Contains("Leg");
                float low, high, s1, s2;
                if (alt && bacak) { low = -5; high = 120; s1 = 6;  s2 = 6;  }
                else if (alt && kol) { low = -120; high = 5; s1 = 8;  s2 = 8;  }
                else if (kol) { low = -70; high = 70; s1 = 80; s2 = 40; }
                else if (bacak) { low = -60; high = 60; s1 = 40; s2 = 20; }
                else { low = -30; high = 30; s1 = 30; s2 = 25; }   // GOVDE/kafa
                jo.lowTwistLimit = new SoftJointLimit { limit = low };
                jo.highTwistLimit = new SoftJointLimit { limit = high };
                jo.swing1Limit = new SoftJointLimit { limit = s1 };
                jo.swing2Limit = new SoftJointLimit { limit = s2 };
                // Projection moves a body back when the joint's error passes 0.05 m or 15 degrees,
                // which stops chains from visibly stretching apart.
                jo.enableProjection = true;
                jo.projectionDistance = 0.05f; jo.projectionAngle = 15f;
                jo.enablePreprocessing = false;
            }
        }

        /// <summary>Vektorun en buyuk bileseninin ekseni (0=x, 1=y, 2=z).</summary>
        static int Eksen(Vector3 v)
        {
            // Ties favour the later axis: (0.5, 0.5, 0.1) gives 1, and (0.1, -0.5, 0.2) gives 1
            // because signs are dropped.
            var a = new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z));
            return a.x > a.y && a.x > a.z ? 0 : (a.y > a.z ? 1 : 2);
        }

        /// <summary>
        /// Returns a factory applied to the bone in KemikEkle. Collider sizes are in the bone's
        /// local units, so world sizes are divided by lossyScale.x; a 0.055 m radius on a bone
        /// scaled 1.11 becomes about 0.0495. Height is segment length plus two radii, so the
        /// capsule extends one radius past each end, and the axis is the dominant axis of the
        /// segment.
        /// </summary>
        Func<Transform, Collider> Uzun(float r) => t =>
        {
            // Kapsul kemikten ilk cocuguna uzanir; cocuk yoksa asagi dogru 0.3 m.
            var cocuk = t.childCount > 0 ? t.GetChild(0) : null;
            float olcek = t.lossyScale.x;
            // InverseTransformDirection ignores scale, so the 0.3 m is divided by the scale to
            // stay 0.3 m in world space.
            Vector3 yon = cocuk ? cocuk.localPosition : t.InverseTransformDirection(Vector3.down) * (0.3f / olcek);
            float boy = yon.magnitude;
            var c = t.gameObject.AddComponent<CapsuleCollider>();
            c.radius = r / olcek;
            c.height = boy + 2f * r / olcek;
            c.center = yon * 0.5f;
            c.direction = Eksen(yon);
            return c;
        };

        /// <summary>
        /// A capsule lying across the body along the root's right axis, pushed yukari metres up the
        /// root's up axis from the bone.
        /// </summary>
        Func<Transform, Collider> Govdesel(float r, float en, float yukari) => t =>
        {
            float olcek = t.lossyScale.x;
            var c = t.gameObject.AddComponent<CapsuleCollider>();
            c.radius = r / olcek;
            c.height = en / olcek;   // ENINE
            c.direction = Eksen(t.InverseTransformDirection(kok.right));
            c.center = t.InverseTransformDirection(kok.up) * (yukari / olcek);
            return c;
        };

        /// <summary>
        /// Sphere centred 0.09 m above the head bone along the root's up axis.
        /// </summary>
        Func<Transform, Collider> Kure(float r) => t =>
        {
            float olcek = t.lossyScale.x;
            var c = t.gameObject.AddComponent<SphereCollider>();
            c.radius = r / olcek;
            c.center = t.InverseTransformDirection(kok.up) * (0.09f / olcek);
            return c;
        };

        void KemikEkle(HumanBodyBones hb, float kutle, Func<Transform, Collider> carp)
        {
            var t = anim.GetBoneTransform(hb);
            // Bones absent from the avatar or already registered are skipped, so repeated calls
            // are harmless.
            if (t == null || k.ContainsKey(hb)) return;
            var rb = t.gameObject.AddComponent<Rigidbody>();
            rb.mass = kutle;
            rb.interpolation = RigidbodyInterpolation.Interpolate;
            rb.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
            // Twelve solver iterations instead of Unity's default of six give the jointed chain
            // more passes per physics step.
            rb.solverIterations = 12;
            rb.linearDamping = 0.05f;
            rb.angularDamping = 0.6f;
            var c = carp(t);
            // The new collider is also listed in Carpismalar.
            Carpismalar.Add(c);
            k[hb] = new Kemik { t = t, rb = rb, col = c };
        }

        /// <summary>
        /// Switches every body between kinematic-with-colliders-off and dynamic-with-colliders-on;
        /// on entry all bodies get the same velocity hiz and no spin.
        /// </summary>
        void FizikAyarla(bool ragdoll, Vector3 hiz)
        {
            foreach (var kemik in k.Values)
            {
                kemik.rb.isKinematic = !ragdoll;
                kemik.col.enabled = ragdoll;
                kemik.rb.interpolation = ragdoll ? RigidbodyInterpolation.Interpolate : RigidbodyInterpolation.None;
                if (ragdoll) { kemik.rb.linearVelocity = hiz; kemik.rb.angularVelocity = Vector3.zero; }
            }
            // Ragdoll kapanirken kemikler bag konumlarina geri konur; en buyuk kayma olculur.
            if (!ragdoll && bagKonum != null)
            {
                float kayma = 0f;
                // Hips, like the animator root, is skipped, so its position is never reset.
                var kalcaKemik = anim.GetBoneTransform(HumanBodyBones.Hips);   // kalca serbest kalir
                for (int i = 0; i < tumKemikler.Length; i++)
                {
                    var x = tumKemikler[i];
                    if (x == null || x == anim.transform || x == kalcaKemik) continue;
                    // Local offset is converted to metres through the parent's scale; a 0.02 local
                    // offset under a parent scaled 1.11 counts as about 0.022 m.
                    kayma = Mathf.Max(kayma, (x.localPosition - bagKonum[i]).magnitude * x.parent.lossyScale.x);
                    x.localPosition = bagKonum[i];
                }
                SonKayma = kayma;
            }
            // The animator is disabled while ragdolled, and the graph stopped, so the clips do not
            // overwrite the simulated bones.
            anim.enabled = !ragdoll;
            if (ragdoll) graf.Stop(); else graf.Play();
        }

        /// <summary>
        /// Per-joint curl angles that Kavra accumulates along a finger: 8 degrees at proximal, 36
        /// at intermediate, 68 at distal.
        /// </summary>
        static readonly float[] KIVRIM = { 8f, 28f, 32f };
        /// <summary>
        /// Three bones per finger in proximal, intermediate, distal order; Kavra depends on this
        /// grouping through p % 3.
        /// </summary>
        static readonly HumanBodyBones[] SOL_PARMAK =
        {
            HumanBodyBones.LeftIndexProximal, HumanBodyBones.LeftIndexIntermediate, HumanBodyBones.LeftIndexDistal,
            HumanBodyBones.LeftMiddleProximal, HumanBodyBones.LeftMiddleIntermediate, HumanBodyBones.LeftMiddleDistal,
            HumanBodyBones.LeftRingProximal, HumanBodyBones.LeftRingIntermediate, HumanBodyBones.LeftRingDistal,
            HumanBodyBones.LeftLittleProximal, HumanBodyBones.LeftLittleIntermediate, HumanBodyBones.LeftLittleDistal,
        };
        static readonly HumanBodyBones[] SAG_PARMAK =
        {
            HumanBodyBones.RightIndexProximal, HumanBodyBones.RightIndexIntermediate, HumanBodyBones.RightIndexDistal,
            HumanBodyBones.RightMiddleProximal, HumanBodyBones.RightMiddleIntermediate, HumanBodyBones.RightMiddleDistal,
            HumanBodyBones.RightRingProximal, HumanBodyBones.RightRingIntermediate, HumanBodyBones.RightRingDistal,
            HumanBodyBones.RightLittleProximal, HumanBodyBones.RightLittleIntermediate, HumanBodyBones.RightLittleDistal,
        };

        Rigidbody Rb(HumanBodyBones h) => k.TryGetValue(h, out var x) ? x.rb : null;
        /// <summary>
        /// Mirrors the torso choice made in Fizik: Chest when present, otherwise Spine.
        /// </summary>
        public Rigidbody GovdeRb => k.TryGetValue(HumanBodyBones.Chest, out var s) ? s.rb : k[HumanBodyBones.Spine].rb;
        public float BombaAgirlik => bombaA;
        public Vector3 KalcaHizi => Rb(HumanBodyBones.Hips).linearVelocity;

        public void RagdollAc(Vector3 hiz, Vector3 darbe)
        {
            // Only the first call switches state; later calls while ragdolled only add impulses.
            if (!Ragdoll)
            {
                Ragdoll = true;
                // Clearing karisim stops LateUpdate from blending toward a stale saved pose.
                kalkisT = -1f; karisim = 0f;     // kalkisin ortasinda vurulunca
                FizikAyarla(true, hiz);
                var bas = Rb(HumanBodyBones.Head);
                // Random head spin scaled by impact size; a darbe of magnitude 20 gives a torque
                // impulse of 1.
                if (bas) bas.AddTorque(UnityEngine.Random.onUnitSphere * darbe.magnitude * 0.05f, ForceMode.Impulse);
            }
            // Impulse is split 60/40 between torso and hips; a darbe of 20 gives 12 and 8.
            GovdeRb.AddForce(darbe * 0.6f, ForceMode.Impulse);
            Rb(HumanBodyBones.Hips).AddForce(darbe * 0.4f, ForceMode.Impulse);
        }

        /// <summary>
        /// Ragdoll'dan kalkis: kok kalcanin altindaki zemine konur, model yuzun tersine dondurulur
        /// ve LayToIdle ragdoll pozundan karisarak oynar.
        /// </summary>
        public void Kalk(Transform kokT, Transform model)
        {
            if (!Ragdoll) return;
            // Zemin kalcanin altinda aranir (Ignore Raycast katmani haric).
            Vector3 kalcaD = Kalca.position;
            // The ray starts 0.5 m above the hips and reaches 4 m, so it finds ground up to 3.5 m
            // below them; with no hit the ground is assumed 0.9 m below.
            float zeminY = kalcaD.y - 0.9f;
            if (Physics.Raycast(kalcaD + Vector3.up * 0.5f, Vector3.down, out var zemin, 4f, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore))
                zeminY = zemin.point.y;
            Vector3 bakis = Vector3.ProjectOnPlane(Kafa.position - Kalca.position, Vector3.up);
            // When the head is less than 0.1 m horizontally from the hips, the current forward is
            // used, which turns the model to face opposite its current forward.
            if (bakis.sqrMagnitude < 0.01f) bakis = model.forward;

            // Ragdoll pozu saklanir; kalkis ondan karisarak baslar.
            for (int i = 0; i < tumKemikler.Length; i++) anlik[i] = tumKemikler[i].rotation;
            var konum = new Vector3[tumKemikler.Length];
            for (int i = 0; i < tumKemikler.Length; i++) konum[i] = tumKemikler[i].position;
            FizikAyarla(false, Vector3.zero);
            Ragdoll = false;
            kokT.position = new Vector3(kalcaD.x, zeminY, kalcaD.z);
            model.rotation = Quaternion.LookRotation(-bakis.normalized, Vector3.up);
            var clip = Klip("LayToIdle");
            // The get-up lasts the clip's length capped at 1.8 s, or 1 s when the clip is missing.
            kalkisSure = clip ? Mathf.Min(1.8f, clip.length) : 1f;
            klip[(int)K.Kalk].SetTime(0);
            kalkisT = 0f;
            karisim = 0.3f;
            Hedefle(K.Kalk);
            // Weights jump straight to the targets with no cross-fade, so the get-up clip has full
            // weight at once and the 0.3 s karisim blend alone smooths the change.
            for (int i = 0; i < agirlik.Length; i++) agirlik[i] = hedefA[i];
            Agirliklar();
        }

        public void RagdollKapat()   // animasyonlar devam eder, fizik durur
        {
            // Unlike Kalk this neither moves the root nor starts the get-up clip; the pose returns
            // to the current mixer weights.
            if (!Ragdoll) return;
            FizikAyarla(false, Vector3.zero);
            Ragdoll = false;
            kalkisT = -1f; karisim = 0f;
        }

        /// <summary>Kalkisi ve karisimi birakip karakteri dogrudan durus pozuna oturtur.</summary>
        public void PozaOturt()
        {
            // Targets and weights are set to idle at once, skipping the smoothing in Canlandir;
            // Ragdoll is not changed.
            kalkisT = -1f;
            karisim = 0f;
            Hedefle(K.Dur);
            for (int i = 0; i < agirlik.Length; i++) agirlik[i] = hedefA[i];
            Agirliklar();
        }

        /// <summary>
        /// Makes the targets one-hot on slot x.
        /// </summary>
        void Hedefle(K x) { for (int i = 0; i < hedefA.Length; i++) hedefA[i] = 0f; hedefA[(int)x] = 1f; }
        void Agirliklar()
        {
            // Weights are divided by their sum before reaching the mixer: Dur 0.3 and Jog 0.3
            // become 0.5 each; a sum under 1e-4 falls back to full idle.
            float t = 0f;
            foreach (var a in agirlik) t += a;
            for (int i = 0; i < agirlik.Length; i++)
                mikser.SetInputWeight(i, t > 1e-4f ? agirlik[i] / t : (i == 0 ? 1f : 0f));
        }

        /// <summary>
        /// Landing overlay length in seconds and its peak weight.
        /// </summary>
        const float INIS_SONU = 0.35f;
        const float INIS_TAVAN = 0.85f;

        /// <summary>
        /// Mikserdeki kliplerin agirliklarini her kare gunceller.
        ///   hiz01 (0-1): durus / yavas kosu / hizli kosu karisimi.
        ///   Ragdoll acikken kemiklere dokunulmaz.
        /// </summary>
        private bool sonYerde = true;
        /// <summary>
        /// sonBomba is written before the ragdoll early return so LateUpdate always sees the latest
        /// value; sonYerde holds last frame's grounded state for takeoff detection.
        /// </summary>
        private bool sonBomba = false;
        /// <summary>
        /// Each call either keeps the get-up clip or rebuilds the targets from slide, air and
        /// ground speed, with dance as an override; then it locks jog phase to sprint, eases the
        /// weights, lays the landing clip on top and pushes the normalised weights.
        /// </summary>
        public void Canlandir(float hiz01, float faz, bool yerde, bool kayiyor, bool bombaVar, float dikeyHiz, float dt)
        {
            sonBomba = bombaVar;
            if (Ragdoll) return;
            bool kalkis = false;
            if (kalkisT >= 0f)
            {
                // Oyuncu kosmaya baslarsa kalkis erken biter.
                kalkisT += dt;
                // With kalkisSure 1.8 and hiz01 0.5 the get-up ends once kalkisT passes 0.99 s
                // instead of running to 1.8.
                if (kalkisT >= kalkisSure || (hiz01 > 0.3f && kalkisT > kalkisSure * 0.55f))
                { kalkisT = -1f; }
                else { Hedefle(K.Kalk); kalkis = true; }
            }
            if (!kalkis)
            {
            // Targets are rebuilt from zero every frame, so only the branch taken below has
            // weight.
            for (int i = 0; i < hedefA.Length; i++) hedefA[i] = 0f;
            if (kayiyor)
            {
                // Restarts the slide clip only when its smoothed weight is still below 0.05, i.e.
                // the slide has faded out.
                if (hedefA[(int)K.Kay] == 0f && agirlik[(int)K.Kay] < 0.05f) klip[(int)K.Kay].SetTime(0);   // ilk an — bastan baslasin
                hedefA[(int)K.Kay] = 1f;
            }
            else if (!yerde)
            {
                hedefA[(int)K.Havada] = 1f;
            }
            else
            {
                float h = hiz01;
                // h = 0.325 gives Dur 0.5 and Jog 0.5; h = 0.775 gives Jog 0.5 and Kos 0.5; h of
                // 0.95 or more is pure Kos.
                if (h < 0.05f) hedefA[(int)K.Dur] = 1f;
                else if (h < 0.6f) { float t = Mathf.InverseLerp(0.05f, 0.6f, h); hedefA[(int)K.Dur] = 1f - t; hedefA[(int)K.Jog] = t; }
                else { float t = Mathf.InverseLerp(0.6f, 0.95f, h); hedefA[(int)K.Jog] = 1f - t; hedefA[(int)K.Kos] = t; }
                // Klip hizi oyuncunun hizina gore.
                klip[(int)K.Jog].SetSpeed(Mathf.Lerp(0.85f, 1.3f, h));
                klip[(int)K.Kos].SetSpeed(Mathf.Lerp(0.85f, 1.15f, h));
            }
            if (dansT > 0f)
            {
                dansT -= dt;
                // dansT counts down every frame, but dance replaces the targets only while
                // grounded, not sliding and with hiz01 under 0.25.
                if (yerde && !kayiyor && hiz01 < 0.25f) Hedefle(K.Dans);
            }
            // Havalaninca ziplama klibi bastan baslar.
            if (sonYerde && !yerde) klip[(int)K.Havada].SetTime(0);
            // Inside the non-get-up block, so sonYerde keeps its old value during a get-up.
            sonYerde = yerde;
            }
            // Yavas kosu, hizli kosuyla ayni adim fazinda tutulur.
            if (agirlik[(int)K.Jog] > 0.01f && agirlik[(int)K.Kos] > 0.01f)
            {
                float kosBoy = klip[(int)K.Kos].GetAnimationClip().length, jogBoy = klip[(int)K.Jog].GetAnimationClip().length;
                if (kosBoy > 0.01f && jogBoy > 0.01f)
                    klip[(int)K.Jog].SetTime(Mathf.Repeat((float)klip[(int)K.Kos].GetTime() / kosBoy, 1f) * jogBoy);
            }
            // Frame-rate independent easing: at 60 fps alfa is about 0.110 normally and about
            // 0.234 while sliding.
            float alfa = 1f - Mathf.Exp(-(kayiyor ? 16f : 7f) * dt);
            for (int i = 0; i < agirlik.Length; i++) agirlik[i] = Mathf.Lerp(agirlik[i], hedefA[i], alfa);

            // Inis: kisa bir sure inis klibi digerlerinin ustune biner.
            if (inisT >= 0f)
            {
                inisT += dt;
                // The landing overlay is dropped after 0.35 s, or at once when airborne, sliding
                // or getting up.
                if (inisT >= INIS_SONU || !yerde || kayiyor || kalkis) { inisT = -1f; agirlik[(int)K.Inis] = 0f; }
                else
                {
                    // A half-sine bump: at inisT 0.175 s it peaks at 0.85 × inisGuc, and with
                    // inisGuc 1 every other weight is scaled by 0.15.
                    float w = Mathf.Sin(inisT / INIS_SONU * Mathf.PI) * INIS_TAVAN * inisGuc;
                    for (int i = 0; i < agirlik.Length; i++) if (i != (int)K.Inis) agirlik[i] *= 1f - w;
                    agirlik[(int)K.Inis] = w;
                }
            }
            Agirliklar();
        }

        float dansT;          // kalan dans suresi
        float inisGuc;        // inisin gucu (0-1)

        /// <summary>Dans klibini bastan baslatir.</summary>
        public void Dans(float sure)
        {
            // dansT is consumed only by Canlandir, which decides each frame whether dance takes
            // over.
            dansT = sure;
            klip[(int)K.Dans].SetTime(0);
        }

        /// <summary>Havadan iniste inis klibini bastan baslatir.</summary>
        public void Inis(float guc)
        {
            // Ignored while ragdolled; guc is clamped to 0..1.
            if (Ragdoll) return;
            inisT = 0f;
            inisGuc = Mathf.Clamp01(guc);
            klip[(int)K.Inis].SetTime(0);
        }

        public Transform KokT => kok;

        /// <summary>Ellerin bomba tutamaclarina en buyuk uzakligi; bomba elde degilse -1.</summary>
        public float ElHatasi()
        {
            // Returns -1 unless BombController.I is set with Elde true and a Govde; with both hand
            // bones missing it returns 0.
            if (BombController.I == null || !BombController.I.Elde || BombController.I.Govde == null) return -1f;
            var b = BombController.I.Govde;
            float h = 0f;
            // Grip direction in the bomb's frame, 0.75 forward and 0.66 down normalised;
            // LateUpdate and Kavra use the same vector.
            Vector3 parmak = (b.forward * 0.75f - b.up * 0.66f).normalized;
            for (int i = -1; i <= 1; i += 2)
            {
                var elK = anim.GetBoneTransform(i < 0 ? HumanBodyBones.LeftHand : HumanBodyBones.RightHand);
                if (!elK) continue;
                // Handle in bomb local space at ±0.262 on x, moved 0.07 m back along the grip
                // direction and 0.022 m outward; the same formula appears in LateUpdate.
                Vector3 tutamac = b.TransformPoint(new Vector3(0.262f * i, -0.0120f, -0.0200f))
                                  - parmak * 0.070f + b.right * (i * 0.022f);
                h = Mathf.Max(h, Vector3.Distance(elK.position, tutamac));
            }
            return h;
        }

        /// <summary>
        /// Runs after the animation update, so these edits override the sampled pose: head scale,
        /// arm scale, the ElNoktasi placement and obstacle pull-back, bomb reach; then, outside
        /// ragdoll, hip yaw, the get-up blend, and arm reach and grip.
        /// </summary>
        void LateUpdate()
        {
            bool birinci = ThirdPersonCamera.FpsAktif && !Ragdoll;
            bool geride = !Ragdoll && ThirdPersonCamera.FpsKarisim > 0.05f;
            // Eases the head scale toward kafaTemel × KafaOlcegi at rate 6 per second; a zero
            // value starts the easing from kafaTemel.
            kafaAnlik = Vector3.Lerp(kafaAnlik == Vector3.zero ? kafaTemel : kafaAnlik,
                                     kafaTemel * KafaOlcegi, 1f - Mathf.Exp(-6f * Time.deltaTime));
            // Birinci sahista kafa gizlenir.
            Kafa.localScale = geride ? kafaTemel * 0.001f : kafaAnlik;
            // Floor keeps the exponential rates finite at a zero frame time.
            float dt = Mathf.Max(Time.deltaTime, 1e-4f);
            if (Ragdoll) kolOlcekAnlik = 1f;

            // Ust kol olceklenir, el tersine olceklenir (el boyu degismesin).
            float s = kolOlcekAnlik;
            // The hand is a descendant of the upper arm, so scaling the hand by 1/s cancels the
            // upper arm's s; this reapplies last frame's scale before the bones are measured
            // below.
            foreach (var h in new[] { HumanBodyBones.LeftUpperArm, HumanBodyBones.RightUpperArm })
            { var x = anim.GetBoneTransform(h); if (x) x.localScale = Vector3.one * s; }
            foreach (var h in new[] { HumanBodyBones.LeftHand, HumanBodyBones.RightHand })
            { var x = anim.GetBoneTransform(h); if (x) x.localScale = Vector3.one / s; }

            // Kafanin koke gore yuksekligi ve onu yumusatilir.
            float kafaY = Vector3.Dot(Kafa.position - kok.position, kok.up);
            float kafaZ = Vector3.Dot(Kafa.position - kok.position, kok.forward);
            if (kafaYort <= 0f) { kafaYort = kafaY; kafaZort = kafaZ; }
            // Smoothing rate rises from 3 to 18 per second as the gap grows from 0.04 to 0.15 m; a
            // 0.095 m gap gives 10.5, so small bobbing is damped while large drops are followed
            // quickly.
            kafaYort = Mathf.Lerp(kafaYort, kafaY,
                1f - Mathf.Exp(-Mathf.Lerp(3f, 18f, Mathf.InverseLerp(0.04f, 0.15f, Mathf.Abs(kafaY - kafaYort))) * dt));
            kafaZort = Mathf.Lerp(kafaZort, kafaZ, 1f - Mathf.Exp(-3f * dt));

            var omuzL = anim.GetBoneTransform(HumanBodyBones.LeftUpperArm);
            var omuzR = anim.GetBoneTransform(HumanBodyBones.RightUpperArm);
            // Without both shoulder bones the midpoint is taken 0.28 m below the head.
            Vector3 omuzG = (omuzL && omuzR)
                            ? kok.InverseTransformPoint((omuzL.position + omuzR.position) * 0.5f)   // iki omzun ortasi
                            : new Vector3(0f, kafaY - 0.28f, kafaZ);
            if (omuzOrt == Vector3.zero) omuzOrt = omuzG;
            omuzOrt = Vector3.Lerp(omuzOrt, omuzG, 1f - Mathf.Exp(-Mathf.Lerp(3f, 18f, Mathf.InverseLerp(0.04f, 0.15f, (omuzG - omuzOrt).magnitude)) * dt));
            // x is dropped, so the point stays on the root's centre line.
            Vector3 omuzD = kok.TransformPoint(new Vector3(0f, omuzOrt.y, omuzOrt.z));

            bool dikey = Ekran.Dikey;
            // Third person: 0.30 m ahead of and 0.27 m below the smoothed shoulders. First person:
            // a fixed height (1.15 m when Ekran.Dikey is true, else 1.24 m) less
            // ThirdPersonCamera.KaymaInis, then 0.72 or 0.62 m along the horizontal forward.
            if (!birinci)
                ElNoktasi.position = omuzD + kok.forward * 0.30f - kok.up * 0.27f;
            else
            {
                Vector3 gozAlt = kok.position + Vector3.up * ((dikey ? 1.15f : 1.24f) - ThirdPersonCamera.KaymaInis);
                Vector3 kafaYon = Vector3.ProjectOnPlane(kok.forward, Vector3.up);
                ElNoktasi.position = gozAlt + kafaYon.normalized * (dikey ? 0.72f : 0.62f);
            }
            ElNoktasi.rotation = kok.rotation;

            // Onde engel varsa el noktasi geri cekilir (oyuncu ve bomba sayilmaz).
            Vector3 isinBas = Kafa.position - kok.up * 0.3f - kok.forward * 0.1f;
            float engel = 0.95f;
            foreach (var rh in Physics.RaycastAll(isinBas, kok.forward, 0.95f, -1, QueryTriggerInteraction.Ignore))
            {
                if (rh.distance < engel && rh.collider.GetComponentInParent<PlayerController>() == null
                    && (BombController.I == null || rh.collider.GetComponentInParent<BombController>() == null))
                    engel = rh.distance;
            }
            // A hit at 0.7 m gives 0.25 m of pull-back; no hit gives 0, and the pull-back never
            // exceeds 0.42 m.
            float geri = Mathf.Clamp(0.95f - engel, 0f, 0.42f);
            c4Geri = Mathf.Lerp(c4Geri, geri, 1f - Mathf.Exp(-14f * Time.deltaTime));
            ElNoktasi.position -= kok.forward * c4Geri;

            if (!Ragdoll && BombController.I != null && BombController.I.Elde && BombController.I.Govde != null)
            {
                // Kol tutamaca yetmiyorsa: birinci sahista kol uzar, ucuncu sahista bomba yaklasir.
                float asim = 0f;
                float oran = 1f;
                var b = BombController.I.Govde;
                for (int i = -1; i <= 1; i += 2)
                {
                    var omuz = anim.GetBoneTransform(i < 0 ? HumanBodyBones.LeftUpperArm : HumanBodyBones.RightUpperArm);
                    var dirsek = anim.GetBoneTransform(i < 0 ? HumanBodyBones.LeftLowerArm : HumanBodyBones.RightLowerArm);
                    var elK = anim.GetBoneTransform(i < 0 ? HumanBodyBones.LeftHand : HumanBodyBones.RightHand);
                    if (omuz && dirsek && elK)
                    {
                        float kolBoy = Vector3.Distance(omuz.position, dirsek.position) + Vector3.Distance(dirsek.position, elK.position);
                        Vector3 yon = (b.forward * 0.75f - b.up * 0.66f).normalized;
                        Vector3 tutamac = b.TransformPoint(new Vector3(0.262f * i, -0.012f, -0.02f))
                                          - yon * 0.07f + b.right * (i * 0.022f);
                        // asim is the largest distance beyond 92% of an arm's length from shoulder
                        // to handle.
                        asim = Mathf.Max(asim, Vector3.Distance(omuz.position, tutamac) - kolBoy * 0.92f);
                        // Measured length is divided by the current scale (floored at 0.5) to get
                        // the unscaled arm; an arm measuring 0.66 at scale 1.1 is 0.6, so a 0.7 m
                        // reach against 0.54 gives oran ≈ 1.30. oran starts at 1, so it is never
                        // below 1.
                        oran = Mathf.Max(oran, Vector3.Distance(omuz.position, tutamac) / (0.9f * kolBoy / Mathf.Max(0.5f, kolOlcekAnlik)));
                        if (i > 0)
                        {
                            DbgOmuz = kok.InverseTransformPoint(omuz.position);
                            DbgHedef = kok.InverseTransformPoint(tutamac);
                            DbgBoy = kolBoy;
                        }
                    }
                }
                SonAsim = asim;
                // Only first person stretches the arms, from 1 up to 1.75 + 1.2 × KaymaInis; third
                // person eases back to 1.
                float hedefOlcek = birinci ? Mathf.Clamp(oran, 1f, 1.75f + ThirdPersonCamera.KaymaInis * 1.2f) : 1f;
                kolOlcekAnlik = Mathf.Lerp(kolOlcekAnlik, hedefOlcek, 1f - Mathf.Exp(-10f * dt));
                foreach (var h in new[] { HumanBodyBones.LeftUpperArm, HumanBodyBones.RightUpperArm })
                { var x = anim.GetBoneTransform(h); if (x) x.localScale = Vector3.one * kolOlcekAnlik; }
                foreach (var h in new[] { HumanBodyBones.LeftHand, HumanBodyBones.RightHand })
                { var x = anim.GetBoneTransform(h); if (x) x.localScale = Vector3.one / kolOlcekAnlik; }
                // Third person moves the point back by 1.15 × overreach, at most 0.35 m; an asim
                // of 0.1 gives 0.115. First person eases it to 0.
                yaklas = Mathf.Lerp(yaklas, birinci ? 0f : Mathf.Clamp(asim * 1.15f, 0f, 0.35f), 1f - Mathf.Exp(-6f * dt));
                ElNoktasi.position -= kok.forward * yaklas;
            }
            else kolOlcekAnlik = 1f;

            // Everything below edits bones, which physics owns during a ragdoll.
            if (Ragdoll) return;

            // Kalca hatti ileri yone dondurulur (kalkis ve kayma disinda).
            var kalcaL = anim.GetBoneTransform(HumanBodyBones.LeftUpperLeg);
            var kalcaR = anim.GetBoneTransform(HumanBodyBones.RightUpperLeg);
            // Full weight only when neither get-up nor slide has weight, and zero while kalkisT
            // runs; a slide weight of 0.3 leaves 0.7.
            float kalcaW = Mathf.Clamp01(1f - agirlik[(int)K.Kalk] - agirlik[(int)K.Kay]) * (kalkisT < 0f ? 1f : 0f);
            if (kalcaL && kalcaR)
            {
                Vector3 kalcaYon = Vector3.Cross(kalcaR.position - kalcaL.position, Vector3.up);
                Vector3 on = Vector3.ProjectOnPlane(kok.forward, Vector3.up);
                float sapma = kalcaYon.sqrMagnitude > 1e-4f && on.sqrMagnitude > 1e-4f ? Vector3.SignedAngle(on, kalcaYon, Vector3.up) : 0f;
                // Offsets beyond 100 degrees are treated as 0 rather than turning the hips around.
                if (Mathf.Abs(sapma) > 100f) sapma = 0f;
                kalcaSapma = Mathf.Lerp(kalcaSapma, sapma, 1f - Mathf.Exp(-10f * dt));
                if (kalcaW > 0.001f)
                    Kalca.rotation = Quaternion.AngleAxis(-kalcaSapma * kalcaW, Vector3.up) * Kalca.rotation;
            }

            // Kalkisin basinda ragdoll pozundan animasyona karisim.
            if (karisim > 0f)
            {
                // w is taken before the decrement and falls from 1 to 0 over 0.3 s; with 0.15 s
                // left each bone lies halfway between the clip pose and the saved ragdoll pose.
                float w = karisim / 0.3f;
                karisim = Mathf.Max(0f, karisim - Time.deltaTime);
                for (int i = 0; i < tumKemikler.Length; i++)
                    tumKemikler[i].rotation = Quaternion.Slerp(tumKemikler[i].rotation, anlik[i], w);
            }

            // Bomba eldeyken kollar tutamaclara uzanir, eller kavrar.
            bombaA = Mathf.MoveTowards(bombaA, sonBomba && kalkisT < 0f ? 1f : 0f, Time.deltaTime * 5f);
            if (bombaA > 0.001f)
            {
                Transform bomba = BombController.I != null && BombController.I.Elde ? BombController.I.Govde : null;
                // Returns before reaching when no bomb is held, even if bombaA has not faded to
                // zero yet.
                if (bomba == null) return;
                Vector3 ust = bomba.up;
                Vector3 parmak = (bomba.forward * 0.75f - bomba.up * 0.66f).normalized;
                // Three passes: each aims both arms at their handles, then shifts ElNoktasi by
                // bombaA × the mean gap between hands and handles, so the next pass starts from a
                // point the arms can reach better.
                for (int tur = 0; tur < 3; tur++)
                {
                    Vector3 fark = Vector3.zero;
                    for (int i = -1; i <= 1; i += 2)
                    {
                        Vector3 dis = bomba.right * i;
                        Vector3 tutamac = bomba.TransformPoint(new Vector3(0.262f * i, -0.012f, -0.02f))
                                          - parmak * 0.07f + dis * 0.022f;
                        bool sol = i < 0;
                        Uzan(sol ? HumanBodyBones.LeftUpperArm : HumanBodyBones.RightUpperArm,
                             sol ? HumanBodyBones.LeftLowerArm : HumanBodyBones.RightLowerArm,
                             sol ? HumanBodyBones.LeftHand : HumanBodyBones.RightHand,
                             tutamac, dis, bombaA);
                        var elK = anim.GetBoneTransform(sol ? HumanBodyBones.LeftHand : HumanBodyBones.RightHand);
                        if (elK) fark += (elK.position - tutamac) * 0.5f;
                    }
                    ElNoktasi.position += fark * bombaA;
                }
                // Grip is applied after the last reach pass so it shapes the hands at their final
                // positions; -bomb.right × i points each hand toward the bomb's centre.
                for (int i = -1; i <= 1; i += 2)
                    Kavra(i < 0, parmak, ust, -bomba.right * i, bombaA);
            }
        }

        /// <summary>
        /// Eli tutamaca gore cevirir: orta parmak <paramref name="parmak"/> yonune, isaret-serce
        /// hatti <paramref name="ust"/> yonune bakar; parmaklar kivrilir, basparmak karsidan kavrar.
        /// </summary>
        void Kavra(bool sol, Vector3 parmak, Vector3 ust, Vector3 iceri, float w)
        {
            // Four steps, each blended by w: aim wrist-to-middle-knuckle along parmak, roll the
            // index-to-little line toward ust, curl the fingers, then aim the thumb.
            var elK = anim.GetBoneTransform(sol ? HumanBodyBones.LeftHand : HumanBodyBones.RightHand);
            var ortaK = anim.GetBoneTransform(sol ? HumanBodyBones.LeftMiddleProximal : HumanBodyBones.RightMiddleProximal);
            if (!elK || !ortaK) return;

            elK.rotation = Quaternion.Slerp(elK.rotation, Quaternion.FromToRotation(ortaK.position - elK.position, parmak) * elK.rotation, w);

            var eliUst = anim.GetBoneTransform(sol ? HumanBodyBones.LeftIndexProximal : HumanBodyBones.RightIndexProximal);
            var eliIc = anim.GetBoneTransform(sol ? HumanBodyBones.LeftLittleProximal : HumanBodyBones.RightLittleProximal);
            if (eliUst && eliIc)
            {
                Vector3 ustNokta = Vector3.ProjectOnPlane(eliUst.position - eliIc.position, parmak);
                Vector3 eliNokta = Vector3.ProjectOnPlane(ust, parmak);
                if (ustNokta.sqrMagnitude > 1e-6f && eliNokta.sqrMagnitude > 1e-6f)
                    elK.rotation = Quaternion.Slerp(elK.rotation, Quaternion.FromToRotation(ustNokta, eliNokta) * elK.rotation, w);
            }

            // Parmaklar eklem eklem kivrilir.
            var parmaklar = sol ? SOL_PARMAK : SAG_PARMAK;
            // Curl axis perpendicular to both the grip direction and the inward vector; each
            // finger bone is rotated so the direction to its first child matches parmak turned by
            // the accumulated angle.
            Vector3 kivrimMerkez = Vector3.Cross(parmak, iceri);
            kivrimMerkez = kivrimMerkez.normalized;
            float kivrimB = 0f;
            for (int p = 0; p < parmaklar.Length; p++)
            {
                // The angle resets at each proximal bone, so every finger curls 8, 36 and 68
                // degrees along its three joints.
                if (p % 3 == 0) kivrimB = 0f;
                kivrimB += KIVRIM[p % 3];
                var pa = anim.GetBoneTransform(parmaklar[p]);
                // Bones without a child or with a zero-length segment have no direction to aim and
                // are skipped.
                if (pa == null || pa.childCount == 0) continue;
                Vector3 gercek = pa.GetChild(0).position - pa.position;
                if (gercek.sqrMagnitude < 1e-8f) continue;
                Vector3 hedef = Quaternion.AngleAxis(kivrimB, kivrimMerkez) * parmak;
                pa.rotation = Quaternion.Slerp(pa.rotation, Quaternion.FromToRotation(gercek, hedef) * pa.rotation, w);
            }

            // Basparmak.
            var basParmak = sol
                ? new[] { HumanBodyBones.LeftThumbProximal, HumanBodyBones.LeftThumbIntermediate, HumanBodyBones.LeftThumbDistal }
                : new[] { HumanBodyBones.RightThumbProximal, HumanBodyBones.RightThumbIntermediate, HumanBodyBones.RightThumbDistal };
            // Thumb target is the grip direction with its ust part removed, weighted 0.8, plus
            // 0.45 inward and 0.10 along ust, normalised; all three thumb bones aim at the same
            // direction.
            Vector3 basParmakYon = Vector3.ProjectOnPlane(parmak, ust);
            basParmakYon = basParmakYon.normalized * 0.8f + iceri * 0.45f + ust * 0.10f;
            var hedefB = basParmakYon.normalized;
            for (int p = 0; p < 3; p++)
            {
                var ba = anim.GetBoneTransform(basParmak[p]);
                if (ba == null || ba.childCount == 0) continue;
                Vector3 gercek = ba.GetChild(0).position - ba.position;
                if (gercek.sqrMagnitude < 1e-8f) continue;
                ba.rotation = Quaternion.Slerp(ba.rotation, Quaternion.FromToRotation(gercek, hedefB) * ba.rotation, w);
            }
        }

        /// <summary>
        /// Iki kemikli uzanma: omuz yerinde kalir, el <paramref name="hedef"/>'e gelir; dirsek
        /// disa ve asagi bakar.
        /// </summary>
        void Uzan(HumanBodyBones ustB, HumanBodyBones altB, HumanBodyBones elB, Vector3 hedef, Vector3 dis, float w)
        {
            var ustK = anim.GetBoneTransform(ustB);
            var altK = anim.GetBoneTransform(altB);
            var elK = anim.GetBoneTransform(elB);
            if (!ustK || !altK || !elK) return;
            // l1 and l2 are measured from the current pose, so any arm scaling applied this frame
            // is included.
            float l1 = Vector3.Distance(ustK.position, altK.position);
            float l2 = Vector3.Distance(altK.position, elK.position);
            Vector3 omuz = ustK.position;
            Vector3 fark = hedef - omuz;
            // Distance is clamped to 0.05 m .. 99.9% of the full arm so the triangle always exists
            // and the cosine stays in range.
            float uzaklik = Mathf.Clamp(fark.magnitude, 0.05f, (l1 + l2) * 0.999f);
            Vector3 yon = fark.normalized;
            // Law of cosines for the shoulder angle: l1 0.3, l2 0.25 and distance 0.4 give cos ≈
            // 0.781, placing the elbow 0.234 m along the reach line and 0.187 m off it.
            float cos = Mathf.Clamp((l1 * l1 + uzaklik * uzaklik - l2 * l2) / (2f * l1 * uzaklik), -1f, 1f);
            // Bend plane leans 0.8 outward and 0.6 down the root's up axis, made perpendicular to
            // the reach line.
            Vector3 dirsekYon = Vector3.ProjectOnPlane(dis * 0.8f - kok.up * 0.6f, yon).normalized;
            Vector3 dirsek = omuz + yon * (l1 * cos) + dirsekYon * (l1 * Mathf.Sqrt(1f - cos * cos));
            // The upper bone is turned first because that moves the lower bone; the lower bone is
            // then aimed from its new position at the clamped target.
            ustK.rotation = Quaternion.Slerp(ustK.rotation, Quaternion.FromToRotation(altK.position - ustK.position, dirsek - omuz) * ustK.rotation, w);
            altK.rotation = Quaternion.Slerp(altK.rotation, Quaternion.FromToRotation(elK.position - altK.position, omuz + yon * uzaklik - altK.position) * altK.rotation, w);
        }

        /// <summary>
        /// Values must match the order of the clip names in Hareketler and the size-8 arrays.
        /// </summary>
        enum K
        {
            Dur = 0,
            Jog = 1,
            Kos = 2,
            Havada = 3,
            Kay = 4,
            Kalk = 5,
            Inis = 6,
            Dans = 7,
            /// <summary>
            /// Sayi equals the size of the eight-slot arrays and is not a clip slot.
            /// </summary>
            Sayi = 8,
        }
    }
}
