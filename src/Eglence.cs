/*
 * Runs the stage show around the player: after a scene loads it creates itself, and every frame it
 * sweeps ten coloured light beams along both sides of the track, launches a firework every few
 * seconds and a crowd wave every 14–22 seconds. Each firework is a coroutine that moves a rising
 * trail, swaps it for a burst and fades a flash light. GameManager calls Checkpoint when a level
 * advances or wins are added. Its WinOldu event, subscribed in Start, plays a 16-rocket finale.
 * Every effect is placed relative to the player's current z.
 */
using System.Collections;
using UnityEngine;

namespace ObneRex
{
    /// <summary>SAHNE EĞLENCESİ: volumetrik sahne ışık huzmeleri + havai fişekler
    /// (roket yükselip patlar) + final konfetisi + checkpoint kutlaması.
    /// Açılışta kendini kurar; GameManager olaylarına abone olur.</summary>
    public class Eglence : MonoBehaviour
    {
        /// <summary>
        /// Singleton set in Awake; Kur checks it so a second instance is not created.
        /// </summary>
        public static Eglence I;
        /// <summary>
        /// Seven colours. Beams pick one by index modulo 7, and fireworks pick two at random, which
        /// may be the same.
        /// </summary>
        static readonly Color[] RENK = {
            new Color(1f, .25f, .35f), new Color(1f, .8f, .15f), new Color(.25f, .9f, .45f),
            new Color(.25f, .6f, 1f), new Color(.85f, .35f, 1f), new Color(1f, .55f, .15f),
            new Color(.3f, 1f, 1f)
        };

        [RuntimeInitializeOnLoadMethod]
        static void Kur() { if (!I) new GameObject("Eglence").AddComponent<Eglence>(); }
        void Awake() { I = this; }

        /// <summary>
        /// Countdowns in seconds to the first firework and the first crowd wave. Update resets each
        /// one to a random interval when it reaches zero.
        /// </summary>
        float fisekT = 3f, dalgaT = 8f;
        Transform huzmeKok;
        LineRenderer[] huzme;
        /// <summary>
        /// Per-beam phase offsets (i × 1.7) so the ten beams sway out of step with each other.
        /// </summary>
        float[] huzmeFaz;
        Material huzmeMat;

        void Start()
        {
            // One material copy is shared by every beam through sharedMaterial.
            huzmeMat = new Material(Malzeme.Parcacik);
            huzmeKok = new GameObject("Huzmeler").transform;
            huzmeKok.SetParent(transform, false);
            huzme = new LineRenderer[10];
            huzmeFaz = new float[huzme.Length];
            for (int i = 0; i < huzme.Length; i++)
            {
                var go = new GameObject("Huzme" + i);
                go.transform.SetParent(huzmeKok, false);
                var lr = go.AddComponent<LineRenderer>();
                lr.sharedMaterial = huzmeMat;
                lr.positionCount = 2;
                lr.useWorldSpace = true;
                // The beams are drawn as billboards facing the camera. Their width grows from 0.9
                // at the base to 9 at the tip, so each one reads as a cone of light.
                lr.alignment = LineAlignment.View;
                lr.textureMode = LineTextureMode.Stretch;
                lr.numCapVertices = 0;
                lr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                lr.receiveShadows = false;
                lr.widthCurve = new AnimationCurve(new Keyframe(0f, .9f), new Keyframe(1f, 9f));
                Color c = RENK[i % RENK.Length];
                var grad = new Gradient();
                // Solid colour along the length, with alpha falling from 0.32 at the base to 0 at
                // the tip, so the beam fades out into the sky.
                grad.SetKeys(new GradientColorKey[] { new GradientColorKey(c, 0), new GradientColorKey(c, 1) },
                    new GradientAlphaKey[] { new GradientAlphaKey(.32f, 0), new GradientAlphaKey(0f, 1) });
                lr.colorGradient = grad;
                huzme[i] = lr;
                huzmeFaz[i] = i * 1.7f;
            }
            // The handler is only attached if GameManager.I already exists when this Start runs.
            // Otherwise the finale never fires.
            if (GameManager.I) GameManager.I.WinOldu += Final;
        }

        void OnDestroy() { if (GameManager.I) GameManager.I.WinOldu -= Final; }

        void Update()
        {
            var pc = PlayerController.I;
            // Beams and fireworks follow the player, so nothing moves until a player exists.
            if (!pc) return;
            float oz = pc.transform.position.z;
            float t = Time.time;

            for (int i = 0; i < huzme.Length; i++)
            {
                // Even beams go on the left (x = −58) and odd beams on the right (+58). i/2 pairs
                // them at one z: oz −20, +6, +32, +58, +84.
                int taraf = i % 2 == 0 ? -1 : 1;
                float z = oz - 20f + (i / 2) * 26f;
                var baz = new Vector3(taraf * 58f, 0f, z);
                float a = t * 0.35f + huzmeFaz[i];
                // Tilts each beam inward toward the track by 0.05 to 0.65 and sways it ±0.45 along
                // z. After normalising, the tip lies 90 units from the base.
                var yon = new Vector3(-taraf * (0.35f + 0.3f * Mathf.Sin(a)),
                    1f, 0.45f * Mathf.Sin(a * 1.3f + i)).normalized;
                huzme[i].SetPosition(0, baz);
                huzme[i].SetPosition(1, baz + yon * 90f);
            }

            fisekT -= Time.deltaTime;
            if (fisekT <= 0f)
            {
                fisekT = Random.Range(2.5f, 5.5f);
                // A random side at |x| 28–52, 25–85 units ahead of the player, rising 22–36 units.
                Fisek(new Vector3((Random.value < .5f ? -1 : 1) * Random.Range(28f, 52f), 0f, oz + Random.Range(25f, 85f)),
                    Random.Range(22f, 36f), 1f);
            }
            dalgaT -= Time.deltaTime;
            // Crowd wave at strength 0.7, used only if a stadium exists. Checkpoints use a
            // full-strength 1.
            if (dalgaT <= 0f) { dalgaT = Random.Range(14f, 22f); if (Stadyum.I) Stadyum.I.Cosku(0.7f); }
        }

        public void Fisek(Vector3 taban, float yukseklik, float olcek = 1f)
        {
            // Each rocket runs as its own coroutine on this component, so several can be in flight
            // at once.
            StartCoroutine(FisekAkis(taban, yukseklik, olcek, RENK[Random.Range(0, RENK.Length)],
                RENK[Random.Range(0, RENK.Length)]));
        }

        IEnumerator FisekAkis(Vector3 taban, float yukseklik, float olcek, Color c, Color c2)
        {
            var roket = Efekt.Sistem("FisekRoket", null, taban, Malzeme.Parcacik, false);
            var m0 = roket.main;
            m0.startLifetime = .5f; m0.startSpeed = 0f; m0.startSize = .35f * olcek;
            m0.startColor = new Color(1f, .85f, .6f);
            // The rocket emits by distance travelled with zero particle speed, so it leaves a
            // trail only while it moves.
            var re = roket.emission; re.rateOverDistance = 6f;
            m0.maxParticles = 200;
            roket.Play();
            float sure = .9f, t0 = 0f;
            // The target is jittered by up to ±3 on x and z so that repeated rockets do not stack
            // in one spot.
            var hedef = taban + Vector3.up * yukseklik + new Vector3(Random.Range(-3f, 3f), 0f, Random.Range(-3f, 3f));
            while (t0 < sure)
            {
                t0 += Time.deltaTime;
                // Ease-out: a = 1 − (1 − t/0.9)². At t = 0.45 the rocket has already covered 75%
                // of the climb.
                float a = 1f - Mathf.Pow(1f - t0 / sure, 2f);
                roket.transform.position = Vector3.Lerp(taban, hedef, a);
                yield return null;
            }
            roket.Stop();
            // The rocket is destroyed one second later, so its 0.5-second trail particles can fade
            // first.
            Destroy(roket.gameObject, 1f);

            var patla = Efekt.Sistem("FisekPatlama", null, hedef, Malzeme.Parcacik, false);
            var m = patla.main;
            m.startLifetime = new ParticleSystem.MinMaxCurve(1.4f, 2.2f);
            m.startSpeed = new ParticleSystem.MinMaxCurve(9f * olcek, 13f * olcek);
            m.startSize = new ParticleSystem.MinMaxCurve(.35f * olcek, .6f * olcek);
            m.gravityModifier = .35f;
            m.maxParticles = 400;
            m.startColor = new ParticleSystem.MinMaxGradient(c, c2);
            var em = patla.emission;
            // Burst size scales with olcek. At 1 it is 140 particles; at the finale's 1.3 it is
            // 182, inside the 400 cap.
            em.SetBursts(new[] { new ParticleSystem.Burst(0f, (short)(140f * olcek)) });
            var sh = patla.shape;
            sh.shapeType = ParticleSystemShapeType.Sphere; sh.radius = .3f;
            var vel = patla.limitVelocityOverLifetime;
            // Limiting velocity to 2 with damping slows the 9–13 launch speed, so the sparks
            // spread and then hang while gravity pulls them down.
            vel.enabled = true; vel.dampen = .06f; vel.limit = 2f;
            var col = patla.colorOverLifetime;
            col.enabled = true;
            var grad = new Gradient();
            grad.SetKeys(new[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) },
                new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, .6f), new GradientAlphaKey(0f, 1f) });
            col.color = new ParticleSystem.MinMaxGradient(grad);
            var tr = patla.trails;
            tr.enabled = true; tr.lifetime = .22f; tr.minVertexDistance = .25f;
            tr.widthOverTrail = new ParticleSystem.MinMaxCurve(1f, AnimationCurve.Linear(0f, 1f, 1f, 0f));
            tr.inheritParticleColor = true;
            tr.dieWithParticles = true;
            var pr = patla.GetComponent<ParticleSystemRenderer>();
            pr.trailMaterial = Malzeme.Parcacik;
            pr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            patla.Play();
            // Three seconds outlasts the longest particle life of 2.2 seconds.
            Destroy(patla.gameObject, 3f);

            // ışık flaşı
            var lg = new GameObject("FisekIsik");
            lg.transform.position = hedef;
            var l = lg.AddComponent<Light>();
            l.color = Color.Lerp(c, Color.white, .3f);
            l.range = 70f * olcek; l.intensity = 40f * olcek;
            l.shadows = LightShadows.None;
            // The flash light dims linearly over 0.6 seconds. At k = 0.3 and olcek 1, intensity is
            // 20.
            for (float k = 0f; k < .6f; k += Time.deltaTime)
            {
                l.intensity = 40f * olcek * (1f - k / .6f);
                yield return null;
            }
            Destroy(lg);
        }

        /// <summary>Checkpoint: iki tarafta piro alevleri, konfeti yağmuru, fişekler.</summary>
        public void Checkpoint(Vector3 konum)
        {
            // Three rows on each side at x ±5.7 give six pyro flames, at z + 2, + 6 and + 10 from
            // the checkpoint.
            for (int d = 0; d < 3; d++)
                for (int taraf = -1; taraf <= 1; taraf += 2)
                {
                    var p = new Vector3(taraf * 5.7f, 0f, konum.z + 2f + d * 4f);
                    var pir = Efekt.PiroAlev(null);
                    if (pir)
                    {
                        pir.transform.position = p;
                        pir.transform.rotation = Quaternion.identity;
                        // Turning off looping makes each flame a one-shot burst, removed after 3
                        // seconds.
                        var m = pir.main; m.loop = false;
                        pir.Play();
                        Destroy(pir.gameObject, 3f);
                    }
                    // Confetti comes only from the middle row, so there is one shower per side.
                    if (d == 1) Efekt.Konfeti(new Vector3(taraf * 5.2f, .6f, konum.z + 6f), 1f);
                }
            // Four rockets alternate sides, 30, 40, 50 and 60 units ahead.
            for (int k = 0; k < 4; k++)
                Fisek(new Vector3((k % 2 == 0 ? -1 : 1) * Random.Range(24f, 40f), 0f, konum.z + 30f + k * 10f),
                    Random.Range(24f, 32f), 1f);
            if (Stadyum.I) Stadyum.I.Cosku(1f);
        }

        void Final()
        {
            var pc = PlayerController.I;
            if (!pc) return;
            // The finale is anchored at the player's z at the moment of the win, so it does not
            // follow later movement.
            StartCoroutine(FinalAkis(pc.transform.position.z));
        }

        IEnumerator FinalAkis(float z)
        {
            // Sixteen larger rockets (scale 1.3), one every 0.22 seconds, about 3.5 seconds in
            // all.
            for (int i = 0; i < 16; i++)
            {
                Fisek(new Vector3((i % 2 == 0 ? -1 : 1) * Random.Range(18f, 50f), 0f, z + Random.Range(15f, 70f)),
                    Random.Range(24f, 40f), 1.3f);
                yield return new WaitForSeconds(.22f);
            }
        }
    }
}
