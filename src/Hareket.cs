/*
 * Moves a kinematic Rigidbody every physics step from a clock t that starts at faz and advances by
 * hiz per second. Each pose is rebuilt from the local start pose captured in Awake, so motion does
 * not drift. The pose is then taken through the parent into world space for MovePosition and
 * MoveRotation. Durum holds the current 0–1 curve value for Pres and Itici.
 */
using UnityEngine;

namespace ObneRex
{
    /// <summary>Kinematik hareketli nesne: eğik salınan kürek, döner tekerlek, gidip gelen
    /// platform, pres ve itici tek bir bileşenle üretilir.</summary>
    [RequireComponent(typeof(Rigidbody))]
    public class Hareket : MonoBehaviour
    {
        public HareketTuru tur;
        public Vector3 eksen = Vector3.forward;
        public float aci = 70f, hiz = 1f, faz;
        public Vector3 mesafe = new Vector3(3f, 0f, 0f);

        Rigidbody rb;
        Vector3 bas;
        Quaternion basR;
        float t;

        public float Durum { get; private set; }
        public Vector3 Bas => bas;

        /// <summary>Pres/itici döngüsünün (u: 0-1) konum eğrisi: bekler, iner, durur,
        /// sonra yavaşça geri çekilir.</summary>
        public static float PresEgri(float u, bool pres)
        {
            // Example u=0.4: Pres gives ((0.05)/0.1)^2=0.25, an accelerating slam, while Itici
            // gives SmoothStep at 0.5, which is 0.5.
            return u < 0.35f ? 0f
                : u < 0.45f ? (pres ? Mathf.Pow((u - .35f) / .1f, 2f) : Mathf.SmoothStep(0f, 1f, (u - .35f) / .1f))
                : u < 0.65f ? 1f
                : 1f - Mathf.SmoothStep(0f, 1f, (u - .65f) / .35f);
        }

        void Awake()
        {
            rb = GetComponent<Rigidbody>();
            rb.isKinematic = true;
            rb.interpolation = RigidbodyInterpolation.Interpolate;
            bas = transform.localPosition;
            basR = transform.localRotation;
            t = faz;
        }

        void FixedUpdate()
        {
            // For Salinim and GidipGel, t is a sine phase, so one period takes 2π/hiz seconds;
            // Pres and Itici repeat every 1/hiz seconds.
            t += Time.fixedDeltaTime * hiz;
            var ana = transform.parent;
            var p = bas;
            var q = basR;
            switch (tur)
            {
                case HareketTuru.Salinim: q = basR * Quaternion.AngleAxis(Mathf.Sin(t) * aci, eksen); break;
                // Here aci is treated as degrees per unit of t, so the wheel turns aci*hiz degrees
                // per second.
                case HareketTuru.Donme: q = basR * Quaternion.AngleAxis(t * aci, eksen); break;
                case HareketTuru.GidipGel: p = bas + mesafe * Mathf.Sin(t); break;
                case HareketTuru.Pres: case HareketTuru.Itici:
                {
                    Durum = PresEgri(Mathf.Repeat(t, 1f), tur == HareketTuru.Pres);
                    p = bas + mesafe * Durum;
                    break;
                }
            }
            // bas and basR are local, while MovePosition and MoveRotation expect world values, so
            // the parent transform is applied when there is one.
            Vector3 dy = ana ? ana.TransformPoint(p) : p;
            Quaternion dr = ana ? ana.rotation * q : q;
            rb.MovePosition(dy);
            rb.MoveRotation(dr);
        }
    }
}
