/*
 * Builds the game's scene in code at startup instead of loading it from a scene file. It makes a
 * tagged main camera with an audio listener and a third-person camera script, and a sun-like
 * directional light. It then makes one GameObject per game component, in a set order.
 */
using UnityEngine;

namespace ObneRex
{
    /// <summary>Sahnenin nesneleri: sahne dosyasının yerine oyun açılırken kurulur.</summary>
    public static class Sahne
    {
        /// <summary>
        /// Runs once before the first scene loads, so these objects already exist when play begins.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        static void Kur()
        {
            // The MainCamera tag is what Camera.main looks up.
            var kam = new GameObject("Main Camera") { tag = "MainCamera" };
            kam.AddComponent<Camera>();
            kam.AddComponent<AudioListener>();
            kam.AddComponent<ThirdPersonCamera>();
            var isik = new GameObject("Directional Light").AddComponent<Light>();
            isik.type = LightType.Directional;
            // Light tilted 50° downward and turned -30° about the vertical axis.
            isik.transform.rotation = Quaternion.Euler(50f, -30f, 0f);

            // Created in the order their Awake calls need: LevelGenerator subscribes to
            // GameManager.I, and the bomb's label takes the HUD's font.
            Nesne<PlatformInputManager>();
            Nesne<GameManager>();
            Nesne<HUD>();
            Nesne<PlayerController>("Oyuncu");
            Nesne<BombController>("Bomba");
            Nesne<EventDispatcher>();
            Nesne<Eylemler>();
            Nesne<ResetKiyameti>();
            Nesne<Baglanti>();
            Nesne<LevelGenerator>();
            Nesne<Stadyum>();
            Nesne<Cark>();
            Nesne<Muzik>();
            Nesne<NasilOynanir>();
            Nesne<OtoDeneme>();
            Nesne<Ayarlar>();
            Nesne<ChaosManager>();
        }

        /// <summary>
        /// Names the object ad, or the component type's name when ad is null: Nesne&lt;HUD&gt;()
        /// makes "HUD", Nesne&lt;PlayerController&gt;("Oyuncu") makes "Oyuncu".
        /// </summary>
        static T Nesne<T>(string ad = null) where T : Component => new GameObject(ad ?? typeof(T).Name).AddComponent<T>();
    }
}
