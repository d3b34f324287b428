/*
 * Registers a world-space radius with UIBase while enabled and removes it when disabled; a gizmo
 * draws that radius when the object is selected.
 */
using UnityEngine;

namespace ObvoLin.DialogSystem
{
    public class SubtitleBlocker : MonoBehaviour
    {
        [SerializeField] private float _radius;
        /// <summary>
        /// Runtime-only values that are not saved with the component.
        /// </summary>
        [System.NonSerialized] public float screenRadius;
        [System.NonSerialized] public Vector2 screenPosition;
        [System.NonSerialized] public bool isOnScreen;

        public float radius => _radius;

        private void OnEnable()
        {
            UIBase.AddBlocker(this);
        }

        private void OnDisable()
        {
            UIBase.RemoveBlocker(this);
        }

        private void OnDrawGizmosSelected()
        {
            Gizmos.DrawWireSphere(transform.position, _radius);
        }
    }
}
