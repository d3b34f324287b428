using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ObvoLin.Lighting
{
    /// <summary>
    /// Registry of the lights and shadows that are on, and of the directional light. Each frame
    /// UpdateLights marks which lights the camera sees and sends those lights, shadows, the
    /// directional light and the ambient light to shader globals.
    /// </summary>
    public static class LightSystemInternal
    {
        /// <summary>
        /// Sizes of the global arrays. Unity fixes a global array's size the first time it is set,
        /// so the arrays are always sent whole and the counts say how many entries are used.
        /// </summary>
        public const int MAX_LIGHTS = 16;
        public const int MAX_SHADOWS = 16;

        static readonly int _lightCountID = Shader.PropertyToID("_LightCount");
        static readonly int _lightPositionsID = Shader.PropertyToID("_LightPositions");
        static readonly int _lightBoundsID = Shader.PropertyToID("_LightBounds");
        static readonly int _lightAttenuationsID = Shader.PropertyToID("_LightAttenuations");
        static readonly int _lightSpotAnglesID = Shader.PropertyToID("_LightSpotAngles");
        static readonly int _lightTintsID = Shader.PropertyToID("_LightTints");
        static readonly int _lightDirectionsID = Shader.PropertyToID("_LightDirections");
        static readonly int _shadowCountID = Shader.PropertyToID("_ShadowCount");
        static readonly int _shadowPositionsID = Shader.PropertyToID("_ShadowPositions");
        static readonly int _shadowBoundsID = Shader.PropertyToID("_ShadowBounds");
        static readonly int _shadowAttenuationsID = Shader.PropertyToID("_ShadowAttenuations");
        static readonly int _directionalLightDirectionID = Shader.PropertyToID("_DirectionalLightDirection");
        static readonly int _directionalLightTintID = Shader.PropertyToID("_DirectionalLightTint");
        static readonly int _ambientLightID = Shader.PropertyToID("_AmbientLight");

        static readonly List<Light_PP> _lights = new List<Light_PP>();
        static readonly List<Shadow> _shadows = new List<Shadow>();
        static Light_PP _directionalLight;

        static readonly LightImportanceComparer _importanceComparer = new LightImportanceComparer();
        static readonly LightDistanceComparer _lightDistanceComparer = new LightDistanceComparer();
        static readonly ShadowDistanceComparer _shadowDistanceComparer = new ShadowDistanceComparer();

        static readonly Vector4[] _lightPositions = new Vector4[MAX_LIGHTS];
        static readonly Vector4[] _lightBounds = new Vector4[MAX_LIGHTS];
        static readonly Vector4[] _lightAttenuations = new Vector4[MAX_LIGHTS];
        static readonly Vector4[] _lightSpotAngles = new Vector4[MAX_LIGHTS];
        static readonly Vector4[] _lightTints = new Vector4[MAX_LIGHTS];
        static readonly Vector4[] _lightDirections = new Vector4[MAX_LIGHTS];
        static readonly Vector4[] _shadowPositions = new Vector4[MAX_SHADOWS];
        static readonly Vector4[] _shadowBounds = new Vector4[MAX_SHADOWS];
        static readonly Vector4[] _shadowAttenuations = new Vector4[MAX_SHADOWS];

        /// <summary>
        /// Sent to the shaders with every UpdateLights.
        /// </summary>
        public static Color AmbientLight { get; set; }

        /// <summary>
        /// Adding a light twice keeps one entry, moved to the end.
        /// </summary>
        public static void AddLight(Light_PP l)
        {
            _lights.Remove(l);
            _lights.Add(l);
        }

        public static void RemoveLight(Light_PP l)
        {
            _lights.Remove(l);
            l.isVisible = false;
        }

        /// <summary>
        /// The directional light is sent only while it is also added (on and enabled).
        /// </summary>
        public static void SetDirectionalLight(Light_PP l)
        {
            _directionalLight = l;
        }

        public static void AddShadow(Shadow s)
        {
            _shadows.Remove(s);
            _shadows.Add(s);
        }

        public static void RemoveShadow(Shadow s)
        {
            _shadows.Remove(s);
        }

        /// <summary>
        /// Lights (other than directional ones) and shadows whose bounds reach the camera's view
        /// are sorted, important lights first, then nearest to the camera first, and the first
        /// MAX_LIGHTS and MAX_SHADOWS are sent. Only the lights sent are marked visible.
        /// </summary>
        public static void UpdateLights(Camera cam)
        {
            Vector3 camPos = cam.transform.position;
            _lightDistanceComparer.CamPos = camPos;
            _shadowDistanceComparer.CamPos = camPos;

            List<Light_PP> lights = _lights.Where(l => !l.isDirectionalLight && IsInView(cam, l.bounds))
                .OrderBy(l => l, _importanceComparer).ThenBy(l => l, _lightDistanceComparer).ToList();
            for (int i = 0; i < _lights.Count; i++)
            {
                _lights[i].isVisible = false;
            }

            int lightCount = Mathf.Min(lights.Count, MAX_LIGHTS);
            for (int i = 0; i < lightCount; i++)
            {
                Light_PP l = lights[i];
                l.isVisible = true;
                _lightPositions[i] = l.lightPosition;
                _lightBounds[i] = l.lightBounds;
                _lightAttenuations[i] = l.lightAttenuation;
                _lightSpotAngles[i] = l.spotAngle;
                _lightTints[i] = l.tint;
                _lightDirections[i] = l.lightDirection;
            }
            Shader.SetGlobalInt(_lightCountID, lightCount);
            Shader.SetGlobalVectorArray(_lightPositionsID, _lightPositions);
            Shader.SetGlobalVectorArray(_lightBoundsID, _lightBounds);
            Shader.SetGlobalVectorArray(_lightAttenuationsID, _lightAttenuations);
            Shader.SetGlobalVectorArray(_lightSpotAnglesID, _lightSpotAngles);
            Shader.SetGlobalVectorArray(_lightTintsID, _lightTints);
            Shader.SetGlobalVectorArray(_lightDirectionsID, _lightDirections);

            List<Shadow> shadows = _shadows.Where(s => IsInView(cam, s.bounds)).OrderBy(s => s, _shadowDistanceComparer).ToList();
            int shadowCount = Mathf.Min(shadows.Count, MAX_SHADOWS);
            for (int i = 0; i < shadowCount; i++)
            {
                _shadowPositions[i] = shadows[i].lightPosition;
                _shadowBounds[i] = shadows[i].lightBounds;
                _shadowAttenuations[i] = shadows[i].lightAttenuation;
            }
            Shader.SetGlobalInt(_shadowCountID, shadowCount);
            Shader.SetGlobalVectorArray(_shadowPositionsID, _shadowPositions);
            Shader.SetGlobalVectorArray(_shadowBoundsID, _shadowBounds);
            Shader.SetGlobalVectorArray(_shadowAttenuationsID, _shadowAttenuations);

            // A zero direction (w = 0) tells the shaders there is no directional light.
            bool directional = _directionalLight != null && _lights.Contains(_directionalLight);
            Shader.SetGlobalVector(_directionalLightDirectionID, directional ? _directionalLight.directionalLightDirection : Vector4.zero);
            Shader.SetGlobalVector(_directionalLightTintID, directional ? _directionalLight.tint : Vector4.zero);

            Shader.SetGlobalColor(_ambientLightID, AmbientLight);
        }

        /// <summary>
        /// Compares the bounds with the camera's view rectangle at the depth of their centre, in
        /// world x and y, as for a 2D camera looking along z.
        /// </summary>
        static bool IsInView(Camera cam, Bounds b)
        {
            Transform t = cam.transform;
            float depth = Vector3.Dot(b.center - t.position, t.forward);
            Vector3 min = cam.ViewportToWorldPoint(new Vector3(0, 0, depth));
            Vector3 max = cam.ViewportToWorldPoint(new Vector3(1, 1, depth));
            return b.min.x <= max.x && b.max.x >= min.x && b.min.y <= max.y && b.max.y >= min.y;
        }
    }
}
