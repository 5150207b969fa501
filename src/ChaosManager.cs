using UnityEngine;

namespace ObneRex
{
    /// <summary>Kaos sayacı: eylemler çubuğu doldurur, dolan çubuk süreli kaos modunu açar.</summary>
    public class ChaosManager : MonoBehaviour
    {
        public static ChaosManager I;

        const float DOLU = 100f;          // bar capacity
        const float SURE = 12f;           // chaos mode length in seconds
        const float MUZIK_HIZI = 1.15f;   // music speed during chaos mode

        /// <summary>Fill level from 0 to 100; drains over SURE seconds while chaos mode runs.</summary>
        public float Bar { get; private set; }
        public bool KaosModu { get; private set; }

        void Awake()
        {
            I = this;
        }

        /// <summary>Adds points to the bar; a full bar starts chaos mode.</summary>
        public void Puan(float p)
        {
            // Points are ignored while the mode runs, so it always lasts the same time.
            if (KaosModu || p <= 0f) return;
            Bar = Mathf.Min(DOLU, Bar + p);
            if (Bar >= DOLU) Baslat();
        }

        void Baslat()
        {
            KaosModu = true;
            if (Stadyum.I) Stadyum.I.Disko(true);
            if (Muzik.I) Muzik.I.Hiz(MUZIK_HIZI);
            HUD.I?.Mesaj("KAOS MODU!", "ETKİLER %50 DAHA GÜÇLÜ", new Color(1f, 0.2f, 0.6f), 2f);
            Ses.Cal("seviye", Vector3.zero, 1f, 1.3f);
        }

        void Bitir()
        {
            KaosModu = false;
            Bar = 0f;
            if (Stadyum.I) Stadyum.I.Disko(false);
            if (Muzik.I) Muzik.I.Hiz(1f);
        }

        void Update()
        {
            if (!KaosModu) return;
            // Scaled time, like the other timed effects: the menu and the wheel pause it.
            Bar -= DOLU / SURE * Time.deltaTime;
            if (Bar <= 0f) Bitir();
        }
    }
}
