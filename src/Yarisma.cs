/*
 * Obstacle behaviours for a course: a timed laser fence, spiked-ball and log launchers that spawn
 * physics bodies rolling back along the lane, a kill floor, a warning light tied to a Hareket,
 * crumbling tiles, a trampoline and a scrolling belt texture. Each runs on its own from Update or
 * physics callbacks. The launchers keep lists of what they spawned, skip a shot at their cap, and
 * destroy objects that leave the lane. Spawned obstacles carry an Engel with push, lift and stun
 * values. Players are recognised through GetComponentInParent<PlayerController>.
 */
using UnityEngine;

namespace ObneRex
{
    /// <summary>Titreyen ışın çiti: periyodun başında görünür ve tehlikeli, sonra kapanır;
    /// yeniden açılmadan önce titreyerek uyarır.</summary>
    public class Lazer : MonoBehaviour
    {
        /// <summary>
        /// Offset into the cycle as a fraction of the period; lasers with faz 0 and 0.5 are out of
        /// step by half a cycle.
        /// </summary>
        public float faz = 0;
        public float periyot = 2.4f;
        public Renderer isin;
        public Collider tetik;
        public Light isik;
        private Material mat;
        private Color renk;
        /// <summary>
        /// Renderer.material returns this renderer's own material instance, so emission changes
        /// affect only this beam.
        /// </summary>
        private void Start()
        { mat = isin.material; renk = mat.GetColor("_BaseColor"); }
        private void Update()
        {
            // Cycle position in [0, 1). With periyot 2.4, the beam is dangerous from 0 to 1.32 s,
            // dark until 1.968 s, and flickers from 1.968 s to 2.4 s.
            float zaman = Mathf.Repeat(Time.time / periyot + faz, 1);
            bool tehlike = zaman < 0.55f;
            bool uyari = !tehlike && zaman > 0.82f;
            // The trigger is enabled only in the dangerous phase, so the warning flicker cannot
            // hit the player.
            tetik.enabled = tehlike;
            // Brightness is 1 while dangerous. During the warning it jumps between 0.35 and 0.05
            // on the sign of a fast sine, and it is 0 otherwise. At 0 the renderer is turned off.
            float g = tehlike ? 1f : (uyari ? (Mathf.Sin(Time.time * 40) > 0 ? 0.35f : 0.05f) : 0f);
            isin.enabled = g > 0.01f;
            // Thickness on x and z jitters around 0.09 while dangerous and drops to 0.03
            // otherwise; y is kept.
            isin.transform.localScale = new Vector3(
                tehlike ? 0.09f + Mathf.Sin(Time.time * 50) * 0.01f : 0.03f,
                isin.transform.localScale.y,
                tehlike ? 0.09f : 0.03f);
            mat.SetColor("_EmissionColor", renk * 6f * g);
            if (isik) { isik.intensity = 3f * g; }
        }
    }

    /// <summary>Dikenli top atıcı: aralıklarla şerit boyunca geriye yuvarlanan toplar fırlatır.</summary>
    public class TopAtici : MonoBehaviour
    {
        /// <summary>
        /// Starting timer value, so the first shot comes after aralik − faz seconds.
        /// </summary>
        public float faz = 0;
        public float aralik = 2.6f;
        public float hiz = 9f;
        public float bayginlik = 1.2f;
        /// <summary>
        /// Balls spawn at a random sideways offset within ±genislik along the launcher's right
        /// axis.
        /// </summary>
        public float genislik = 3.5f;
        /// <summary>
        /// By default no ball passes this end line, so balls are removed only when destroyed or
        /// fallen below y −20. The value is compared with the ball's local z in the parent's space.
        /// </summary>
        public float bitisZ = float.NegativeInfinity;
        private float t;
        private void Start()
        { t = faz; }
        private void Update()
        {
            t += Time.deltaTime;
            if (t >= aralik) { t = 0; At(); }
            // Iterates backwards so RemoveAt does not skip entries. Dust appears only for balls
            // that reach the end line, not for fallen or expired ones.
            for (int i = toplar.Count - 1; i >= 0; i--)
            {
                if (toplar[i] == null || toplar[i].transform.position.y < -20f || toplar[i].transform.localPosition.z < bitisZ)
                {
                    if (toplar[i])
                    {
                        if (toplar[i].transform.localPosition.z < bitisZ) { Efekt.Toz(toplar[i].transform.position, 1f); }
                        Destroy(toplar[i]);
                    }
                    toplar.RemoveAt(i);
                }
            }
        }
        private void At()
        {
            // At most 4 live balls; at the cap the shot is skipped, but Update has already reset
            // the timer.
            if (toplar.Count >= 4)
            {
                return;
            }
            GameObject g = new GameObject("DikenliTop");
            // Parented to the launcher's parent, keeping world position, so the ball lives in the
            // same space that bitisZ is measured in.
            g.transform.SetParent(transform.parent, true);
            g.transform.position = transform.position + transform.right * Random.Range(-genislik, genislik);
            Rigidbody b = g.AddComponent<Rigidbody>();
            b.mass = 60;
            // Launched along −forward at hiz, spinning about the right axis at the same numeric
            // rate.
            b.linearVelocity = -transform.forward * hiz;
            b.angularVelocity = transform.right * -hiz;
            b.interpolation = RigidbodyInterpolation.Interpolate;
            b.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
            g.AddComponent<SphereCollider>().radius = 0.85f;
            // If a model is found, its colliders are removed so only the sphere collider touches
            // anything. Otherwise a red sphere is built with 14 spikes, each pointed outward along
            // a random direction.
            GameObject model = Malzeme.Model("diken", g.transform, new Vector3(0, -0.9f, 0), 1.8f, null);
            if (model)
            {
                foreach (Collider c in model.GetComponentsInChildren<Collider>())
                {
                    Destroy(c);
                }
            }
            else
            {
                Material m = Malzeme.Al("Top", new Color(0.85f, 0.08f, 0.12f), 0.7f, 0);
                Material dm = Malzeme.Al("Diken", new Color(0.8f, 0.82f, 0.86f), 0.9f, 0.9f);
                Malzeme.Sekil(PrimitiveType.Sphere, "kure", g.transform, Vector3.zero, Vector3.one * 1.7f, m, false);
                for (int i = 0; i < 14; i++)
                {
                    Vector3 d = Random.onUnitSphere;
                    Malzeme.Sekil(PrimitiveType.Cylinder, "diken", g.transform, d * 0.95f, new Vector3(0.12f, 0.25f, 0.12f), dm, false).transform.localRotation = Quaternion.FromToRotation(Vector3.up, d);
                }
            }
            Engel e = g.AddComponent<Engel>();
            e.itme = 10; e.yukari = 6; e.bayginlik = bayginlik;
            toplar.Add(g);
            // Lifetime limit: after 14 s the list entry turns null and Update prunes it.
            Destroy(g, 14);
        }
        private readonly System.Collections.Generic.List<GameObject> toplar = new System.Collections.Generic.List<GameObject>();
    }
    /// <summary>Ölüm zemini: düşen oyuncuyu bildirir.</summary>
    public class Olum : MonoBehaviour
    {
        private void OnTriggerEnter(Collider c)
        {
            // Fires for any collider belonging to a player; without a GameManager.I it does
            // nothing.
            if (c.GetComponentInParent<PlayerController>() != null)
            { if (GameManager.I) { GameManager.I.OyuncuDustu(); } }
        }
    }
    /// <summary>Hareket engellerinin görsel uyarısı.</summary>
    public class UyariIsigi : MonoBehaviour
    {
        public Hareket hareket;
        private Material m;
        private Color r;
        private void Start() { m = GetComponent<Renderer>().material; r = m.GetColor("_BaseColor"); }
        private void Update()
        {
            float d = hareket.Durum;
            // While Durum is above 0.01 the light glows steadily at 4×. Otherwise it blinks at
            // 0.6×, lit when the sine exceeds 0.6, which is about 30% of each 0.52 s cycle.
            m.SetColor("_EmissionColor", r * (d > 0.01f ? 4f : (Mathf.Sin(Time.time * 12) > 0.6f ? 0.6f : 0.15f)));
        }
    }
    /// <summary>Basılınca titreyen, sonra düşen ve bir süre sonra yerine dönen karo.</summary>
    [RequireComponent(typeof(Rigidbody))]
    public class DusenKaro : MonoBehaviour
    {
        public float gecikme = 0.6f;
        public float donus = 4f;
        private Rigidbody rb;
        private Vector3 bas;
        private Quaternion basR;
        // t>=0 titreme, dustu: zaten düşüyor, dusus süresi
        private float t = -1f;
        private float dusus = -1f;
        private bool dustu;
        private void Awake()
        {
            rb = GetComponent<Rigidbody>();
            // The tile stays kinematic until released. Gravity is already on, so it falls as soon
            // as isKinematic turns off.
            rb.isKinematic = true;
            rb.useGravity = true;
            // Rest pose in local space, used for the shake and for the reset.
            bas = transform.localPosition; basR = transform.localRotation;
        }
        private void OnCollisionEnter(Collision c) { Bas(c); }
        /// <summary>
        /// Stay is handled too, so a player already standing on the tile starts it. Bas ignores
        /// repeats while the tile is shaking or has fallen.
        /// </summary>
        private void OnCollisionStay(Collision c) { Bas(c); }
        private void Bas(Collision c)
        {
            if (t >= 0 || dustu) { return; }
            if (c.collider.GetComponentInParent<PlayerController>() == null) { return; }
            t = 0; Ses.Cal("tik", transform.position, 0.5f, 0.8f);
        }
        private void Update()
        {
            // Once donus seconds have passed since the fall, the tile becomes kinematic again,
            // stops, and snaps back to its pose. t = −1 re-arms it.
            if (dustu)
            {
                dusus += Time.deltaTime;
                if (dusus >= donus)
                {
                    dustu = false; t = -1;
                    rb.isKinematic = true; rb.linearVelocity = Vector3.zero;
                    transform.localPosition = bas; transform.localRotation = basR;
                }
                return;
            }
            if (t < 0) { return; }
            t += Time.deltaTime;
            // k ramps from 0 to 1 over gecikme, so the shake grows. With gecikme 0.6 at t 0.3, k
            // is 0.5, giving 0.0175 units of jitter and up to 1 degree of tilt.
            float k = Mathf.Clamp01(t / gecikme);
            transform.localPosition = bas + new Vector3(Mathf.Sin(Time.time * 70), 0, Mathf.Cos(Time.time * 63)) * (0.035f * k);
            transform.localRotation = basR * Quaternion.Euler(Mathf.Sin(Time.time * 55) * 2 * k, 0, Mathf.Cos(Time.time * 47) * 2 * k);
            // Release: physics takes over with a small downward push and a random spin.
            if (t >= gecikme)
            {
                dustu = true; dusus = 0;
                rb.isKinematic = false;
                rb.linearVelocity = Vector3.down * 1.5f;
                rb.angularVelocity = Random.insideUnitSphere * 1.5f;
                Ses.Cal("dusur", transform.position, 0.6f, 0.7f);
            }
        }
    }

    /// <summary>Kütük atıcı: belirli aralıklarla şerit boyunca geriye yuvarlanan kütükler fırlatır.</summary>
    public class KutukAtici : MonoBehaviour
    {
        public float aralik = 2.4f;
        public float hiz = 7;
        public float genislik = 9.4f;
        public float bitisZ =-18;
        public float bayginlik = 0.8f;
        public Material tahta; public Material uc;
        private float t;
        private int sira;
        private readonly System.Collections.Generic.List<Rigidbody> kutukler = new System.Collections.Generic.List<Rigidbody>();
        /// <summary>
        /// The timer starts at 60%, so the first log comes after 0.4·aralik (0.96 s by default).
        /// </summary>
        private void Start() { t = aralik * 0.6f; }
        private void Update()
        {
            t += Time.deltaTime;
            if (t >= aralik) { t = 0; At(); }
            // Backwards loop so removal is safe. A log is removed when null, past bitisZ in local
            // z, or below y −20.
            for (int i = kutukler.Count - 1; i >= 0; i--)
            {
                Rigidbody r = kutukler[i];
                if (r == null) { kutukler.RemoveAt(i); }
                else if (r.transform.localPosition.z < bitisZ || r.position.y < -20f) { Destroy(r.gameObject); kutukler.RemoveAt(i); }
            }
        }
        private void At()
        {
            // At most 5 live logs; at the cap the shot is skipped, but the sequence counter does
            // not advance.
            if (kutukler.Count >= 5)
            {
                return;
            }
            // Her üçüncü kütük tam genişlikte ve ortada; diğerleri yarım genişlikte,
            // rastgele bir yanda.
            bool uzun = (sira % 3 == 2);
            // With sira 0, 1, 2, 3, 4, 5 the logs go short, short, long, short, short, long. A
            // short log with genislik 9.4 is 4.7 long at x ±2.35, so it covers exactly one half of
            // the lane.
            sira++;
            float k = uzun ? genislik : genislik * 0.5f;
            float cap = uzun ? 0.7f : 0.85f;
            float x = uzun ? 0 : ((Random.value < 0.5f ? -1 : 1) * genislik * 0.25f);
            GameObject g = new GameObject("Kutuk");
            g.transform.SetParent(transform.parent, false);
            // Raised by the radius plus a small gap so it starts resting just above the launcher's
            // height.
            g.transform.localPosition = transform.localPosition + new Vector3(x, cap * 0.5f + 0.02f, 0);
            Rigidbody r = g.AddComponent<Rigidbody>();
            r.mass = 80;
            r.interpolation = RigidbodyInterpolation.Interpolate;
            r.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
            // X position and the Y and Z rotations are frozen, so the log stays in its lane and
            // can only roll about X.
            r.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
            CapsuleCollider cc = g.AddComponent<CapsuleCollider>();
            // direction 0 is the X axis. The capsule's height includes its rounded ends, hence k +
            // cap. The cylinder primitive is 2 units tall, so a y scale of k·0.5 makes the trunk k
            // long; it is then turned onto X, with thin end discs at ±k/2.
            cc.direction = 0; cc.radius = cap * 0.5f; cc.height = k + cap;
            Malzeme.Sekil(PrimitiveType.Cylinder, "Govde", g.transform, Vector3.zero, new Vector3(cap, k * 0.5f, cap), tahta, false).transform.localRotation = Quaternion.Euler(0, 0, 90);
            for (int s = -1; s <= 1; s += 2)
            {
                Malzeme.Sekil(PrimitiveType.Cylinder, "Uc", g.transform, new Vector3(s * k * 0.5f, 0, 0), new Vector3(cap * 0.97f, 0.01f, cap * 0.97f), uc, false).transform.localRotation = Quaternion.Euler(0, 0, 90);
            }
            // The motion is backwards in the parent's space. The spin is speed divided by radius
            // so the surface rolls without sliding; hiz 7 with radius 0.35 gives 20 rad/s.
            Vector3 yon = transform.parent ? transform.parent.TransformDirection(Vector3.back) : Vector3.back;
            r.linearVelocity = yon * hiz;
            r.angularVelocity = (transform.parent ? transform.parent.right : Vector3.right) * (-hiz / (cap * 0.5f));
            Engel e = g.AddComponent<Engel>();
            e.itme = 9; e.yukari = 4;
            e.bayginlik = bayginlik;
            kutukler.Add(r);
        }
    }

    /// <summary>Üstüne basan oyuncuyu ileri ve yukarı fırlatan trambolin.</summary>
    public class Trambolin : MonoBehaviour
    {
        public float havaSure = 1.9f;
        public float minIleri = 6.5f;
        public Transform yay;
        private float son;
        private void OnTriggerEnter(Collider c) { Firlat(c); }
        private void OnTriggerStay(Collider c) { Firlat(c); }
        private void Firlat(Collider c)
        {
            // A 0.4 s cooldown covers all colliders, so Enter and Stay events from the same
            // landing launch only once.
            if (Time.time - son < 0.4f) { return; }
            PlayerController p = c.GetComponentInParent<PlayerController>();
            // Stunned players are ignored.
            if (p == null || p.Baygin) { return; }
            son = Time.time;
            p.Firlat(havaSure, transform.forward, minIleri);
            Ses.Cal("boing", p.Merkez, 0.6f, 1);
            // The spring is squashed to 40% height, and Update eases it back.
            if (yay) { yay.localScale = new Vector3(1, 0.4f, 1); }
            if (Stadyum.I) { Stadyum.I.Cosku(0.35f); }
        }
        private void Update()
        {
            // Frame-rate-independent smoothing: each frame closes 1 − e^(−10·dt) of the gap, which
            // is about 15% per frame at 60 fps.
            if (yay) { yay.localScale = Vector3.Lerp(yay.localScale, Vector3.one, 1 - Mathf.Exp(-10 * Time.deltaTime)); }
        }
    }

    /// <summary>Hareketli bant yüzeyi: UV ofsetiyle koşuyormuş hissi.</summary>
    public class BantKaydir : MonoBehaviour
    {
        public float hiz = 3f;
        public float metre = 1;
        private Material m;
        private float o;
        // The belt's material is its own copy (LevelGenerator.Bant), so it goes with the belt.
        private void Start()
        { m = GetComponent<Renderer>().sharedMaterial; }
        private void OnDestroy() { Destroy(m); }
        private void Update()
        {
            // The offset advances hiz/metre per second; hiz 3 with metre 1 scrolls 3 texture units
            // per second along V.
            o += (hiz / metre) * Time.deltaTime;
            if (m) { m.SetTextureOffset("_BaseMap", new Vector2(0, o)); }
        }
    }
}
