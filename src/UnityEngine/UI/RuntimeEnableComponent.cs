/*
 * Turns on the serialized behaviour each time this component is enabled.
 */
using UnityEngine;

namespace UnityEngine.UI
{
    public class RuntimeEnableComponent : MonoBehaviour
    {
        [SerializeField] private MonoBehaviour _component = default;

        private void OnEnable()
        {
            _component.enabled = true;
        }
    }
}
