/*
 * Scene marker that gives its own transform to the FMOD 3D helpers with a fixed scale of 1. It
 * also draws its two radii as gizmos while selected.
 */
using UnityEngine;

namespace ObvoLin.Audio
{
    public class DialogSpeakerPoint : MonoBehaviour, IAudioTransformScaler
    {
        [SerializeField]
        private float _radius;
        [SerializeField]
        private float _radiusMin;
        [SerializeField]
        private Transform _yPivot;

        Transform IAudioTransformScaler.transform => base.transform;
        /// <summary>
        /// With a scale of 1, FMODManagerUtils.ToFMODVector adds the full ZScaleDistance to z.
        /// </summary>
        float IAudioTransformScaler.scale => 1;

        void Reset()
        {
            _yPivot = transform;
        }

        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.red;
            // Red shows _radius and blue shows _radiusMin, both centred on this object.
            Gizmos.DrawWireSphere(transform.position, _radius);
            Gizmos.color = Color.blue;
            Gizmos.DrawWireSphere(transform.position, _radiusMin);
        }
    }
}
