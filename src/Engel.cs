/*
 * Applies a knockback to a PlayerController whose collider touches this object, on trigger or
 * collision entry and again on every stay callback. FixedUpdate measures this object's own
 * velocity from its position change, and Vur can use it as the push direction. OnEnable resets the
 * last position so the first measurement after enabling does not see a jump.
 */
using UnityEngine;

namespace ObneRex
{
    public class Engel : MonoBehaviour
    {
        public float itme = 9f, yukari = 3.5f, bayginlik;
        public bool bombaDusur = true;
        public bool hareketYonunde = true;
        public Vector3 sabitYon;
        Vector3 sonKonum, hiz;
        void FixedUpdate(){ var p=transform.position; hiz=(p-sonKonum)/Time.fixedDeltaTime; sonKonum=p; }
        void OnEnable() { sonKonum = transform.position; }
        void OnCollisionEnter(Collision c) { Vur(c.collider); }
        void OnCollisionStay(Collision c) { Vur(c.collider); }
        void OnTriggerEnter(Collider c) { Vur(c); }
        void OnTriggerStay(Collider c) { Vur(c); }

        public void Vur(Collider c)
        {
            var k = c.GetComponentInParent<PlayerController>();
            // Stay callbacks call Vur every physics step, so repeat hits are held back only by
            // DarbeAlabilir.
            if (k == null || !k.DarbeAlabilir) return;
            Vector3 yon;
            // Direction priority: a fixed local sabitYon that is not near zero, then this object's
            // own velocity above 1 unit/s, then away from the contact point plus a fifth of the
            // object-to-player offset.
            if (sabitYon.sqrMagnitude > 0.01f) yon = transform.TransformDirection(sabitYon).normalized;
            else if (hareketYonunde && hiz.sqrMagnitude > 1f) yon = hiz.normalized;
            else yon = (k.Merkez - c.ClosestPoint(transform.position)) + (k.Merkez - transform.position) * 0.2f;
            // Vertical part removed; if nothing is left, as when the player sits straight above,
            // the push goes against the model's facing.
            yon.y = 0; if (yon.sqrMagnitude < 0.001f) yon = -k.Model.forward; yon.Normalize();
            k.Savur((yon * itme + Vector3.up * yukari) * 70f, bayginlik, bombaDusur && GameSettings.Aktif.bombaDussun);
            Ses.Cal("darbe", k.Merkez, 0.9f, Random.Range(0.85f, 1.15f));
            Efekt.Toz(k.Merkez, 1f);
            if (ThirdPersonCamera.I) ThirdPersonCamera.I.Salla(0.5f + bayginlik * 0.15f, 0.35f);
            if (Stadyum.I) Stadyum.I.Cosku(0.5f);
        }
    }
}
