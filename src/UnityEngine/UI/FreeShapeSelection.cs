/*
 * A Graphic that draws nothing and rejects every raycast, using its serialized points only to size
 * and pivot its RectTransform around their bounding box. Dirty marking is overridden to do
 * nothing, and OnPopulateMesh clears the mesh.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.UI
{
    [ExecuteAlways]
    [RequireComponent(typeof(CanvasRenderer))]
    public class FreeShapeSelection : Graphic, ICanvasRaycastFilter
    {
        [HideInInspector][SerializeField] private Vector2[] _points;

        public override void SetMaterialDirty()
        {
            return;
        }

        public override void SetVerticesDirty()
        {
            return;
        }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
        }

        bool ICanvasRaycastFilter.IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
        {
            return false;
        }

        public void SetRectTransformBounds()
        {
            // Null or empty points leave the RectTransform unchanged.
            if (_points == null || _points.Length == 0) return;

            // Bounds start at the first point with zero size and grow to enclose each later one.
            Bounds bounds = new Bounds(_points[0], Vector3.zero);
            for (int a = 1; a < _points.Length; a++)
            {
                bounds.Encapsulate(_points[a]);
            }

            Vector3 size = bounds.size;
            Vector3 center = bounds.center;
            // Points (0,0) and (4,2) give center (2,1) and size (4,2), so the pivot is (0,0). A
            // zero extent on an axis divides by zero there.
            Vector2 pivot = new Vector2(0.5f - center.x / size.x, 0.5f - center.y / size.y);
            rectTransform.sizeDelta = size;
            rectTransform.pivot = pivot;
        }
    }
}
