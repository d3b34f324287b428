// Stand-in for UnityEngine.RectTransformUtility: screen-point tests against a rect's corners projected through a camera.
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        /// <summary>
        /// Projects the rect's four world corners to the screen (a null camera means a screen-space overlay,
        /// where world x and y are screen pixels) and tests the point against that quad. Points on an edge count
        /// as inside; a rect with no area contains nothing.
        /// </summary>
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            var corners = new Vector3[4];
            rect.GetWorldCorners(corners);
            var screen = new Vector2[4];
            for (int i = 0; i < 4; i++)
                screen[i] = cam == null ? (Vector2)corners[i] : (Vector2)cam.WorldToScreenPoint(corners[i]);

            float area = 0f;
            for (int i = 0; i < 4; i++)
            {
                Vector2 a = screen[i];
                Vector2 b = screen[(i + 1) % 4];
                area += a.x * b.y - b.x * a.y;
            }
            if (area == 0f)
                return false;

            bool hasPositive = false;
            bool hasNegative = false;
            for (int i = 0; i < 4; i++)
            {
                Vector2 a = screen[i];
                Vector2 b = screen[(i + 1) % 4];
                float cross = (b.x - a.x) * (screenPoint.y - a.y) - (b.y - a.y) * (screenPoint.x - a.x);
                if (cross > 0f)
                    hasPositive = true;
                else if (cross < 0f)
                    hasNegative = true;
            }
            return !(hasPositive && hasNegative);
        }
    }
}
