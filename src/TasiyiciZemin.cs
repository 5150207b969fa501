using UnityEngine;

namespace ObneRex
{
    /// <summary>Hareket eden zemin: güncel hızını (sabit ya da ölçülen) üzerindekilerin
    /// okuması için sunar.</summary>
    public class TasiyiciZemin : MonoBehaviour
    {
        public Vector3 sabitHiz;
        private Vector3 son;
        public Vector3 Hiz { get; private set; }
        /// <summary>
        /// Resetting here keeps the first step after enabling from reporting a jump.
        /// </summary>
        private void OnEnable() { son = transform.position; }
        private void FixedUpdate()
        {
            // A non-zero sabitHiz overrides the measurement. Otherwise Hiz is the displacement per
            // physics step.
            Hiz = sabitHiz.sqrMagnitude > .0001f ? sabitHiz : (transform.position - son) / Time.fixedDeltaTime;
            son = transform.position;
        }
    }
}
