/*
 * Builds particle effects entirely in code at runtime. Every effect starts from Sistem, which
 * returns a stopped, world-space ParticleSystem with continuous emission off. Each public method
 * then sets modules on it and calls Gec to play it and schedule its destruction. Patlama first
 * tries GercekPatlama, a spritesheet explosion whose materials are loaded lazily from Resources
 * into static fields that PiroAlev also uses. When that succeeds, the fire, smoke and spark layers
 * use fewer, smaller particles. PiroAlev and Kivilcim loop and are returned to the caller, and the
 * short-lived lights fade through IsikSon.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ObneRex
{
    /// <summary>
    /// Runtime'da kod ile efekt uretir — prefab yok, sahnenin bir yerine baglanmaz.
    /// </summary>
    public static class Efekt
    {
        // GERCEK klasik patlama spritesheet'i (8x8 kare, Doku/vfx_*.png).
        static Material benzetim;
        /// <summary>
        /// Both stay null until Benzetim manages to build them. Because the checks below use
        /// Unity's implicit bool, a missing shader or texture makes every later call try the load
        /// again rather than caching the failure.
        /// </summary>
        static Material benzetimDuman;

        // ----- ALT SISTEM FABRIKASI --------------------------------------------
        public static ParticleSystem Sistem(string ad, Transform ust, Vector3 konum, Material mat, bool dongu)
        {
            // If ust is given, the object is parented with worldPositionStays false, so konum is
            // an offset from the parent. Without a parent, localPosition is the world position.
            GameObject g = new GameObject(ad);
            if (ust) g.transform.SetParent(ust, false);
            g.transform.localPosition = konum;

            ParticleSystem ps = g.AddComponent<ParticleSystem>();
            // The new system is stopped and emptied so the settings below apply to an idle system,
            // and nothing emits until the caller decides to play it.
            ps.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
            ParticleSystem.MainModule m = ps.main;
            m.loop = dongu;
            m.playOnAwake = false;
            // In world space, particles already emitted stay where they were born when the parent
            // moves, leaving a trail behind moving fuses or fires. Hierarchy scaling lets a
            // parent's scale enlarge the effect.
            m.simulationSpace = ParticleSystemSimulationSpace.World;
            m.scalingMode = ParticleSystemScalingMode.Hierarchy;

            ParticleSystemRenderer r = g.GetComponent<ParticleSystemRenderer>();
            r.sharedMaterial = mat;
            r.renderMode = ParticleSystemRenderMode.Billboard;
            ParticleSystem.EmissionModule em = ps.emission;
            // With the rate at zero, only bursts or manual Emit calls create particles. Kivilcim
            // later sets a nonzero rate.
            em.rateOverTime = 0f;
            return ps;
        }

        /// <summary>
        /// The object is destroyed after omur seconds whether or not particles are still alive, so
        /// omur must exceed the longest lifetime plus any burst delay. For the smoke, a 0.05 s
        /// delay plus up to 3 s of life stays under its 4.5 s.
        /// </summary>
        static void Gec(ParticleSystem ps, float omur)
        {
            ps.Play();
            Object.Destroy(ps.gameObject, omur);
        }

        /// <summary>
        /// Spreads the given colours evenly over 0..1 and uses each colour's alpha as an alpha key
        /// at the same time. Three colours give keys at 0, 0.5 and 1. A single colour gets one key
        /// at 0, which avoids dividing by zero.
        /// </summary>
        static ParticleSystem.MinMaxGradient Renk(params Color[] c)
        {
            Gradient g = new Gradient();
            GradientColorKey[] ck = new GradientColorKey[c.Length];
            GradientAlphaKey[] ak = new GradientAlphaKey[c.Length];
            for (int i = 0; i < c.Length; i++)
            {
                float t = c.Length == 1 ? 0f : (float)i / (c.Length - 1);
                ck[i] = new GradientColorKey(c[i], t);
                ak[i] = new GradientAlphaKey(c[i].a, t);
            }
            g.SetKeys(ck, ak);
            return new ParticleSystem.MinMaxGradient(g);
        }

        /// <summary>
        /// Returns null when either the shader or the texture cannot be loaded. The callers treat
        /// that null as the signal to use their fallback. The texture is bound to the _BaseMap
        /// property.
        /// </summary>
        static Material Benzetim(string ad)
        {
            Shader s = Resources.Load<Shader>("Shaders/KaosParca");
            Texture2D t = Resources.Load<Texture2D>("Doku/vfx_" + ad);
            if (!s || !t) return null;
            Material m = new Material(s);
            m.SetTexture("_BaseMap", t);
            return m;
        }

        /// <summary>
        /// Returns false only when the explosion material cannot be built. Without the smoke
        /// material, only the fireball sprite layer is emitted and the method still returns true.
        /// </summary>
        static bool GercekPatlama(Vector3 p, float olcek)
        {
            if (!benzetim) benzetim = Benzetim("patlama");
            if (!benzetimDuman) benzetimDuman = Benzetim("duman");
            if (!benzetim) return false;

            // Size and height scale more gently than olcek. olcek 1 gives s = 0.84, and olcek 2
            // gives 1.18. The random spread below uses olcek directly.
            float s = 0.5f + olcek * 0.34f;

            // A local function that captures p, olcek and s. It builds one self-destroying system
            // and emits adet sprites by hand.
            void Kur(Material mt, string ad, int adet, float boy, float omur, float yukseklik,
                     Color c, float yay, float bas, float son)
            {
                ParticleSystem ps = Sistem(ad, null, p, mt, false);
                ParticleSystem.MainModule m = ps.main;
                // Caps the system at 32 particles, well above the at most three that are emitted
                // here.
                m.maxParticles = 32;
                ParticleSystemRenderer r = ps.GetComponent<ParticleSystemRenderer>();
                r.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                r.maxParticleSize = 8f;
                r.sortMode = ParticleSystemSortMode.Distance;
                // UV2 and AnimBlend give the shader the next sheet frame and a blend factor, so it
                // can crossfade between the 8x8 frames instead of snapping from one to the next.
                r.SetActiveVertexStreams(new List<ParticleSystemVertexStream>
                {
                    ParticleSystemVertexStream.Position,
                    ParticleSystemVertexStream.Color,
                    ParticleSystemVertexStream.UV,
                    ParticleSystemVertexStream.UV2,
                    ParticleSystemVertexStream.AnimBlend
                });
                // Mirrors about half of the particles horizontally at random, so repeated sprites
                // look less alike.
                r.flip = new Vector3(0.5f, 0f, 0f);

                ParticleSystem.TextureSheetAnimationModule ts = ps.textureSheetAnimation;
                ts.enabled = true;
                // The 64 frames play once over each particle's life, following a linear curve from
                // bas to son as a fraction of the sheet. With bas 0.045 the sprite starts near
                // frame 3, and the smoke's son of 0.89 stops it near frame 57.
                ts.numTilesX = 8; ts.numTilesY = 8;
                ts.animation = ParticleSystemAnimationType.WholeSheet;
                ts.cycleCount = 1;
                ts.frameOverTime = new ParticleSystem.MinMaxCurve(1f,
                    AnimationCurve.Linear(0f, bas, 1f, son));

                ParticleSystem.ColorOverLifetimeModule col = ps.colorOverLifetime;
                col.enabled = true;
                // The keys sit at 0, 0.5 and 1, so sprites keep full alpha for the first half of
                // their life and fade out over the second.
                col.color = Renk(Color.white, Color.white, new Color(1f, 1f, 1f, 0f));

                // The system plays before the manual Emit calls. Because emission is zero, the
                // loop below is the only source of particles.
                ps.Play();
                for (int k = 0; k < adet; k++)
                {
                    // The first sprite is the centred anchor, with no offset, a slow fixed rise
                    // and full size. The others scatter inside a sphere of radius yay*olcek, move
                    // faster and are drawn at 60–85% size.
                    Vector3 off = k == 0 ? Vector3.zero : Random.insideUnitSphere * yay * olcek;
                    ps.Emit(new ParticleSystem.EmitParams
                    {
                        position = p + off + Vector3.up * (yukseklik * s),
                        velocity = Vector3.up * (k == 0 ? 0.3f : Random.Range(0.4f, 1.2f)),
                        startSize = boy * s * (k == 0 ? 1f : Random.Range(0.6f, 0.85f)),
                        startLifetime = omur * Random.Range(0.9f, 1.1f),
                        startColor = c,
                        rotation = Random.Range(0f, 360f)
                    }, 1);
                }
                // Waits 1.3 times the lifetime, which covers the up-to-10% random lengthening of
                // each particle's life.
                Object.Destroy(ps.gameObject, omur * 1.3f);
            }

            // A second explosion sprite is added only when olcek exceeds 1.1. The centre is lifted
            // by yukseklik*s, about 2.03 units at olcek 1.
            Kur(benzetim, "Patlama_Benzetim", olcek > 1.1f ? 2 : 1, 6.4f, 2.4f, 2.42f,
                new Color(0.46f, 0.42f, 0.38f, 1f), 1.2f, 0.045f, 1f);
            if (benzetimDuman)
                Kur(benzetimDuman, "Patlama_Duman2", 3, 5.5f, 4f, 3.2f,
                    new Color(0.46f, 0.42f, 0.37f, .55f), 1.6f, 0.05f, 0.89f);
            return true;
        }

        // Bir nesneye bagli, surekli yanan alev.
        public static ParticleSystem PiroAlev(Transform ust)
        {
            // Shares the cached explosion material with GercekPatlama. Returns null when it cannot
            // be loaded, so callers must handle a missing fire.
            if (!benzetim) benzetim = Benzetim("patlama");
            if (!benzetim) return null;
            // The system loops and is never scheduled for destruction. It goes away with its
            // parent or when the caller destroys it.
            ParticleSystem ps = Sistem("KaosAtes", ust, Vector3.zero, benzetim, true);
            ParticleSystem.MainModule m = ps.main;
            m.maxParticles = 60;
            m.startLifetime = new ParticleSystem.MinMaxCurve(0.8f, 1.1f);
            m.startSpeed = new ParticleSystem.MinMaxCurve(2.5f, 4f);
            m.startSize = new ParticleSystem.MinMaxCurve(1.4f, 2.2f);
            m.startRotation = new ParticleSystem.MinMaxCurve(0f, 6.2831855f);
            m.startColor = new Color(0.5f, 0.45f, 0.4f, 1f);
            m.simulationSpace = ParticleSystemSimulationSpace.World;
            // Negative gravity makes the flames drift upward.
            m.gravityModifier = new ParticleSystem.MinMaxCurve(-0.15f);
            ParticleSystemRenderer r = ps.GetComponent<ParticleSystemRenderer>();
            r.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            r.maxParticleSize = 8f;
            r.sortMode = ParticleSystemSortMode.Distance;
            r.SetActiveVertexStreams(new List<ParticleSystemVertexStream>
            {
                ParticleSystemVertexStream.Position,
                ParticleSystemVertexStream.Color,
                ParticleSystemVertexStream.UV,
                ParticleSystemVertexStream.UV2,
                ParticleSystemVertexStream.AnimBlend
            });
            ParticleSystem.TextureSheetAnimationModule ts = ps.textureSheetAnimation;
            ts.enabled = true;
            ts.numTilesX = 8; ts.numTilesY = 8;
            ts.animation = ParticleSystemAnimationType.WholeSheet;
            ts.cycleCount = 1;
            ts.frameOverTime = new ParticleSystem.MinMaxCurve(1f,
                AnimationCurve.Linear(0f, 0.05f, 1f, 0.6f));
            ParticleSystem.ColorOverLifetimeModule col = ps.colorOverLifetime;
            col.enabled = true;
            col.color = Renk(new Color(1f, 1f, 1f, 1f), new Color(1f, 1f, 1f, 0.9f), new Color(1f, 1f, 1f, 0f));
            ParticleSystem.EmissionModule em = ps.emission;
            em.rateOverTime = 0f;
            // Since cycle count 0 means the burst repeats indefinitely, the looping system emits 3
            // to 5 sprites every 0.9 s. With lifetimes up to 1.1 s, only about ten are alive at
            // once, far below the 60-particle cap.
            em.SetBursts(new ParticleSystem.Burst[] { new ParticleSystem.Burst(0f, 3, 5, 0, 0.9f) });
            {
                // The box is thin, and the -90° X rotation turns the shape's emission axis from
                // forward to up, so the flames leave upward from a flat base.
                ParticleSystem.ShapeModule sh = ps.shape;
                sh.shapeType = ParticleSystemShapeType.Box;
                sh.scale = new Vector3(0.2f, 0.1f, 0.2f);
                sh.rotation = new Vector3(-90f, 0f, 0f);
            }
            ps.Play();
            return ps;
        }

        public static void Patlama(Vector3 p, float olcek = 1f)
        {
            // The result of this call decides the burst sizes below: fire 14 or 70 particles,
            // smoke 10 or 35, and sparks 50 or 90, with the smaller counts used when the sprite
            // explosion was shown.
            bool gercek = GercekPatlama(p, olcek);
            // Ates topu
            ParticleSystem fire = Sistem("Patlama_Ates", null, p, Malzeme.Parcacik, false);
            ParticleSystem.MainModule fm = fire.main;
            fm.startLifetime = new ParticleSystem.MinMaxCurve(0.4f, 0.9f);
            // Speed and size scale linearly with olcek. At olcek 2, speeds range from 8 to 26.
            fm.startSpeed = new ParticleSystem.MinMaxCurve(4f * olcek, 13f * olcek);
            fm.startSize = new ParticleSystem.MinMaxCurve(1.5f * olcek, 3.5f * olcek);
            fm.startColor = new Color(1f, 0.6f, 0.15f);
            fm.gravityModifier = new ParticleSystem.MinMaxCurve(-0.3f);
            ParticleSystem.EmissionModule fe = fire.emission;
            fe.SetBursts(new ParticleSystem.Burst[] { new ParticleSystem.Burst(0f, (float)(gercek ? 14 : 70)) });
            ParticleSystem.ShapeModule fsh = fire.shape;
            fsh.shapeType = ParticleSystemShapeType.Sphere;
            fsh.radius = 0.6f * olcek;
            ParticleSystem.ColorOverLifetimeModule fc = fire.colorOverLifetime;
            fc.enabled = true;
            fc.color = Renk(new Color(1f, 1f, 0.8f, 1f), new Color(1f, 0.55f, 0.1f, 1f),
                            new Color(0.6f, 0.1f, 0.02f, 0.6f), new Color(0.1f, 0.05f, 0.03f, 0f));
            ParticleSystem.SizeOverLifetimeModule fs = fire.sizeOverLifetime;
            fs.enabled = true;
            // Each particle grows from 0.6 to 1.6 times its start size over its life, easing in
            // and out.
            fs.size = new ParticleSystem.MinMaxCurve(1f, AnimationCurve.EaseInOut(0f, 0.6f, 1f, 1.6f));
            ParticleSystem.LimitVelocityOverLifetimeModule fl = fire.limitVelocityOverLifetime;
            // Velocity above 2 is reduced by 25% per step, so the fast initial blast quickly slows
            // into a rolling fireball.
            fl.enabled = true; fl.dampen = 0.25f; fl.limit = 2f;
            Gec(fire, 3f);

            // Duman bulutu
            ParticleSystem smoke = Sistem("Patlama_Duman", null, p, Malzeme.Duman, false);
            fm = smoke.main;
            fm.startLifetime = new ParticleSystem.MinMaxCurve(1.5f, 3f);
            fm.startSpeed = new ParticleSystem.MinMaxCurve(2f * olcek, 6f * olcek);
            fm.startSize = new ParticleSystem.MinMaxCurve(2.5f * olcek, 5f * olcek);
            fm.startColor = new Color(0.22f, 0.2f, 0.2f, 0.8f);
            fm.gravityModifier = new ParticleSystem.MinMaxCurve(-0.15f);
            // startRotation is in radians, so this is a random full turn.
            fm.startRotation = new ParticleSystem.MinMaxCurve(0f, 360f * Mathf.Deg2Rad);
            fe = smoke.emission;
            // The smoke burst fires 0.05 s after the fire, so it appears behind the flash.
            fe.SetBursts(new ParticleSystem.Burst[] { new ParticleSystem.Burst(0.05f, (float)(gercek ? 10 : 35)) });
            fsh = smoke.shape;
            fsh.shapeType = ParticleSystemShapeType.Sphere;
            fsh.radius = 1f * olcek;
            fc = smoke.colorOverLifetime;
            fc.enabled = true;
            fc.color = Renk(new Color(0.3f, 0.25f, 0.2f, 0.85f), new Color(0.2f, 0.2f, 0.2f, 0.5f),
                            new Color(0.2f, 0.2f, 0.2f, 0f));
            fl = smoke.limitVelocityOverLifetime;
            fl.enabled = true; fl.dampen = 0.15f; fl.limit = 1f;
            Gec(smoke, 4.5f);

            // Kivilcim
            ParticleSystem spark = Sistem("Patlama_Kivilcim", null, p, Malzeme.Parcacik, false);
            fm = spark.main;
            fm.startLifetime = new ParticleSystem.MinMaxCurve(0.6f, 1.4f);
            fm.startSpeed = new ParticleSystem.MinMaxCurve(10f * olcek, 25f * olcek);
            // When the sprite explosion is shown, the sparks and their streaks are made smaller so
            // they do not overpower it.
            fm.startSize = gercek
                ? new ParticleSystem.MinMaxCurve(0.025f, 0.06f)
                : new ParticleSystem.MinMaxCurve(0.08f, 0.2f);
            fm.startColor = new Color(1f, 0.85f, 0.4f);
            // Positive gravity makes the sparks fall in arcs, unlike the rising fire and smoke.
            fm.gravityModifier = new ParticleSystem.MinMaxCurve(1.2f);
            fe = spark.emission;
            fe.SetBursts(new ParticleSystem.Burst[] { new ParticleSystem.Burst(0f, (float)(gercek ? 50 : 90)) });
            fsh = spark.shape;
            fsh.shapeType = ParticleSystemShapeType.Sphere;
            fsh.radius = 0.3f;
            ParticleSystemRenderer spr = spark.GetComponent<ParticleSystemRenderer>();
            // In Stretch mode, a streak's length follows its speed times velocityScale.
            spr.renderMode = ParticleSystemRenderMode.Stretch;
            spr.velocityScale = gercek ? 0.025f : 0.06f; spr.lengthScale = 1f;
            Gec(spark, 2.5f);

            // Kisa omurlu isik
            GameObject lightGo = new GameObject("Patlama_Isik");
            // The light sits one unit above the blast point and has no parent.
            lightGo.transform.position = p + Vector3.up;
            Light l = lightGo.AddComponent<Light>();
            l.type = LightType.Point;
            l.color = new Color(1f, 0.6f, 0.25f);
            l.range = 25f * olcek;
            l.intensity = 40f;
            // IsikSon reads the intensity in Start, which runs after this method has set it to 40,
            // so the fade starts from 40 and lasts 0.7 s.
            lightGo.AddComponent<IsikSon>().sure = 0.7f;
        }

        // Toz bulutu
        public static void Toz(Vector3 p, float olcek = 1f)
        {
            ParticleSystem ps = Sistem("Toz", null, p, Malzeme.Duman, false);
            ParticleSystem.MainModule m = ps.main;
            m.startLifetime = new ParticleSystem.MinMaxCurve(0.5f, 0.9f);
            m.startSpeed = new ParticleSystem.MinMaxCurve(1f, 3f);
            m.startSize = new ParticleSystem.MinMaxCurve(0.5f * olcek, 1.1f * olcek);
            m.startColor = new Color(0.85f, 0.82f, 0.78f, 0.6f);
            ParticleSystem.EmissionModule e = ps.emission;
            // The cast to short truncates. olcek 1 gives 14 particles and 0.5 gives 7, while any
            // olcek below about 0.072 gives none.
            e.SetBursts(new ParticleSystem.Burst[] { new ParticleSystem.Burst(0f, (short)(14f * olcek)) });
            ParticleSystem.ShapeModule sh = ps.shape;
            // Yatay halka seklinde yayilim.
            sh.shapeType = ParticleSystemShapeType.Circle;
            sh.radius = 0.4f;
            // A Circle shape lies in its local XY plane. Turning it 90° about X lays it flat, so
            // dust spreads outward along the ground.
            sh.rotation = new Vector3(90f, 0f, 0f);
            ParticleSystem.ColorOverLifetimeModule col = ps.colorOverLifetime;
            col.enabled = true;
            col.color = Renk(new Color(0.9f, 0.88f, 0.84f, 0.6f), new Color(0.9f, 0.88f, 0.84f, 0f));
            Gec(ps, 1.5f);
        }

        // Fitil uzerinde kalici surekli kivilcim
        public static ParticleSystem Kivilcim(Transform ust, Vector3 yerel)
        {
            // The system loops at 70 particles per second, parented at the local offset yerel, and
            // is returned undestroyed. The caller must stop or destroy it.
            ParticleSystem ps = Sistem("FitilKivilcim", ust, yerel, Malzeme.Parcacik, true);
            ParticleSystem.MainModule m = ps.main;
            m.startLifetime = new ParticleSystem.MinMaxCurve(0.15f, 0.45f);
            m.startSpeed = new ParticleSystem.MinMaxCurve(1.5f, 4f);
            m.startSize = new ParticleSystem.MinMaxCurve(0.03f, 0.09f);
            m.gravityModifier = new ParticleSystem.MinMaxCurve(0.6f);
            // Two colours make each spark pick a random colour between pale yellow and orange.
            m.startColor = new ParticleSystem.MinMaxGradient(new Color(1f, 0.95f, 0.55f), new Color(1f, 0.45f, 0.1f));
            ParticleSystem.EmissionModule e = ps.emission;
            e.rateOverTime = 70f;
            ParticleSystem.ShapeModule sh = ps.shape;
            // No shape rotation is set, so the cone points along the parent's forward axis.
            sh.shapeType = ParticleSystemShapeType.Cone;
            sh.angle = 35f;
            sh.radius = 0.02f;
            ParticleSystemRenderer r = ps.GetComponent<ParticleSystemRenderer>();
            r.renderMode = ParticleSystemRenderMode.Stretch;
            r.velocityScale = 0.04f; r.lengthScale = 1.5f;
            ps.Play();
            return ps;
        }

        static Material konfetiMat;
        /// <summary>
        /// Cloned once from the smoke material and cached. The white texture lets each particle's
        /// colour show unchanged, and a _Cull of 0 turns culling off, so both faces of the spinning
        /// quads are drawn.
        /// </summary>
        static Material KonfetiMat
        {
            get
            {
                if (!konfetiMat)
                {
                    konfetiMat = new Material(Malzeme.Duman);
                    konfetiMat.name = "KonfetiRenkli";
                    konfetiMat.SetTexture("_BaseMap", Texture2D.whiteTexture);
                    konfetiMat.SetFloat("_Cull", 0);
                    konfetiMat.SetColor("_BaseColor", Color.white);
                }
                return konfetiMat;
            }
        }

        // Renkli, donerek dusen kagit parcalari.
        public static void Konfeti(Vector3 p, float olcek = 1f)
        {
            ParticleSystem ps = Sistem("Konfeti", null, p, KonfetiMat, false);
            // Tilting -78° about X aims the cone's axis upward, 12° from vertical.
            ps.transform.rotation = Quaternion.Euler(-78f, 0f, 0f);

            ParticleSystem.MainModule m = ps.main;
            m.startLifetime = new ParticleSystem.MinMaxCurve(2.5f, 4f);
            m.startSpeed = new ParticleSystem.MinMaxCurve(8f * olcek, 18f * olcek);
            m.startSize = new ParticleSystem.MinMaxCurve(0.12f, 0.25f);
            m.gravityModifier = new ParticleSystem.MinMaxCurve(0.5f);
            // The three start angles are in radians, so 6.28 is about one full turn on each axis.
            m.startRotation3D = true;
            m.startRotationX = new ParticleSystem.MinMaxCurve(0f, 6.28f);
            m.startRotationY = new ParticleSystem.MinMaxCurve(0f, 6.28f);
            m.startRotationZ = new ParticleSystem.MinMaxCurve(0f, 6.28f);
            ParticleSystem.MinMaxGradient konfetiRenk = Renk(
                new Color(1f, 0.2f, 0.3f), new Color(1f, 0.85f, 0.1f),
                new Color(0.2f, 0.85f, 0.4f), new Color(0.2f, 0.5f, 1f),
                new Color(0.8f, 0.3f, 1f));
            // RandomColor samples a random point of the gradient for each particle, so blends
            // between the five keys appear as well as the pure colours.
            konfetiRenk.mode = ParticleSystemGradientMode.RandomColor;
            m.startColor = konfetiRenk;

            ParticleSystem.EmissionModule em = ps.emission;
            // Two bursts, 0.25 s apart, emit 280 pieces in total.
            em.SetBursts(new ParticleSystem.Burst[]
            {
                new ParticleSystem.Burst(0f, 160),
                new ParticleSystem.Burst(0.25f, 120)
            });

            ParticleSystem.ShapeModule sh = ps.shape;
            sh.shapeType = ParticleSystemShapeType.Cone;
            sh.angle = 30f;
            sh.radius = 0.5f;

            ParticleSystem.RotationOverLifetimeModule rot = ps.rotationOverLifetime;
            rot.enabled = true;
            rot.separateAxes = true;
            // The pieces tumble about X and Y at up to 6 radians per second either way.
            rot.x = new ParticleSystem.MinMaxCurve(-6f, 6f);
            rot.y = new ParticleSystem.MinMaxCurve(-6f, 6f);

            ParticleSystem.LimitVelocityOverLifetimeModule lvot = ps.limitVelocityOverLifetime;
            lvot.enabled = true;
            lvot.dampen = 0.08f;
            lvot.limit = new ParticleSystem.MinMaxCurve(2.5f);
            ParticleSystemRenderer r = ps.GetComponent<ParticleSystemRenderer>();
            r.renderMode = ParticleSystemRenderMode.Mesh;
            r.mesh = Resources.GetBuiltinResource<Mesh>("Quad.fbx");
            // With Local alignment the quads keep their own 3D rotation instead of facing the
            // camera, which is what makes them flutter.
            r.alignment = ParticleSystemRenderSpace.Local;
            Gec(ps, 5f);
        }

        // ----- YARDIMCILAR -----------------------------------------------------
        public static void Yildiz(Vector3 p, float olcek = 1f)
        {
            ParticleSystem ps = Sistem("Yildiz", null, p, Malzeme.Parcacik, false);
            ParticleSystem.MainModule m = ps.main;
            m.startLifetime = new ParticleSystem.MinMaxCurve(0.4f, 0.8f);
            m.startSpeed = new ParticleSystem.MinMaxCurve(4f * olcek, 9f * olcek);
            m.startSize = new ParticleSystem.MinMaxCurve(0.025f * olcek, 0.06f * olcek);
            m.startColor = new ParticleSystem.MinMaxGradient(new Color(1f, 0.95f, 0.7f), new Color(1f, 0.7f, 0.35f));
            m.gravityModifier = new ParticleSystem.MinMaxCurve(0.9f);
            ParticleSystem.EmissionModule em = ps.emission;
            // Same short truncation as in Toz: olcek 1 gives 22 sparkles.
            em.SetBursts(new ParticleSystem.Burst[] { new ParticleSystem.Burst(0f, (short)(22f * olcek)) });
            ParticleSystem.ShapeModule sh = ps.shape;
            sh.shapeType = ParticleSystemShapeType.Sphere;
            sh.radius = 0.2f;
            ParticleSystemRenderer r = ps.GetComponent<ParticleSystemRenderer>();
            r.renderMode = ParticleSystemRenderMode.Stretch;
            r.velocityScale = 0.03f; r.lengthScale = 1f;
            ParticleSystem.SizeOverLifetimeModule s = ps.sizeOverLifetime;
            s.enabled = true;
            // Each sparkle shrinks linearly to nothing by the end of its life.
            s.size = new ParticleSystem.MinMaxCurve(1f, AnimationCurve.Linear(0f, 1f, 1f, 0f));
            GameObject l = new GameObject("YildizIsik");
            l.transform.position = p;
            Light lt = l.AddComponent<Light>();
            lt.color = new Color(1f, 0.85f, 0.4f);
            // The light's brightness and reach scale with olcek, and IsikSon fades it out over
            // 0.25 s.
            lt.intensity = 5f * olcek;
            lt.range = 5f * olcek;
            l.AddComponent<IsikSon>().sure = 0.25f;
            Gec(ps, 2f);
        }

        public static void Isinlanma(Vector3 p, Color renk)
        {
            // Gives a rising column of 80 particles in the given colour.
            ParticleSystem ps = Sistem("Isinlanma", null, p, Malzeme.Parcacik, false);
            ParticleSystem.MainModule m = ps.main;
            m.startLifetime = new ParticleSystem.MinMaxCurve(0.5f, 1f);
            m.startSpeed = new ParticleSystem.MinMaxCurve(1f, 3f);
            m.startSize = new ParticleSystem.MinMaxCurve(0.1f, 0.3f);
            m.startColor = renk;
            m.gravityModifier = new ParticleSystem.MinMaxCurve(-0.8f);
            ParticleSystem.EmissionModule em = ps.emission;
            em.SetBursts(new ParticleSystem.Burst[] { new ParticleSystem.Burst(0f, 80) });
            ParticleSystem.ShapeModule sh = ps.shape;
            sh.shapeType = ParticleSystemShapeType.Cone;
            sh.angle = 5f;
            sh.radius = 0.8f;
            // The narrow cone is rotated to point up, and the negative gravity above keeps the
            // particles accelerating upward.
            sh.rotation = new Vector3(-90f, 0f, 0f);
            Gec(ps, 2f);
        }
    }

    // Kisa omurlu isik sonumu.
    public class IsikSon : MonoBehaviour
    {
        /// <summary>
        /// sure is the fade length in seconds, t is the elapsed time, and bas is the intensity
        /// captured at start.
        /// </summary>
        public float sure = 0.5f;
        float t;
        Light l;
        float bas;
        /// <summary>
        /// Requires a Light on the same GameObject before Start runs. Otherwise l is null and
        /// reading its intensity fails.
        /// </summary>
        void Start() { l = GetComponent<Light>(); bas = l.intensity; }
        void Update()
        {
            t += Time.deltaTime;
            // The fade is quadratic. Halfway through, intensity is a quarter of bas, so Patlama's
            // 40 drops to 10 at 0.35 s and reaches zero at sure.
            l.intensity = bas * Mathf.Pow(1f - Mathf.Clamp01(t / sure), 2f);
            // Destroys the whole GameObject, taking the Light with it.
            if (t >= sure) Destroy(gameObject);
        }
    }
}
