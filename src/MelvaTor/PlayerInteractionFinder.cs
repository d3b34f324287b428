using System.Collections.Generic;
using UnityEngine;
using Animation = ObvoLin.Animation;

namespace MelvaTor
{
    public class PlayerInteractionFinder : MonoBehaviour
    {
        protected List<InteractionEntryData> _interactions = new List<InteractionEntryData>();

        [SerializeField] private Transform _interactionCenter;
        [SerializeField] private float _interactionRadius;
        [SerializeField] private Rect _playerBounds;
        private Rect _runtimeBoundsLocal;

        [SerializeField] private LayerMask _interactionMask = default;
        [SerializeField] private float _angleSmall = 45;
        [SerializeField] private float _angleWide = 180;
        [SerializeField] private float _defaultInteractionDistance = 5;
        public LayerMask _mask;

        private ContactFilter2D filter2D;
        private Collider2D[] _interactionHits = new Collider2D[10];
        private RaycastHit2D[] _blockedHits = new RaycastHit2D[1];
        public List<InteractionEntryData> interactions => _interactions;
        private List<IInteractionEntry> _interactionsfound = new List<IInteractionEntry>();
        private List<IInteractionEntry> _interactionsLost = new List<IInteractionEntry>();

        public Rect runtimeRectLocal => _runtimeBoundsLocal;

        private float _addRotation = 0;

        /// <summary>
        /// Equality compares only interactionEntry. IsEqual also compares the range and
        /// interactable flags, which is what drives highlightChanged.
        /// </summary>
        public struct InteractionEntryData
        {
            public IInteractionEntry interactionEntry;
            public float Alpha;
            public Vector3 DistanceToPlayer;
            public bool IsInRange;
            public bool IsInteractable;
            public bool OverlapsPlayer;
            public bool InsideSmallArc;
            public bool InsideWideArc;
            public bool isValid => interactionEntry != null;
            public bool isValidAndInteractable => interactionEntry != null && IsInRange && IsInteractable;

            public void Reset()
            {
                this.interactionEntry = null;
                IsInRange = false;
                IsInteractable = false;
            }

            public override bool Equals(object obj) =>
                !(obj is InteractionEntryData) ? false : interactionEntry == ((InteractionEntryData)obj).interactionEntry;

            public static bool operator ==(InteractionEntryData a, InteractionEntryData b) => a.interactionEntry == b.interactionEntry;
            public static bool operator !=(InteractionEntryData a, InteractionEntryData b) => a.interactionEntry != b.interactionEntry;
            /// <summary>
            /// Throws when interactionEntry is null, so default or reset data must not be used as a
            /// hash key.
            /// </summary>
            public override int GetHashCode() => interactionEntry.GetHashCode();
            public bool IsEqual(in InteractionEntryData d) => this == d && IsInRange == d.IsInRange && IsInteractable == d.IsInteractable;
        }

        public void Init()
        {
            filter2D = new ContactFilter2D
            {
                useDepth = true,
                useLayerMask = true,
                layerMask = _interactionMask
            };

            _runtimeBoundsLocal = _playerBounds;
            // Moves the rect from a centered box to one whose position is its corner, so Contains
            // can test offsets relative to the interaction center.
            _runtimeBoundsLocal.position -= _runtimeBoundsLocal.size / 2f;

            _sorter = new InteractionSorter(this);
        }

        private void RefreshInteractionData()
        {
            for (int i = 0; i < _interactions.Count; i++)
            {
                InteractionEntryData d = _interactions[i];
                d.DistanceToPlayer = _interactions[i].interactionEntry.position - _interactionCenter.position;
                // z is zeroed so that depth differences do not count toward range or alpha.
                d.DistanceToPlayer.z = 0;
                // Facing None is passed, so the facing check here only passes for the Towards rule
                // when the player has no direction.
                d.IsInRange = d.interactionEntry.PlayerCanInteract(_interactionCenter.position, Animation.FacingDirection.None, d.DistanceToPlayer, _defaultInteractionDistance);
                d.IsInteractable = d.interactionEntry.isInteractable;
                d.OverlapsPlayer = _runtimeBoundsLocal.Contains(_interactions[i].interactionEntry.interactionUIPosition.Transform.position - _interactionCenter.position);
                // Angle between the object's direction and the aim direction, as an absolute value
                // in the range 0 to 180. With the default of 180, every object falls inside the
                // wide arc.
                float adiff = Mathf.Abs(Mathf.DeltaAngle(_addRotation, Vector2.SignedAngle(Vector2.right, d.DistanceToPlayer)));
                d.InsideSmallArc = adiff <= _angleSmall;
                d.InsideWideArc = adiff <= _angleWide;
                float radiusV = d.interactionEntry.GetInteractionRadius(_defaultInteractionDistance);
                // Alpha is 1 inside the interaction radius and falls to 0 at _interactionRadius.
                // For example, with a radius of 5, an outer radius of 9 and a distance of 7, alpha
                // is 0.5. If both radii are equal, this divides by zero.
                d.Alpha = 1 - Mathf.Clamp01((d.DistanceToPlayer.magnitude - radiusV) / (_interactionRadius - radiusV));
                _interactions[i] = d;
            }
        }

        public class InteractionSorter : IComparer<InteractionEntryData>
        {
            private PlayerInteractionFinder _finder;
            public Vector3 _centerPos;
            public float _innerAngle;
            public float _outerAngle;
            public float _addRotation;
            public float _defaultInteractionDistance;
            public Rect _playerBounds;
            public Animation.FacingDirection _facingDirection;

            public InteractionSorter(PlayerInteractionFinder finder)
            {
                _finder = finder;
                CacheValues();
            }

            public void CacheValues()
            {
                _centerPos = _finder._interactionCenter.position;
                _innerAngle = _finder._angleSmall;
                _outerAngle = _finder._angleWide;
                _addRotation = _finder._addRotation;
                _defaultInteractionDistance = _finder._defaultInteractionDistance;
                _playerBounds = _finder._runtimeBoundsLocal;
            }

            /// <summary>
            /// Ordering: in-range entries come first, then entries not overlapping the player, then
            /// entries inside the small arc by distance, then entries inside the wide arc, with
            /// distance breaking ties.
            /// </summary>
            int IComparer<InteractionEntryData>.Compare(InteractionEntryData a, InteractionEntryData b)
            {
                int compareIsInRange = b.IsInRange.CompareTo(a.IsInRange);
                if (compareIsInRange != 0)
                    return compareIsInRange;

                // False sorts before true, so entries overlapping the player's bounds are placed
                // after the others.
                int compareOverlapsPlayer = a.OverlapsPlayer.CompareTo(b.OverlapsPlayer);
                if (compareOverlapsPlayer != 0)
                    return compareOverlapsPlayer;            

                if (a.InsideSmallArc && b.InsideSmallArc)
                {
                    return a.DistanceToPlayer.sqrMagnitude.CompareTo(b.DistanceToPlayer.sqrMagnitude);
                }

                int compareInnerArc = b.InsideSmallArc.CompareTo(a.InsideSmallArc);
                if (compareInnerArc != 0)
                    return compareInnerArc;

                if (a.InsideWideArc == b.InsideWideArc)
                {
                    return a.DistanceToPlayer.sqrMagnitude.CompareTo(b.DistanceToPlayer.sqrMagnitude);
                }

                int compareOuterArc = b.InsideWideArc.CompareTo(a.InsideWideArc);
                return compareOuterArc;
            }
        }

        private InteractionSorter _sorter;
        private InteractionEntryData _current;
        private InteractionEntryData _previous;
        public ref InteractionEntryData currentHighlighted => ref _current;
        public ref InteractionEntryData previousHighlighted => ref _previous;
        public bool highlightChanged => !currentHighlighted.IsEqual(previousHighlighted);

        /// <summary>
        /// Only angle decides the order; the magnitudes, arc flags and colour computed above do not
        /// affect the result.
        /// </summary>
        private int SortOnInnerCone(IInteractionEntry a, IInteractionEntry b)
        {
            Vector3 a_dir = a.interactionUIPosition.Transform.position - _interactionCenter.position;
            Vector3 b_dir = b.interactionUIPosition.Transform.position - _interactionCenter.position;

            float a_mag = a_dir.magnitude;
            float b_mag = b_dir.magnitude;

            float a_angle = Vector2.SignedAngle(Vector2.right, a_dir);
            float b_angle = Vector2.SignedAngle(Vector2.right, b_dir);

            bool a_inner = Mathf.Abs(Mathf.DeltaAngle(_addRotation, a_angle)) <= _angleSmall;
            bool b_inner = Mathf.Abs(Mathf.DeltaAngle(_addRotation, b_angle)) <= _angleSmall;

            bool a_outer = Mathf.Abs(Mathf.DeltaAngle(_addRotation, a_angle)) <= _angleWide;
            bool b_outer = Mathf.Abs(Mathf.DeltaAngle(_addRotation, b_angle)) <= _angleWide;

            bool a_col = _runtimeBoundsLocal.Contains(a_dir);
            bool b_col = _runtimeBoundsLocal.Contains(b_dir);

            Color drawColor = Color.red;

            if (a_col)
                drawColor = Color.magenta;
            else if (a_inner)
                drawColor = Color.green;
            else if (a_outer)
                drawColor = Color.blue;
            return a_angle.CompareTo(b_angle);
        }

        public bool IsTouchingInteraction(IInteractionEntry t)
        {
            return _interactions.Exists(item => item.interactionEntry == t);
        }

        public void UpdateInteractions()
        {
            for (int i = 0; i < _interactions.Count; i++)
            {
                _interactions[i].interactionEntry.InteractionHovered();
            }
        }

        public void Clear()
        {
            _interactions.Clear();
        }

        private void OnDrawGizmosSelected()
        {
            if (!_interactionCenter) return;

            if (_interactionCenter)
            {
                Gizmos.color = Color.green;
                Gizmos.DrawWireSphere(_interactionCenter.position, _interactionRadius);
                Gizmos.DrawWireSphere(_interactionCenter.position, _defaultInteractionDistance);
                Gizmos.DrawWireCube(_interactionCenter.position, _playerBounds.size);

                Gizmos.color = Color.blue;
                GizmoCone(_angleSmall);

                Gizmos.color = Color.red;
                GizmoCone(_angleWide);

                if (Application.isPlaying)
                {

                }
            }
        }

        private void GizmoCone(float aDeg)
        {
            // Degrees are converted to radians. The mirrored line uses -a, which reflects across
            // the x axis and only matches the cone when _addRotation is 0.
            float a = ((_addRotation) + aDeg) / 180f * Mathf.PI;

            Vector3 dir = new Vector3(Mathf.Cos(a) * _interactionRadius, Mathf.Sin(a) * _interactionRadius);

            Vector3 dirMirror = new Vector3(Mathf.Cos(-a) * _interactionRadius, Mathf.Sin(-a) * _interactionRadius);
            Gizmos.DrawLine(_interactionCenter.position, _interactionCenter.position + dir);
            Gizmos.DrawLine(_interactionCenter.position, _interactionCenter.position + dirMirror);
        }
    }
}
