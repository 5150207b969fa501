/*
 * Bobs a transform up and down and tilts it around its starting local pose, driven by time, a
 * speed and a per-object phase. The different frequencies on each axis keep the motion irregular.
 */
using UnityEngine;

namespace ObneRex
{
    /// <summary>Faz ile surekli salinan (yukari-asagi ve egilen) transform.</summary>
    public class Susleme : MonoBehaviour
    {
        public float faz;
        public float yukseklik = 0.18f;
        public float aci = 7f;
        public float hiz = 1.2f;
        Vector3 bas;
        Quaternion r0;
        /// <summary>
        /// Captures the rest pose that all later motion is offset from.
        /// </summary>
        void Start()
        {
            bas = transform.localPosition;
            r0 = transform.localRotation;
        }
        void Update()
        {
            float a = Time.time * hiz + faz;
            transform.localPosition = bas + Vector3.up * (Mathf.Sin(a) * yukseklik);
            transform.localRotation = r0 * Quaternion.Euler(Mathf.Sin(a * 0.7f + 1.3f) * aci * 0.5f, 0, Mathf.Sin(a * 0.83f) * aci);
        }
    }
}
