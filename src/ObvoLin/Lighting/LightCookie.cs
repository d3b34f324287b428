/*
 * Shows or hides a mesh to match a light, taking either a LightWrapper or a Light_PP. While the
 * light is on, it tints the mesh with the light's colour times its intensity times _multiplier,
 * using a per-renderer property block so the shared material stays unchanged.
 */
namespace ObvoLin.Lighting
{
    using UnityEngine;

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
            // The block is created on the first call and reused after that.
            if (_materialBlock == null)
                _materialBlock = new MaterialPropertyBlock();

            // When the light is off, only the mesh is hidden, and the last colour stays in the
            // block.
            _mesh.enabled = light.isActuallyOn;

            if (light.isActuallyOn)
            {
                // The alpha is scaled too: red (1,0,0,1) at intensity 2 with a multiplier of 0.5
                // gives (1,0,0,1).
                Color c = light.lightColor * light.intensity * _multiplier;

                // Reading the current block first keeps any other properties already set on the
                // renderer.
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
}
