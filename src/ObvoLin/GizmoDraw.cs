/*
 * Gizmo drawing helpers built on Gizmos.DrawLine. The Conditional attribute removes calls to the
 * marked methods, argument evaluation included, from builds where UNITY_EDITOR is not defined; the
 * collider routines carry no such attribute. Bounds, Line and Arrow save Gizmos.color, draw in the
 * given colour and restore it, while Arc and the collider routines draw in whatever colour is
 * current. Draw2DCollider picks a routine by collider type, and each routine maps the collider's
 * local points to world space through its transform.
 */
using System.Diagnostics;
using UnityEngine;

namespace ObvoLin
{
    public static class GizmoDraw
    {
        /// <param name="min">Min position of the rectangle bounds.</param>
        /// <param name="max">Max position of the rectangle bounds.</param>
        [Conditional("UNITY_EDITOR")]
        public static void Bounds2(Vector3 min, Vector3 max, Color color)
        {
        }
        
        /// <summary>
        /// Outlines a rectangle around pos with extents as half-width and half-height; extents.z is
        /// ignored, so the rectangle always lies parallel to the xy plane at pos.z.
        /// </summary>
        [Conditional("UNITY_EDITOR")]
        public static void Bounds(Vector3 pos, Vector3 extents, Color color)
        {
            var previous = Gizmos.color;

            Gizmos.color = color;
            Gizmos.DrawLine(pos + new Vector3(-extents.x, -extents.y), pos + new Vector3(-extents.x, extents.y));
            Gizmos.DrawLine(pos + new Vector3(-extents.x, extents.y), pos + new Vector3(extents.x, extents.y));
            Gizmos.DrawLine(pos + new Vector3(extents.x, extents.y), pos + new Vector3(extents.x, -extents.y));
            Gizmos.DrawLine(pos + new Vector3(extents.x, -extents.y), pos + new Vector3(-extents.x, -extents.y));

            Gizmos.color = previous;
        }
        
        [Conditional("UNITY_EDITOR")]
        public static void Line(Vector3 start, Vector3 end, Color color)
        {
            var previous = Gizmos.color;

            Gizmos.color = color;
            Gizmos.DrawLine(start, end);
            
            Gizmos.color = previous;
        }
        
        [Conditional("UNITY_EDITOR")]
        public static void Point(Vector3 point, float size, Color color)
        {
        }
        
        /// <summary>
        /// The arrowhead barbs are 10% of the shaft length but at least 0.1. right is dir turned
        /// -90 degrees in the xy plane; turning it a further -45 degrees, and its opposite +45
        /// degrees, gives two barbs pointing back from end. For dir = (1,0): right = (0,-1), rot =
        /// -135 degrees and rot2 = 135 degrees, so the barbs end at end + 0.1*(-0.71,-0.71) and end
        /// + 0.1*(-0.71,0.71).
        /// </summary>
        [Conditional("UNITY_EDITOR")]
        public static void Arrow(Vector3 start, Vector3 end, Color color)
        {
            var previous = Gizmos.color;
            
            Gizmos.color = color;
            var dir = end - start;
            var arrowheadLength = Mathf.Max(dir.magnitude * 0.1f, 0.1f);
            var right = new Vector3(dir.y, -dir.x);
            right = right.normalized;
            float rot = Mathf.Atan2(right.y, right.x) - Mathf.Deg2Rad * 45;
            float rot2 = Mathf.Atan2(-right.y, -right.x)  + Mathf.Deg2Rad * 45;
			
            var rv = new Vector3(Mathf.Cos(rot), Mathf.Sin(rot));
            var rv2 = new Vector3(Mathf.Cos(rot2), Mathf.Sin(rot2));
            rv *= arrowheadLength;
            rv2 *= arrowheadLength;
            Gizmos.DrawLine(start, end);
            Gizmos.DrawLine(end, end + rv);
            Gizmos.DrawLine(end, end + rv2);

            Gizmos.color = previous;
        }
        
        /// <summary>
        /// Places numSegments + 1 points along an arc of arcRad radians in the transform's local xy
        /// plane, joins neighbours, and draws lines from the transform's position to the first and
        /// last point, giving a pie slice. For arcRad = π/2 and 20 segments the points are π/40
        /// apart.
        /// </summary>
        [Conditional("UNITY_EDITOR")]
        public static void Arc(Transform fromPos, float radius, float arcRad, int numSegments = 20)
        {
            // The points are local, so angle 0 is the transform's right once TransformPoint
            // rotates them.
            var currAngle = 0f;
            Vector3 previousPoint = Vector3.zero;
            for(int i = 0; i < numSegments + 1; ++i)
            {
                float t = i / (float)numSegments;
                Vector3 localSpacePos = new Vector3(Mathf.Cos(currAngle + t * arcRad) * radius, Mathf.Sin(currAngle + t * arcRad) * radius, 0.0f);
                Vector3 newPoint = fromPos.TransformPoint(localSpacePos);

                if(i == 0)
                {
                    Gizmos.DrawLine(fromPos.position, newPoint);
                }
                else if(i == numSegments)
                {
                    Gizmos.DrawLine(previousPoint, newPoint);
                    Gizmos.DrawLine(fromPos.position, newPoint);
                }
                else
                {
                    Gizmos.DrawLine(previousPoint, newPoint);
                }

                previousPoint = newPoint;
            }
        }

        /// <summary>
        /// Colliders other than box, polygon and edge draw nothing, and a null collider returns at
        /// once.
        /// </summary>
        public static void Draw2DCollider(Collider2D collider)
        {
            if (collider == null) return;

            if (collider is BoxCollider2D)
            {
                var boxCollider2D = collider as BoxCollider2D;
                Draw2DBoxCollider(ref boxCollider2D);
            }
            else if (collider is PolygonCollider2D)
            {
                var polygonCollider2D = collider as PolygonCollider2D;
                Draw2DPolygonCollider(ref polygonCollider2D);
            }
            else if (collider is EdgeCollider2D)
            {
                var edgeCollider2D = collider as EdgeCollider2D;
                Draw2DEdgeCollider(ref edgeCollider2D);
            }
        }

        /// <summary>
        /// The four corners are built in local space around offset at half the size, then
        /// TransformPoint applies the transform's position, rotation and scale. For size (2,4) and
        /// offset (1,0), the local corners span x from 0 to 2 and y from -2 to 2.
        /// </summary>
        public static void Draw2DBoxCollider(ref BoxCollider2D collider)
        {
            Vector2 size = collider.size * 0.5f;
            Vector3 point1 = collider.transform.TransformPoint(collider.offset + new Vector2(-size.x, size.y));
            Vector3 point2 = collider.transform.TransformPoint(collider.offset + new Vector2(-size.x, -size.y));
            Vector3 point3 = collider.transform.TransformPoint(collider.offset + new Vector2(size.x, size.y));
            Vector3 point4 = collider.transform.TransformPoint(collider.offset + new Vector2(size.x, -size.y));
            
            Gizmos.DrawLine(point2, point1);
            Gizmos.DrawLine(point1, point3);
            Gizmos.DrawLine(point3, point4);
            Gizmos.DrawLine(point4, point2);
        }

        /// <summary>
        /// Draws a closed outline: the last point links back to points[0], so n points give n
        /// lines.
        /// </summary>
        public static void Draw2DPolygonCollider(ref PolygonCollider2D collider)
        {
            for (int i = 0; i < collider.points.Length; i++)
            {
                var p0 = collider.points[i] + collider.offset;
                var p1 =
                    (i >= collider.points.Length - 1)
                        ? collider.points[0] // Make a connection when we reach the end of the vertex point array
                        : collider.points[i + 1];
                p1 += collider.offset;
                
                Gizmos.DrawLine(collider.transform.TransformPoint(p0), collider.transform.TransformPoint(p1));
            }
        }

        /// <summary>
        /// An edge collider is drawn as an open chain, so n points give n - 1 lines and a single
        /// point gives none. Points are widened to Vector3 with z = 0 before the offset is added.
        /// </summary>
        public static void Draw2DEdgeCollider(ref EdgeCollider2D collider)
        {
            for (int i = 0; i < collider.points.Length - 1; i++)
            {
                Vector3 p0 = collider.points[i];
                Vector3 p1 = collider.points[i + 1];
                
                Gizmos.DrawLine(
                    collider.transform.TransformPoint(p0 + (Vector3) collider.offset), 
                    collider.transform.TransformPoint(p1 + (Vector3) collider.offset)
                );
            }
        }
    }
}
