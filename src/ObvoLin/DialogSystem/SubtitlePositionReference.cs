/*
 * Lets code reach a scene object's SubtitlePosition through a shared asset. The behaviour
 * registers itself with its reference asset in Awake and unregisters in OnDestroy, and readers
 * check isValid before they read subtitlePosition. When the object is selected, gizmos draw the
 * subtitle radius in red, the offset line, and the response radius in magenta.
 */
using System;
using ObvoLin.Lipsync;
using UnityEngine;
using UnityEngine.Serialization;

namespace ObvoLin.DialogSystem
{
    [CreateAssetMenu(menuName = "ObvoLin/DialogSystem/Subtitle Position Reference")]
    public class SubtitlePositionReference : ScriptableObject
    {
        /// <summary>
        /// Not serialized, so a registration is never saved into the asset.
        /// </summary>
        [NonSerialized]
        private SubtitlePositionReferenceBehaviour _registeredBehaviour;

        /// <summary>
        /// This dereferences null when nothing is registered, so check isValid first.
        /// </summary>
        public SubtitlePosition subtitlePosition => _registeredBehaviour.subtitlePosition;

        public bool isValid => _registeredBehaviour != null;

        public void Register(SubtitlePositionReferenceBehaviour r)
        {
            _registeredBehaviour = r;
        }

        public void Unregister(SubtitlePositionReferenceBehaviour r)
        {
            // Only the registered behaviour can clear the slot, so destroying an older behaviour
            // does not wipe a newer registration.
            if (_registeredBehaviour == r)
            {
                _registeredBehaviour = null;
            }
        }
    }

    public class SubtitlePositionReferenceBehaviour : MonoBehaviour
    {
        [SerializeField]
        private SubtitlePositionReference _reference;

        [SerializeField]
        private SubtitlePosition _subtitlePosition;

        public SubtitlePosition subtitlePosition => _subtitlePosition;

        private void Awake()
        {
            _reference.Register(this);
        }

        private void OnDestroy()
        {
            _reference.Unregister(this);
        }

        protected void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(_subtitlePosition.position + _subtitlePosition.RadiusOffset, _subtitlePosition.SubtitleRadius);
            Gizmos.DrawLine(_subtitlePosition.position, _subtitlePosition.position + (Vector3)_subtitlePosition.Offset);
            
            Gizmos.color = Color.magenta;
            Gizmos.DrawWireSphere(_subtitlePosition.position + _subtitlePosition.RadiusOffset, _subtitlePosition.ResponseRadius);
        }
    }
}
