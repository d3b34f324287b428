/*
 * Acts as an invisible UI graphic that draws no mesh and hands hit testing to a list of child
 * graphics. A hit succeeds when any child that is a raycast filter accepts the point. With an
 * empty list it falls back to the ordinary graphic test. While UpdateBounds is set, each frame
 * checks whether any child's transform has changed. If one has, it resizes and re-pivots this rect
 * to enclose every child's corners.
 */
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [ExecuteAlways]
    [RequireComponent(typeof(CanvasRenderer))]
    public class SelectionTargetGroup : Graphic
    {
        public bool UpdateBounds = false;
        public Graphic[] _children;

        /// <summary>
        /// Left empty so no material or vertex rebuild is requested, since this graphic has nothing
        /// to draw.
        /// </summary>
        public override void SetMaterialDirty() {}
        public override void SetVerticesDirty() {}

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            // Cleared so any rebuild still produces an empty mesh.
            vh.Clear();
        }

        public override bool Raycast(Vector2 sp, Camera eventCamera)
        {
            if (_children.Length > 0)
            {
                for (int i = 0; i < _children.Length; i++)
                {
                    // Children that are not raycast filters are skipped and can never produce a
                    // hit.
                    if (_children[i] is ICanvasRaycastFilter)
                    {
                        var filter = _children[i] as ICanvasRaycastFilter;
                        if (filter.IsRaycastLocationValid(sp, eventCamera))
                            return true;
                    }
                }
                // A non-empty list with no accepting filter rejects the hit, even when the point
                // lies inside this rect.
                return false;
            }
            else return base.Raycast(sp, eventCamera);
        }

        void Update()
        {
            if (!UpdateBounds) return;
            if (_children == null || _children.Length == 0) return;

            bool dimensionsHaveChanged = false;
            for (int i = 0; i < _children.Length; i++)
            {
                if (_children[i].rectTransform.hasChanged)
                {
                    dimensionsHaveChanged = true;
                    break;
                }
            }

            // Bounds are rebuilt only on frames where at least one child reported a transform
            // change.
            if (!dimensionsHaveChanged) return;

            // Do the update if needed
            var totalBounds = new Bounds();
            for (int k = 0; k < _children.Length; k++)
            {
                var corners = new Vector3[4];
                _children[k].rectTransform.GetWorldCorners(corners);

                for (int c = 0; c < corners.Length; c++)
                {
                    // Corners are taken into this object's local space so the bounds match
                    // sizeDelta. The bounds start at the first corner, not at the local origin.
                    Vector3 corner = transform.InverseTransformPoint(corners[c]);
                    if (k == 0 && c == 0)
                        totalBounds = new Bounds(corner, Vector3.zero);
                    else
                        totalBounds.Encapsulate(corner);
                }
            }

            Vector3 size = totalBounds.size;
            var center = totalBounds.center;
            // The pivot is set where this object's local origin falls inside the new box, so the
            // rect grows around the children without moving them. For example, bounds centred at
            // (10, 0) with size (40, 20) give a pivot of (0.25, 0.5).
            Vector2 pivot = new Vector2(0.5f - (center.x / size.x), 0.5f - (center.y / size.y));
            rectTransform.sizeDelta = size;
            rectTransform.pivot = pivot;
        }
    }
}
