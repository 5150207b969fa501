using UnityEngine;

namespace ObneRex
{
    // Panorama elemanlarına canlılık katar: hafif döndürme + yukarı-aşağı salınım.
    public class PanoHareket : MonoBehaviour
    {
        public Vector3 don;        // derece/sn
        public Vector3 sal;        // salınım genliği (derece)
        public float salHiz = 2f;
        public Vector3 kay;        // yukarı-aşağı yer değiştirme
        public float kayHiz = 2f;
        public bool zipla;         // jump: pozitif yarım salınım
        public float faz;

        Vector3 bas;
        Quaternion r0;

        void Start()
        {
            bas = transform.localPosition;
            r0 = transform.localRotation;
        }

        void Update()
        {
            float t = Time.time;
            float s = Mathf.Sin(t * kayHiz + faz);
            // Folding the negative half keeps hops at or above the start position.
            if (zipla) s = Mathf.Abs(s);
            transform.localPosition = bas + kay * s;
            // Rebuilt from the start rotation each frame, so the spin angle is don times total
            // elapsed seconds, and the sway is applied after the spin.
            transform.localRotation = r0 * Quaternion.Euler(don * t) * Quaternion.Euler(sal * Mathf.Sin(t * salHiz + faz));
        }
    }
}
