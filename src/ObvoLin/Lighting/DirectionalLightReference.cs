namespace ObvoLin.Lighting
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    [ExecuteInEditMode]
    public class DirectionalLightReference : MonoBehaviour
    {
        public static Light currentDirectionalLight { get; private set; }
        private static Light defaultDirectionalLight;

        public Light Light;

        private void Awake()
        {
            // This component's light becomes the default, and the only enabled directional light,
            // when it wakes.
            defaultDirectionalLight = Light;
            SetDirectionalLight(defaultDirectionalLight);
        }

        public static void SetDirectionalLight(Light l)
        {
            // only accept directional light type
            if (l.type != LightType.Directional) return;

            // if nothing changed, do nothing
            if (currentDirectionalLight == l) return;

            // Only one directional light stays enabled, so the previous one is switched off before
            // replacing it.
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
            if (currentDirectionalLight != null)
            {
                currentDirectionalLight.color = color;
                currentDirectionalLight.intensity = intensity;
                // World-space angles in degrees.
                currentDirectionalLight.transform.eulerAngles = eulerAngles;
            }
        }
    }

    public class LightCookie : MonoBehaviour
    {
        [SerializeField]
        private MeshRenderer _mesh;
        [SerializeField]
        private string _shaderProperty = "_Color";
        [SerializeField]
        private float _multiplier = 1;

        private MaterialPropertyBlock _materialBlock;

        public void OnLightChanged(LightWrapper light)
        {
            if (_materialBlock == null)
                _materialBlock = new MaterialPropertyBlock();

            // When the lamp is off the glow mesh is hidden and its colour is left as it was.
            _mesh.enabled = light.isActuallyOn;

            if (light.isActuallyOn)
            {
                // Alpha is scaled too; colour (1, 0.5, 0, 1), intensity 2 and multiplier 0.5 give
                // (1, 0.5, 0, 1).
                Color c = light.lightColor * light.intensity * _multiplier;

                // Reading the block first keeps any other properties already set on this renderer.
                _mesh.GetPropertyBlock(_materialBlock);
                _materialBlock.SetColor(_shaderProperty, c);
                _mesh.SetPropertyBlock(_materialBlock);
            }
        }

        public void OnLightChanged(Light_PP l)
        {
            if (_materialBlock == null)
                _materialBlock = new MaterialPropertyBlock();

            _mesh.enabled = l.IsOn;

            if (l.IsOn)
            {
                Color c = l.tintColor * l.intensity * _multiplier;

                _mesh.GetPropertyBlock(_materialBlock);
                _materialBlock.SetColor(_shaderProperty, c);
                _mesh.SetPropertyBlock(_materialBlock);
            }
        }
    }

    public class LightDistanceComparer : IComparer<Light_PP>
    {
        public Vector3 CamPos;

        public int Compare(Light_PP x, Light_PP y)
        {
            // Lights whose importance differs sort important first, so distance only orders lights
            // that share the same importance.
            if (x.Important != y.Important) return y.Important.CompareTo(x.Important);
            // Squared distance keeps the same order as true distance without a square root; nearer
            // lights sort first.
            float dx = (x.transform.position - CamPos).sqrMagnitude;
            return dx.CompareTo((y.transform.position - CamPos).sqrMagnitude);
        }
    }

    public class LightImportanceComparer : IComparer<Light_PP>
    {
        public int Compare(Light_PP x, Light_PP y)
        {
            // Arguments are swapped so that important lights (true) sort before unimportant ones.
            return y.Important.CompareTo(x.Important);
        }
    }

    public class ShadowDistanceComparer : IComparer<Shadow>
    {
        public Vector3 CamPos;

        public int Compare(Shadow x, Shadow y)
        {
            float dx = (x.transform.position - CamPos).sqrMagnitude;
            return dx.CompareTo((y.transform.position - CamPos).sqrMagnitude);
        }
    }
}
