/*
 * Registers a 2D shadow-casting light with LightSystemInternal and packs its shape into the
 * Vector4s a renderer reads. The property setters keep three cached values in step through
 * RecalculateBounds: the solid inner extents (`lightBounds`), the fade widths (`lightAttenuation`)
 * and a world-space box (`bounds`) that covers the full extents. In each vector, x holds the
 * radius, y the height, z the Intensity and w the depth. Registration follows the component's
 * lifetime: it is added on enable when the serialized on-flag is set, and removed on disable.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace ObvoLin.Lighting
{
    [ExecuteInEditMode]
    public class Shadow : MonoBehaviour
    {
        public enum eShadowType
        {
            Point,
            Rectangle
        };

        public eShadowType ShadowType = eShadowType.Point;

        /// <summary>
        /// [Min] limits only Inspector input. The property setters accept any value, and the
        /// Refresh methods clamp to 0.1 themselves.
        /// </summary>
        [SerializeField] [Min(0.1f)] [FormerlySerializedAs("Radius")] private float _radius = 1.0f;

        [SerializeField] [Min(0.1f)] [FormerlySerializedAs("Height")]
        private float _height = 1.0f;

        [SerializeField] [Min(0.1f)] [FormerlySerializedAs("Depth")]
        private float _depth = 1.0f;

        /// <summary>
        /// Cached result of RefreshLightBounds. Only the property setters refresh it, so changing
        /// ShadowType or Intensity directly leaves it stale until some setter runs.
        /// </summary>
        [SerializeField]
        private Vector4 _lightBounds;

        [SerializeField] [Range(0.0f, 1.0f)] private float _attenuation = 0.5f;
        [SerializeField] [Range(0.0f, 1.0f)] private float _heightAttenuation = 0.5f;
        [SerializeField] [Range(0.0f, 1.0f)] private float _depthAttenuation = 0.5f;

        /// <summary>
        /// Cached result of RefreshAttenuations, refreshed on the same path as _lightBounds.
        /// </summary>
        [SerializeField]
        private Vector4 _lightAttenuation;

        public float radius
        {
            get => _radius;
            set
            {
                _radius = value;
                RecalculateBounds();
            }
        }

        public float height
        {
            get => _height;
            set
            {
                _height = value;
                RecalculateBounds();
            }
        }

        public float depth
        {
            get => _depth;
            set
            {
                _depth = value;
                RecalculateBounds();
            }
        }

        /// <summary>
        /// Distance from the transform to the box center, written by RefreshBounds. Because the box
        /// is centered on transform.position there, the distance comes out zero.
        /// </summary>
        [HideInInspector] [SerializeField]
        private Vector3 m_boundsOffset = Vector3.zero;

        [HideInInspector] [SerializeField]
        private Bounds m_bounds = new Bounds();

        /// <summary>
        /// Re-centers the cached box on the current position on each read, so moving the object
        /// needs no recalculation. The size, however, only changes through RecalculateBounds.
        /// </summary>
        public Bounds bounds
        {
            get
            {
                m_bounds.center = transform.position + m_boundsOffset;
                return m_bounds;
            }
        }

        public float Intensity = 1.0f;

        /// <summary>
        /// The light position.
        /// </summary>
        public Vector4 lightPosition
        {
            // w marks the shape for shader use: 1 for Rectangle and 0 for Point.
            get
            {
                Vector4 pos = transform.position;
                pos.w = ShadowType == eShadowType.Rectangle ? 1 : 0;
                return pos;
            }
        }

        /// <summary>
        /// The light bounds.
        /// </summary>
        public Vector4 lightBounds
        {
            get
            {
                return _lightBounds;
            }
        }

        public float attenuation
        {
            get => _attenuation;
            set
            {
                _attenuation = value;
                RecalculateBounds();
            }
        }

        public float heightAttenuation
        {
            get => _heightAttenuation;
            set
            {
                _heightAttenuation = value;
                RecalculateBounds();
            }
        }

        public float depthAttenuation
        {
            get => _depthAttenuation;
            set
            {
                _depthAttenuation = value;
                RecalculateBounds();
            }
        }

        /// <summary>
        /// The light attenuation.
        /// </summary>
        public Vector4 lightAttenuation
        {
            get { return _lightAttenuation; }
        }

        /// <summary>
        /// The Inspector sets this and nothing here changes it. OnEnable and IsOnChanged read it to
        /// decide whether to register.
        /// </summary>
        [SerializeField] [FormerlySerializedAs("IsOn")]
        private bool m_isOn = false;

        public bool IsOn
        {
            get => m_isOn;
        }

        public Collider2D OverlapCollider;

        /// <summary>
        /// Returns the hard inner extents, each the full size minus its fade share and floored at
        /// 0.1. For example, radius 2 with attenuation 0.5 gives max(2*0.5, 0.1) = 1. A Point light
        /// copies its radius result into x, y and w.
        /// </summary>
        public Vector4 RefreshLightBounds()
        {
            if (ShadowType == eShadowType.Rectangle)
            {
                return new Vector4(
                    Mathf.Max(_radius * (1 - _attenuation), 0.1f),
                    Mathf.Max(_height * (1 - _heightAttenuation), 0.1f),
                    Intensity,
                    Mathf.Max(_depth * (1 - _depthAttenuation), 0.1f)
                );
            }
            else
            {
                float hardSolidRadius = Mathf.Max(_radius * (1 - _attenuation), 0.1f);

                return new Vector4(
                    hardSolidRadius,
                    hardSolidRadius,
                    Intensity,
                    hardSolidRadius
                );
            }
        }

        /// <summary>
        /// Re-applies the serialized flag, but only while the object is active, so an inactive
        /// shadow is not registered. OnEnable applies the flag later.
        /// </summary>
        public void IsOnChanged()
        {
            if (gameObject.activeInHierarchy)
                SetOn(IsOn);
        }

        /// <summary>
        /// Order matters here: the two light vectors are computed before the box, although the box
        /// itself is built only from the full, unattenuated sizes.
        /// </summary>
        private void RecalculateBounds()
        {
            m_bounds.center = transform.position;
            _lightBounds = RefreshLightBounds();
            _lightAttenuation = RefreshAttenuations();
            m_bounds = RefreshBounds(out m_boundsOffset);
        }

        /// <summary>
        /// The box spans twice the full extents, from RefreshScaledLightBounds. For example, radius
        /// 2 gives a 4x4x4 Point box, and radius 2, height 1, depth 3 give a 4x2x6 Rectangle box.
        /// </summary>
        public Bounds RefreshBounds(out Vector3 offset)
        {
            Bounds newBounds = new Bounds();

            newBounds.center = transform.position;
            Vector4 bounds = RefreshScaledLightBounds();

            if (ShadowType == eShadowType.Point)
            {
                newBounds.size = new Vector3(bounds.x * 2, bounds.x * 2, bounds.x * 2);
            }
            else if (ShadowType == eShadowType.Rectangle)
            {
                newBounds.size = new Vector3(bounds.x * 2, bounds.y * 2, bounds.w * 2);
            }

            offset = newBounds.center - transform.position;
            return newBounds;
        }

        /// <summary>
        /// Same packing as RefreshLightBounds, but it uses the full sizes floored at 0.1 with no
        /// attenuation removed.
        /// </summary>
        public Vector4 RefreshScaledLightBounds()
        {
            if (ShadowType == eShadowType.Rectangle)
            {
                return new Vector4(
                    Mathf.Max(_radius, 0.1f),
                    Mathf.Max(_height, 0.1f),
                    Intensity,
                    Mathf.Max(_depth, 0.1f)
                );
            }
            else
            {
                float fullRadius = Mathf.Max(_radius, 0.1f);

                return new Vector4(
                    fullRadius,
                    fullRadius,
                    Intensity,
                    fullRadius
                );
            }
        }

        /// <summary>
        /// The fade width is size times attenuation, with no floor. For example, radius 2 with
        /// attenuation 0.5 gives 1, so the solid part and the fade part add back up to the radius.
        /// </summary>
        public Vector4 RefreshAttenuations()
        {
            if (ShadowType == eShadowType.Rectangle)
            {
                return new Vector4(
                    _radius * _attenuation,
                    _height * _heightAttenuation,
                    Intensity,
                    _depth * _depthAttenuation
                );
            }
            else
            {
                float fadeWidth = _radius * _attenuation;

                return new Vector4(
                    fadeWidth,
                    fadeWidth,
                    Intensity,
                    fadeWidth
                );
            }
        }

        protected virtual void OnValidate()
        {
        }

        /// <summary>
        /// Registers or unregisters without touching the serialized flag, so the next OnEnable or
        /// IsOnChanged call applies that flag again.
        /// </summary>
        public virtual void Toggle(bool on)
        {
            SetOn(on);
        }

        public void SetOn(bool on)
        {
            if(on)
                LightSystemInternal.AddShadow(this);
            else
                LightSystemInternal.RemoveShadow(this);
        }

        /// <summary>
        /// Each enable registers only when the flag is set. OnDisable always unregisters, so a
        /// disabled shadow is never left in the system.
        /// </summary>
        public virtual void OnEnable()
        {
            SetOn(IsOn);
        }

        public virtual void OnDisable()
        {
            SetOn(false);
        }

        private void OnDrawGizmos()
        {
            Gizmos.DrawIcon(transform.position, "ObvoLin/shadowIcon", false);
        }

        /// <summary>
        /// Uses the cached m_bounds.center from the last recalculation, not the position-following
        /// `bounds` getter.
        /// </summary>
        private void OnDrawGizmosSelected()
        {
            if (ShadowType == eShadowType.Point)
            {
                Gizmos.DrawWireSphere(transform.position, _radius);
                Gizmos.DrawWireSphere(transform.position, _attenuation);
            }
            else if (ShadowType == eShadowType.Rectangle)
            {
                Gizmos.DrawWireCube(m_bounds.center, new Vector3(_attenuation * 2, _heightAttenuation * 2));

            }

            // The yellow box is the culling volume that RefreshBounds last produced.
            Gizmos.color = Color.yellow;
            Gizmos.DrawWireCube(m_bounds.center, m_bounds.size);
        }
    }
}
