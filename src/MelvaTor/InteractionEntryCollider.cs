using UnityEngine;

namespace MelvaTor
{
    public class InteractionEntryCollider : MonoBehaviour
    {
        [SerializeField] private InteractionEntry _entry;
        [SerializeField] private InteractionEntry[] _extraEntries;
        [SerializeField] private Collider2D[] _colliders;
        public bool PlayerGrounded;
        public bool TouchingCollider;
        public Transform TouchingGround;

        public InteractionEntry entry => _entry;

        public InteractionEntry[] extraEntries => _extraEntries;

        /// <summary>
        /// The argument e is not used. Colliders stay on while any of the main or extra entries has
        /// an enabled interaction, so several entries can share one set of colliders.
        /// </summary>
        public void SetEnabled(bool e)
        {
            bool enabled = _entry.isInteractionEnabled;
            for (int x = 0; x < _extraEntries.Length; x++)
            {
                enabled |= _extraEntries[x].isInteractionEnabled;
            }

            for (int i = 0; i < _colliders.Length; i++)
            {
                _colliders[i].enabled = enabled;
            }
        }
    }
}
