/*
 * Trigger box that reports the finish of level seviye to GameManager when a PlayerController's
 * collider enters it.
 */
using UnityEngine;

namespace ObneRex
{
    [RequireComponent(typeof(BoxCollider))]
    public class FinishGate : MonoBehaviour
    {
        public int seviye;
        private void Awake() { GetComponent<BoxCollider>().isTrigger = true; }
        private void OnTriggerEnter(Collider c)
        {
            if (c.GetComponentInParent<PlayerController>() != null && GameManager.I != null)
                GameManager.I.BitiseUlasti(seviye);
        }
    }
}
