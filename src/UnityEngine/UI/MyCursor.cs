/*
 * Each frame, converts the cursor RectTransform's world position through the assigned camera into
 * viewport and then screen coordinates, which the ICursor properties return.
 */
using UnityEngine;

namespace UnityEngine.UI
{
    public class MyCursor : MonoBehaviour, ICursor
    {
        [SerializeField] private RectTransform _rect;
        private Vector2 _unscaledScreenPos;
        private Vector2 _screenPos;
        private Vector2 _viewportPos;
        public Camera Camera;

        Vector3 ICursor.position => _rect.position;

        Vector2 ICursor.screenPosition => _screenPos;

        Vector2 ICursor.viewportPosition => _viewportPos;

        Camera ICursor.eventCamera => Camera;

        private void Update()
        {
            // Camera must be set. Screen position derives from this viewport point, and both read
            // zero before the first Update.
            _viewportPos = Camera.WorldToViewportPoint(_rect.position);
            _screenPos = Camera.ViewportToScreenPoint(_viewportPos);
        }
    }
}
