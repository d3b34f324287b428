/*
 * Keeps one directional light active at a time through static state shared by every instance; each
 * Awake registers that component's light.
 */
namespace ObvoLin.Lighting
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Awake also runs in the editor, so registration happens outside play mode too.
    /// </summary>
    [ExecuteInEditMode]
    public class DirectionalLightReference : MonoBehaviour
    {
        public static Light currentDirectionalLight { get; private set; }
        private static Light defaultDirectionalLight;

        public Light Light;

        private void Awake()
        {
            // Each Awake overwrites the shared default, so the last component to wake wins.
            defaultDirectionalLight = Light;
            SetDirectionalLight(defaultDirectionalLight);
        }

        /// <summary>
        /// Other light types are ignored, keeping the current light; switching disables the
        /// previous light, then enables the new one.
        /// </summary>
        public static void SetDirectionalLight(Light l)
        {
            // only accept directional light type
            if (l.type != LightType.Directional) return;

            // if nothing changed, do nothing
            if (currentDirectionalLight == l) return;

            if (currentDirectionalLight != null)
            {
                // disable old
                currentDirectionalLight.enabled = false;
            }

            // store
            currentDirectionalLight = l;

            if (currentDirectionalLight != null)
            {
                // enable new
                currentDirectionalLight.enabled = true;
            }
        }

        public static void SetValues(Vector3 eulerAngles, Color color, float intensity)
        {
            // Does nothing until a light is registered.
            if (currentDirectionalLight != null)
            {
                currentDirectionalLight.color = color;
                currentDirectionalLight.intensity = intensity;
                // World-space rotation sets the light's direction.
                currentDirectionalLight.transform.eulerAngles = eulerAngles;
            }
        }
    }
}
