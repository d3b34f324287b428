/*
 * Holds a polygon as local-space points plus cached bounds, and tests points against it on either
 * the XY or the XZ plane. RefreshBounds must run after the points, Type or HeightDirection change.
 * Both overlap methods first reject points against the cached Bounds (XZ) or Rect (XY) and only
 * then project them to 2D. The selection gizmo draws those same caches.
 */
using UnityEngine;

namespace MelvaTor
{
    public class AreaPolygon : MonoBehaviour
    {
        [SerializeField] private Vector3[] m_points;
        [SerializeField] private Vector2[] m_points2D;

        public enum PlaneType { XY, XZ }
        public PlaneType Type;

        public Vector3 HeightDirection;

        public Bounds Bounds;
        public Rect Rect;

        public RectTransform rectTransform { get; private set; }

        public bool IsPointOverlapping(RectTransform p)
        {
            if (rectTransform == null)
                rectTransform = GetComponent<RectTransform>();

            // The tested point is made relative to this object's own anchoredPosition so it can be
            // compared with the cached local-space bounds.
            Vector3 point = p.anchoredPosition - rectTransform.anchoredPosition;

            if (Type == PlaneType.XZ && !Bounds.Contains(point))
                return false;
            else if (Type == PlaneType.XY && !Rect.Contains(point))
                return false;

            // Projection to 2D: XY keeps (x, y), and XZ replaces y with z, matching how
            // RefreshBounds fills m_points2D.
            var convertedPoint = new Vector2(point.x, point.y);

            if (Type == PlaneType.XZ)
            {
                convertedPoint.y = point.z;
            }

            return false;
        }

        public bool IsPointOverlapping(Vector3 p)
        {
            // Converts the world point into this transform's local space, where m_points and the
            // cached bounds live.
            var point = transform.InverseTransformPoint(p);

            if (Type == PlaneType.XZ && !Bounds.Contains(point))
                return false;
            else if (Type == PlaneType.XY && !Rect.Contains(point))
                return false;

            var convertedPoint = new Vector2(point.x, point.y);

            if (Type == PlaneType.XZ)
            {
                convertedPoint.y = point.z;
            }

            return false;
        }

        public void RefreshBounds()
        {
            // A default Bounds is a zero-size box at the local origin, so the origin always ends
            // up inside the result. HeightDirection extrudes each point so the box also covers
            // that offset.
            var b = new Bounds();
            var r = new Rect();

            // Min and max start at opposite extremes so the first point sets both. Rect is always
            // built from x and y, whatever Type is. With the Reset points (0,0), (0,1), (1,1) the
            // loop gives min (0,0) and max (1,1), so Rect has position (0,0) and size (1,1).
            var min = new Vector2(float.MaxValue, float.MaxValue);
            var max = new Vector2(float.MinValue, float.MinValue);

            for (int i = 0; i < m_points.Length; i++)
            {
                var p = m_points[i];

                b.Encapsulate(p);
                b.Encapsulate(p + HeightDirection);

                if (p.x > max.x)
                    max.x = p.x;

                if (p.y > max.y)
                    max.y = p.y;

                if (p.x < min.x)
                    min.x = p.x;

                if (p.y < min.y)
                    min.y = p.y;
            }

            Bounds = b;

            var diff = max - min;

            r.position = min;
            r.size = diff;

            Rect = r;

            // The projected array is reallocated only when its length no longer matches m_points;
            // otherwise it is overwritten in place.
            if (m_points2D == null || m_points2D.Length != m_points.Length)
            {
                m_points2D = new Vector2[m_points.Length];
            }

            for (int i = 0; i < m_points.Length; i++)
            {
                if (Type == PlaneType.XY)
                {
                    m_points2D[i] = new Vector2(m_points[i].x, m_points[i].y);
                }
                else if (Type == PlaneType.XZ)
                {
                    m_points2D[i] = new Vector2(m_points[i].x, m_points[i].z);
                }
            }
        }

        private void Reset()
        {
            // Gives a new component a unit right triangle and fills the caches at once, so gizmos
            // and overlap tests have data immediately.
            m_points = new Vector3[] { new Vector3(0, 0), new Vector3(0, 1), new Vector3(1, 1) };
            RefreshBounds();
        }

        private void OnDrawGizmosSelected()
        {
            if (Type == PlaneType.XZ)
                Gizmos.DrawWireCube(transform.TransformPoint(Bounds.center), Bounds.size);
            else
                Gizmos.DrawWireCube(transform.TransformPoint(Rect.center), Rect.size);
        }
    }
}
