/*
 * Defines a light component for a custom light system: point, spot, rectangle or directional. Each
 * shape setter stores its value and calls RecalculateBounds, which refills the cached vectors read
 * by the GPU-facing getters: light bounds, scaled bounds, attenuation, spot falloff factors and a
 * world-space bounding box. Tint and intensity setters call ValuesChanged instead, which notifies
 * an attached LightCookie. Enabling, disabling and SetOn register or unregister the light with
 * LightSystemInternal through SetLightOn. RecalculateBounds reads m_transform, so Awake or Reset
 * must have run before any shape setter.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace ObvoLin.Lighting
{
    [ExecuteInEditMode]
    public class Light_PP : MonoBehaviour
    {
        /// <summary>
        /// Only Rectangle is marked in the position buffer: lightPosition writes w = 1 for it and 0
        /// for every other type.
        /// </summary>
        public enum eLightType
        {
            Point = 0
            , Spot = 1
            , Rectangle = 2
            , Directional = 3
        }

        #region Variables
        /// <summary>
        /// Static, so one flag covers every instance; it gates only the wireframe in
        /// OnDrawGizmosSelected.
        /// </summary>
        public static bool ShowBounds;
        public eLightType LightType;
        public bool Important = true;
        /// <summary>
        /// FormerlySerializedAs lets data saved under the old field name still load into this
        /// field, and Min stops the inspector from going below 0.1.
        /// </summary>
        [FormerlySerializedAs("Radius")]
        [SerializeField, Min(0.1f)]
        private float _radius = 1f;
        [FormerlySerializedAs("Height")]
        [SerializeField, Min(0.1f)]
        private float _height = 1f;
        [FormerlySerializedAs("Depth")]
        [SerializeField, Min(0.1f)]
        private float _depth = 1f;
        /// <summary>
        /// Raw per-axis scale; the scaleX, scaleY and scaleZ getters floor each axis at 0.1, but
        /// the scale getter returns it unclamped.
        /// </summary>
        [SerializeField]
        private Vector3 _scale = new Vector3(1, 1, 1);
        /// <summary>
        /// A fraction of the outer angle rather than degrees: innerAngleDeg is _innerAngle *
        /// _spotAngle, so 0.5 with a 45 degree spot gives 22.5 degrees.
        /// </summary>
        [Range(0, 1), SerializeField]
        private float _innerAngle;
        [Range(1, 179), FormerlySerializedAs("SpotAngle"), SerializeField]
        private float _spotAngle = 45;
        /// <summary>
        /// These caches are written only by RecalculateBounds and are serialized, so they keep
        /// their last computed values between sessions.
        /// </summary>
        [SerializeField]
        private Vector4 _lightBounds;
        [SerializeField]
        private Vector4 _scaledLightBounds;
        [SerializeField]
        private Vector4 _lightAttenuation;
        [SerializeField, HideInInspector]
        private Vector2 m_finalAngle = Vector2.zero;
        /// <summary>
        /// Stores where the bounds centre sits relative to the transform, so the bounds getter can
        /// follow a moving light without recomputing the box.
        /// </summary>
        [SerializeField, HideInInspector]
        private Vector3 m_boundsOffset = Vector3.zero;
        [SerializeField, HideInInspector]
        private Bounds m_bounds;
        [SerializeField, HideInInspector]
        private Transform m_transform = null;
        [Range(0, 10), SerializeField]
        private float Intensity = 1f;
        [Range(0.01f, 10), SerializeField]
        private float Power = 1f;
        [Range(0, 1), SerializeField]
        private float _attenuation;
        [Range(0, 1), SerializeField]
        private float _heightAttenuation;
        [Range(0, 1), SerializeField]
        private float _depthAttenuation;
        [SerializeField]
        private Color Tint;
        /// <summary>
        /// This is the requested on state; the light is only registered when this is true and the
        /// object is also active and enabled.
        /// </summary>
        [FormerlySerializedAs("IsOn")]
        [SerializeField]
        private bool m_isOn = false;
        /// <summary>
        /// When this is assigned, IsOverlapping tests against this collider instead of the bounding
        /// box.
        /// </summary>
        public Collider2D OverlapCollider;
        [SerializeField]
        private LightCookie _cookie;
        /// <summary>
        /// Only read here by OnDrawGizmos, where it picks the on or off icon.
        /// </summary>
        public bool isVisible = false;
        #endregion

        #region Properties
        public Vector3 scale
        {
            get => _scale;
            set
            {
                _scale = value;
                RecalculateBounds();
            }
        }
        public float scaleX
        {
            get => Mathf.Max(_scale.x, 0.1f);
            set
            {
                _scale.x = Mathf.Max(value, 0.1f);
                RecalculateBounds();
            }
        }
        public float scaleY
        {
            get => Mathf.Max(_scale.y, 0.1f);
            set
            {
                _scale.y = Mathf.Max(value, 0.1f);
                RecalculateBounds();
            }
        }

        public float scaleZ
        {
            get => Mathf.Max(_scale.z, 0.1f);
            set
            {
                _scale.z = Mathf.Max(value, 0.1f);
                RecalculateBounds();
            }
        }

        public bool isSpotLight { get { return LightType == eLightType.Spot; } }
        public bool isDirectionalLight { get { return LightType == eLightType.Directional; } }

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
        /// Outer angle property
        /// </summary>
        public float spotAngleDeg
        {
            get => _spotAngle;
            set
            {
                _spotAngle = Mathf.Clamp(value, 0, 179);
                RecalculateBounds();
            }
        }

        /// <summary>
        /// Inner angle property
        /// </summary>
        public float innerAngleDeg
        {
            get => _innerAngle * _spotAngle;
            set
            {
                // Stored as a ratio of the outer angle, e.g. 30 with a 60 degree spot gives 0.5;
                // any value above the outer angle clamps to 1.
                _innerAngle = Mathf.Clamp01(value / _spotAngle);
                RecalculateBounds();
            }
        }

        /// <summary>
        /// Bounding box of this light source
        /// </summary>
        public Bounds bounds
        {
            get
            {
                // Re-centres on the current position plus the stored offset, so translation needs
                // no recalculation, while size changes such as a spot's rotation still do.
                m_bounds.center = m_transform.position + m_boundsOffset;
                return m_bounds;
            }
        }

        /// <summary>
        /// Returns buffer value for GPU light data, with 3 valid values (x,y,z) of the light's position,
        /// and the fourth value (W) is the light's type.
        /// </summary>
        public Vector4 lightPosition
        {
            get
            {
                Vector4 pos = m_transform.position;
                pos.w = LightType == eLightType.Rectangle ? 1 : 0;
                return pos;
            }
        }
        public Vector4 lightBounds { get { return _lightBounds; } }
        private Vector4 scaledLightBounds { get { return _scaledLightBounds; } }
        /// <summary>
        /// Returns buffer value for GPU light data, with 3 valid values (x,y,z) of the light's direction.
        /// </summary>
        public Vector3 lightDirection { get { return m_transform.right; } }
        /// <summary>
        /// Returns buffer value for GPU light data, with 3 valid values (x,y,z) of the DIRECTIONAL light's direction.
        /// The W value is to identify it as a directional light to the GPU.
        /// </summary>
        public Vector4 directionalLightDirection
        {
            get
            {
                // Uses the transform's right axis as the light direction; w = 1 tells the GPU this
                // is a directional light.
                Vector4 dir = m_transform.right;
                dir.w = 1;
                return dir;
            }
        }

        public Vector4 lightAttenuation { get { return _lightAttenuation; } }
        public Vector2 spotAngle { get { return m_finalAngle; } }

        /// <summary>
        /// Light Intensity. Wise to use this instead of tint to preserve HDR information.
        /// </summary>
        public float intensity
        {
            get => Intensity;
            set
            {
                Intensity = value;
                ValuesChanged();
            }
        }

        public float power
        {
            get => Power;
            set
            {
                Power = value;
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
        /// Tint of the light. The returned value factors in intensity, as a workaround for Vector4.
        /// It returns standard HDR color values, even if the assigned color was not in HDR. Therefore
        /// it will have values above 1 if Intensity is above 1.
        /// </summary>
        public Vector4 tint
        {
            get
            {
                // Color times float scales all four channels, so (1, 0.5, 0, 1) at intensity 2
                // gives (2, 1, 0, 2), alpha included.
                return Tint * Intensity;
            }
            set
            {
                Tint = value;
                ValuesChanged();
            }
        }

        /// <summary>
        /// Get the tint without the intensity multiplier. Does not not return an HDR color if assigned with one.
        /// If you want the final light color, use <see cref="tint"/>
        /// </summary>
        public Vector4 tintUnscaled
        {
            get
            {
                return Tint;
            }
            set
            {
                Tint = value;
                ValuesChanged();
            }
        }

        /// <summary>
        /// Tint as a color object. Useful for getting and assigning a HDR color if needed. If you need to compare the tint
        /// to any vector, favor <see cref="tint"/> over this function however, because the HDR color's values might not be accurate
        /// to compare.
        /// </summary>
        public Color tintColor
        {
            get => Tint;
            set
            {
                Tint = value;
                ValuesChanged();
            }
        }

        public bool IsOn { get { return m_isOn; } }
        #endregion

        #region Methods
        public Vector4 RefreshLightBounds()
        {
            // Gives the unattenuated core. For a rectangle, x and y are scaled radius and height
            // and w is depth (unscaled), each minus its attenuated share and floored at 0.1; z
            // carries Power. For other types the radius fills x, y and w. Example: radius 2,
            // attenuation 0.25, scaleX 1 gives 1.5.
            if (LightType == eLightType.Rectangle) return new Vector4(Mathf.Max(_radius * (1 - _attenuation) * scaleX, 0.1f), Mathf.Max(_height * (1 - _heightAttenuation) * scaleY, 0.1f), Power, Mathf.Max(_depth * (1 - _depthAttenuation), 0.1f));
            else
            {
                float rad = Mathf.Max(_radius * (1 - _attenuation) * scaleX, 0.1f);
                return new Vector4(rad, rad, Power, rad);
            }
        }

        public Vector4 RefreshScaledLightBounds()
        {
            // Same layout as RefreshLightBounds but without attenuation, so this is the full
            // extent that RefreshBounds sizes the box from.
            if (LightType == eLightType.Rectangle) return new Vector4(Mathf.Max(_radius * scaleX, 0.1f), Mathf.Max(_height * scaleY, 0.1f), Power, Mathf.Max(_depth, 0.1f));
            else
            {
                float rad = Mathf.Max(_radius * scaleX, 0.1f);
                return new Vector4(rad, rad, Power, rad);
            }
        }

        public Vector4 RefreshAttenuations()
        {
            // The attenuated share of each extent, with z set to 0. Radius 2 with attenuation 0.25
            // gives 0.5, which adds to the 1.5 from RefreshLightBounds to make the full 2, unless
            // the 0.1 floor applies.
            if (LightType == eLightType.Rectangle) return new Vector4(_radius * _attenuation * scaleX, _height * _heightAttenuation * scaleY, 0, _depth * _depthAttenuation);
            else
            {
                float rad = _radius * _attenuation * scaleX;
                return new Vector4(rad, rad, 0, rad);
            }
        }

        public void ValuesChanged()
        {
            // Unity's bool conversion on the cookie skips the call when no cookie is assigned or
            // it has been destroyed.
            if (_cookie) _cookie.OnLightChanged(this);
        }

        public void IsOnChanged()
        {
            // Re-applies the stored on state only while the object is active in the hierarchy;
            // otherwise OnEnable applies it later.
            if (gameObject.activeInHierarchy) SetLightOn(IsOn);
        }

        /// <summary>
        /// RefreshBounds reads _scaledLightBounds, so that cache must be filled first. Needs
        /// m_transform, which is set in Awake and Reset.
        /// </summary>
        private void RecalculateBounds()
        {
            m_bounds.center = m_transform.position;
            _lightBounds = RefreshLightBounds();
            _scaledLightBounds = RefreshScaledLightBounds();
            _lightAttenuation = RefreshAttenuations();
            // The falloff factors depend only on the two angles, so their position in this
            // sequence does not matter.
            m_finalAngle = CalculateSpotAngle();
            m_bounds = RefreshBounds(out m_boundsOffset);
        }

        /// <summary>
        /// A Directional light matches no branch, so its box keeps zero size. A point light gets a
        /// cube of side twice the scaled radius; e.g. radius 1.5 gives side 3.
        /// </summary>
        public Bounds RefreshBounds(out Vector3 offset)
        {
            Bounds b = new Bounds();
            b.center = m_transform.position;

            if (LightType == eLightType.Point)
            {
                b.size = new Vector3(scaledLightBounds.x * 2, scaledLightBounds.x * 2, scaledLightBounds.x * 2);
            }
            else if (LightType == eLightType.Spot)
            {
                // Outer cone bounds
                b.size = Vector3.zero;
                // Starts from a zero-size box at the apex, so the result covers the apex plus each
                // sampled rim circle.
                b.Encapsulate(m_transform.position);
                EncapsulateCone(ref b, _spotAngle);
                EncapsulateCone(ref b, _innerAngle);
            }
            else if (LightType == eLightType.Rectangle)
            {
                b.size = new Vector3(scaledLightBounds.x * 2, scaledLightBounds.y * 2, scaledLightBounds.w * 2);
            }

            // Returned so the bounds getter can rebuild the centre from the live position.
            offset = b.center - m_transform.position;
            return b;
        }

        /// <summary>
        /// Converts the full cone angle to a half angle in radians. It places the rim circle h1 *
        /// scaleX along transform.right with radius r1, in the plane of forward and up. Example: 90
        /// degrees, radius 1, scaleX 1 gives thetaHalf = pi/4, with h1 and r1 both about 0.707.
        /// </summary>
        void EncapsulateCone(ref Bounds b, float angle)
        {
            // Angle calculations
            var thetaHalf = (angle) / 2.0f / 180 * Mathf.PI;
            var cos = Mathf.Cos(thetaHalf);

            float coneLenAdj = radius;
            var h1 = (cos) * coneLenAdj;
            // Circle radius
            var r1 = Mathf.Sin(thetaHalf) * coneLenAdj * scaleX;

            var center1 = transform.position + transform.right * h1 * scaleX;

            // Samples 16 rim points at 22.5 degree steps, including the four at multiples of 90
            // degrees.
            for (int i = 0; i < 16; i++)
            {
                var p = Mathf.PI * 2 * ((float)i / 16);

                var point = center1 + Mathf.Cos(p) * r1 * transform.forward + Mathf.Sin(p) * r1 * transform.up;
                b.Encapsulate(point);
            }
        }

        /// <summary>
        /// Returns (x, y) so that x * c + y equals (c - cosHalf) / (r2 - cosHalf): 0 at the outer
        /// edge and 1 at the inner edge. The inner edge is the angle whose tangent is _innerAngle
        /// times the outer tangent. Example: spot 90 and inner 0.5 give cosHalf 0.707 and r2 0.894,
        /// so x is about 5.34 and y about -3.78.
        /// </summary>
        public Vector2 CalculateSpotAngle()
        {
            // Angle calculations
            var thetaHalf = _spotAngle / 2.0f / 180 * Mathf.PI;

            var cosHalf = Mathf.Cos(thetaHalf);
            var tanHalf = Mathf.Tan(thetaHalf);

            var r2 = Mathf.Cos(Mathf.Atan(_innerAngle * tanHalf));

            // When _innerAngle is 1, r2 equals cosHalf; the 0.001 floor then keeps x at 1000
            // instead of dividing by zero.
            var decr = Mathf.Max(r2 - cosHalf, 0.001f);

            Vector2 final;
            final.x = 1 / decr;
            final.y = -cosHalf * final.x;
            return final;
        }

        void Awake()
        {
            // Caches the transform so RecalculateBounds and the position getters avoid the
            // transform lookup.
            m_transform = transform;
        }

        void Reset()
        {
            // Reset runs when the component is added in the editor, so the cache is filled before
            // Awake could run.
            m_transform = transform;
        }

        /// <summary>
        /// An empty hook for subclasses; nothing runs here.
        /// </summary>
        protected virtual void OnValidate()
        {
        }

        void OnDestroy()
        {
            // Unregisters on destruction so the light system drops this component even if it was
            // still on.
            LightSystemInternal.RemoveLight(this);
        }

        /// <summary>
        /// Always records the requested state, but registers or unregisters only while active and
        /// enabled; otherwise OnEnable picks up m_isOn later.
        /// </summary>
        public void SetOn(bool on)
        {
            m_isOn = on;
            if (isActiveAndEnabled)
                SetLightOn(on);
        }

        private void SetLightOn(bool on)
        {
            if (on)
                LightSystemInternal.AddLight(this);
            else
                LightSystemInternal.RemoveLight(this);

            // Runs on both add and remove, so the cookie sees every on or off transition.
            ValuesChanged();
        }
        #endregion

        #region Virtual Methods
        public virtual void Toggle(bool on)
        {
            SetOn(on);
        }

        public virtual void OnEnable()
        {
            // Registers according to the stored state, so a light switched off stays off after
            // being re-enabled.
            SetLightOn(IsOn);
        }

        public virtual void OnDisable()
        {
            // Unregisters without touching m_isOn, so the next OnEnable restores the previous
            // state.
            SetLightOn(false);
        }
        #endregion

        #region Utility
        public static void SetAsDirectionalLight(Light_PP l)
        {
            // A null or non-directional light clears the system's directional light instead of
            // setting it.
            if (l != null && l.isDirectionalLight)
            {
                LightSystemInternal.SetDirectionalLight(l);
            }
            else LightSystemInternal.SetDirectionalLight(null);
        }

        public bool IsOverlapping(Vector3 point)
        {
            // With no collider, this falls back to the axis-aligned bounding box from the bounds
            // getter.
            if (OverlapCollider == null)
                return bounds.Contains(point);
            else return OverlapCollider.OverlapPoint(point);
        }

        public float GetLightIntensity(Vector3 pos)
        {
            // The position is ignored; the result is the raw intensity, without falloff or tint.
            return Intensity;
        }

        void GetSpotAnglePoints(out Vector2 point1, out Vector2 point2, out Vector3 mid, float r)
        {
            // Works in the XY plane, taking the light's heading from its z rotation, and returns
            // the two outer-edge points at distance r plus a point r along transform.right.
            float angleRad = m_transform.eulerAngles.z / 180.0f * Mathf.PI;
            float angle = _spotAngle / 2 / 180.0f * Mathf.PI;

            Vector3 pos1 = new Vector3(Mathf.Cos(angleRad + angle) * r, Mathf.Sin(angleRad + angle) * r) + m_transform.position;
            Vector3 pos2 = new Vector3(Mathf.Cos(angleRad - angle) * r, Mathf.Sin(angleRad - angle) * r) + m_transform.position;
            point1 = pos1;
            point2 = pos2;
            mid = m_transform.position + m_transform.right * r;
            mid.z += (point2.y / 2);
        }
        #endregion

        #region Debugging
        void OnDrawGizmos()
        {
            Gizmos.DrawIcon(transform.position, isVisible ? "ObvoLin/lightIcon" : "ObvoLin/lightIcon_off", false);
            if (isDirectionalLight)
            {
                Gizmos.color = Color.yellow;
                // Draws eight parallel lines, each 5 units long along right, starting from a
                // circle of radius 0.5 around the light.
                float sides = 8;
                for (int i = 0; i < sides; i++)
                {
                    var p = Mathf.PI * 2 * (i / sides);

                    Vector3 point = transform.forward * Mathf.Cos(p) * 0.5f + transform.up * Mathf.Sin(p) * 0.5f;
                    Gizmos.DrawLine(transform.position + point, transform.position + point + transform.right * 5);
                }
            }
        }

        void OnDrawGizmosSelected()
        {
            if (ShowBounds)
            {
                Gizmos.color = Color.yellow;
                Bounds b = bounds;
                Gizmos.DrawWireCube(b.center, b.size);
            }
        }

        void DrawSpotGizmos(float r, int numSegments = 50)
        {
            float angleRad = m_transform.eulerAngles.z / 180.0f * Mathf.PI;
            float angle = _spotAngle / 2 / 180.0f * Mathf.PI;

            // Despite its name, this holds the full spot angle in radians, so the segments
            // together span the whole cone.
            float halfFOVRad = angle * 2;

            // Example: a 45 degree spot with 50 segments gives chords of 0.9 degrees each along an
            // arc of radius r in the XY plane.
            float segmentAngleRad = halfFOVRad / numSegments;

            // Draw the segments of the cone
            for (int i = 0; i < numSegments; i++)
            {
                float startAngle = -angle + segmentAngleRad * i;
                float endAngle = -angle + segmentAngleRad * (i + 1);

                // Calculate the end points of this segment
                Vector3 point1 = new Vector3(Mathf.Cos(angleRad + startAngle) * r, Mathf.Sin(angleRad + startAngle) * r) + m_transform.position;
                Vector3 point2 = new Vector3(Mathf.Cos(angleRad + endAngle) * r, Mathf.Sin(angleRad + endAngle) * r) + m_transform.position;

                Gizmos.DrawLine(point1, point2);
            }
        }
        #endregion
    }
}
