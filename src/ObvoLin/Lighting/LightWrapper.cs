using UnityEngine;

namespace ObvoLin.Lighting
{
    /// <summary>
    /// A Unity light seen through the values a LightCookie reads.
    /// </summary>
    public class LightWrapper : MonoBehaviour
    {
        [SerializeField]
        private Light _light;

        /// <summary>
        /// On only while the light component is enabled on an active object.
        /// </summary>
        public bool isActuallyOn => _light.isActiveAndEnabled;
        public Color lightColor => _light.color;
        public float intensity => _light.intensity;
    }
}
