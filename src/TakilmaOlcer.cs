/*
 * Creates itself on a persistent GameObject after the first scene loads, then checks every frame
 * for long frames and for the player being stuck while trying to run. Sicrama, Takilma and EnUzun
 * are static so other code can read the totals without a reference.
 */
using UnityEngine;

namespace ObneRex
{
    /// <summary>Takılma ölçer - uzun süren her kare için "TAKILMA_KARE", koşarken takılınca "TAKILMA_KOSU" yazar.</summary>
    public class TakilmaOlcer : MonoBehaviour
    {
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        private static void Kur()
        {
            var go = new GameObject("TakilmaOlcer"); Object.DontDestroyOnLoad(go); go.AddComponent<TakilmaOlcer>();
        }

        public static int Sicrama, Takilma;
        public static float EnUzun;
        private int sonGc;
        private float takT, sonRapor;
        private int kare;

        private void Update()
        {
            kare++;
            float dt = Time.unscaledDeltaTime;
            int gc = System.GC.CollectionCount(0);
            // The first 120 frames are skipped so load-time hitches are not counted; 0.04 s is a
            // frame slower than 25 fps.
            if (kare > 120 && dt > 0.04f)
            {
                Sicrama++; EnUzun = Mathf.Max(EnUzun, dt);
                // gc is true when a generation-0 collection happened since the previous frame.
                Debug.Log("TAKILMA_KARE " + (dt * 1000).ToString("0") + " ms gc=" + (gc != sonGc)
                    + " seviye=" + (GameManager.I ? GameManager.I.Seviye : 0) + " z=" + (PlayerController.I ? PlayerController.I.transform.position.z.ToString("0.0") : "-"));
            }
            sonGc = gc;
            // koşu takılması: oyuncu hareket etmek istiyor ama neredeyse duruyor
            var k = PlayerController.I; var m = PlatformInputManager.I;
            // The timer uses scaled deltaTime and resets whenever any condition fails, so only a
            // continuous stuck stretch counts.
            if (k && m && !k.Baygin && k.Yerde && m.Hareket.magnitude > 0.5f && new Vector3(k.Hiz.x, 0, k.Hiz.z).magnitude < 1.2f) takT += Time.deltaTime; else takT = 0;
            // Reports after 0.35 s stuck, at most once per unscaled second.
            if (takT > 0.35f && Time.unscaledTime - sonRapor > 1f)
            {
                sonRapor = Time.unscaledTime; Takilma++;
                var onun = k.Model ? k.Model.forward : Vector3.forward;
                string neden = "-";
                // Probes 0.8 units ahead at heights starting at 0.1 in 0.25 steps below 1.6, and
                // names the first hit that is not part of the player, with its top height.
                for (float yy = 0.1f; yy < 1.6f; yy += 0.25f)
                    if (Physics.Raycast(k.transform.position + Vector3.up * yy, onun, out var rh, 0.8f, ~0, QueryTriggerInteraction.Ignore) && !rh.collider.GetComponentInParent<PlayerController>()) { neden = rh.collider.name + " y=" + yy.ToString("0.00") + " ust=" + rh.collider.bounds.max.y.ToString("0.00"); break; }
                Debug.Log("TAKILMA_KOSU z=" + k.transform.position.ToString("F1") + " onunde=" + neden + " seviye=" + (GameManager.I ? GameManager.I.Seviye : 0));
            }
        }
    }
}
