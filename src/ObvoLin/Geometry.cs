/*
 * Stateless geometry helpers, all static and sharing no state, so they can be called in any order.
 * Closest-point queries project a point onto segments with a clamped parameter, then keep the
 * nearest candidate by squared distance. Line crossings are solved two ways: the implicit form A*x
 * + B*y = C with Cramer's rule, and the parametric form with t1 and t2, which also tells whether
 * both segments are hit. The rectangle routines build a Rect's four edges and feed them to the
 * short FindIntersection, and ForcePointInsideRectangle reuses that to move an outside start point
 * across an edge first. The Bezier helpers evaluate quadratic and cubic curves either by repeated
 * lerps or by the expanded polynomial.
 */
using UnityEngine;

namespace ObvoLin
{
    /// <summary>
    /// Manager class for a variety of geometry functions
    /// Contains functions like checking whether two lines are intersecting and where the intersection point is.
    /// </summary>
    public static class Geometry
    {
        /// <summary>
        /// Returns the z of the cross product of (p - a) and (b - a), ignoring the inputs' z; its
        /// sign tells which side of the line a→b the point p lies on. For example p = (0,1), a =
        /// (0,0), b = (1,0) gives 0*0 - 1*1 = -1, so a point left of the direction a→b is negative,
        /// one on the right positive, and one on the line zero.
        /// </summary>
        public static float OuterProduct(Vector3 p, Vector3 a, Vector3 b)
        {
            return (p.x -a.x) * (b.y-a.y) - (p.y-a.y) * (b.x - a.x);
        }

        /// <summary>
        /// This expands to ab.x*bc.y - ab.y*bc.x, so it is true only when bc turns
        /// counter-clockwise from ab in the xy plane. For ab = (1,0) and bc = (0,1) the value is 1
        /// and the result true; bc = (0,-1) gives -1, and straight or reversed continuations give
        /// 0, both false.
        /// </summary>
        public static bool IsAngleSharp(Vector3 ab, Vector3 bc)
        {
            return OuterProduct(ab, Vector3.zero, ab+bc) > 0;
        }

        /// <summary>
        /// Projects P onto segment AB, where t is how far AP reaches along AB in units of AB's
        /// length, and clamping t to [0,1] keeps the result on the segment. For A = (0,0,0), B =
        /// (10,0,0), P = (3,4,0), t = 30/100 = 0.3 and the result is (3,0,0); P = (-2,5,0) gives t
        /// = -0.2 and returns A.
        /// </summary>
        public static Vector3 GetClosestPoint(Vector3 A, Vector3 B, Vector3 P)
        {
            Vector3 AP = P - A;
            Vector3 AB = B - A;

            float ab2 = AB.sqrMagnitude;
            float ap_ab = Vector3.Dot(AP, AB);
            float t = ap_ab/ab2;

            if (t< 0.0f) return A;
            else if (t > 1.0f) return B;

            return A + AB * t;          
        }
        
        /// <summary>
        /// Computes exactly what GetClosestPoint computes, including the clamp to the endpoints, so
        /// the result never lies beyond A or B; the triangle and rectangle helpers take their edge
        /// points from it.
        /// </summary>
        public static Vector3 GetClosestPointOnLine(Vector3 A, Vector3 B, Vector3 P)
        {
            Vector3 AP = P - A;
            Vector3 AB = B - A;

            float ab2 = AB.sqrMagnitude;
            float ap_ab = Vector3.Dot(AP, AB);
            float t = ap_ab/ab2;

            if (t< 0.0f) return A;
            else if (t > 1.0f) return B;

            return A + AB * t;          
        }

        /// <summary>
        /// Takes the nearest point on each of the three edges and keeps the one with the smallest
        /// squared distance, which skips square roots without changing which is smallest. The
        /// result is always on the boundary, so a pos inside the triangle maps to its nearest edge,
        /// not to itself. On a tie the earlier edge is kept because the comparisons are strict.
        /// </summary>
        public static Vector3 GetClosestPointOnTriangle(Vector3 a, Vector3 b, Vector3 c, Vector3 pos)
        {
            Vector3 pointA = GetClosestPointOnLine(a, b, pos);
            Vector3 pointB = GetClosestPointOnLine(b, c, pos);
            Vector3 pointC = GetClosestPointOnLine(c, a, pos);

            Vector3 outClosestPos = pointA;
            float distance = (pointA - pos).sqrMagnitude;
            float newDistance = (pointB - pos).sqrMagnitude;

            if (newDistance < distance)
            {
                distance = newDistance;
                outClosestPos = pointB;
            }
            
            newDistance = (pointC - pos).sqrMagnitude;
            if (newDistance < distance)
            {
                distance = newDistance;
                outClosestPos = pointC;
            }

            return outClosestPos;
        }

        /// <summary>
        /// Works like the triangle version over the edges a-b, b-c, c-d and d-a, so the corners
        /// must be passed in perimeter order; passing them crosswise, such as a, c, b, d, turns two
        /// of the edges into diagonals. Any four points work, not only a rectangle.
        /// </summary>
        public static Vector3 GetClosestPointOnRect(Vector3 a, Vector3 b, Vector3 c, Vector3 d, Vector3 pos)
        {
            Vector3 pointA = GetClosestPointOnLine(a, b, pos);
            Vector3 pointB = GetClosestPointOnLine(b, c, pos);
            Vector3 pointC = GetClosestPointOnLine(c, d, pos);
            Vector3 pointD = GetClosestPointOnLine(d, a, pos);

            Vector3 outClosestPos = pointA;
            float distance = (pointA - pos).sqrMagnitude;
            float newDistance = (pointB - pos).sqrMagnitude;

            if (newDistance < distance)
            {
                distance = newDistance;
                outClosestPos = pointB;
            }
            
            newDistance = (pointC - pos).sqrMagnitude;
            if (newDistance < distance)
            {
                distance = newDistance;
                outClosestPos = pointC;
            }

            newDistance = (pointD - pos).sqrMagnitude;
            if (newDistance < distance)
            {
                distance = newDistance;
                outClosestPos = pointD;
            }

            return outClosestPos;
        }

        /// <summary>
        /// Returns whichever corner is nearest to pos by squared distance; on a tie the earlier
        /// corner in the order a, b, c, d wins.
        /// </summary>
        public static Vector3 GetClosestCornerOnRect(Vector3 a, Vector3 b, Vector3 c, Vector3 d, Vector3 pos)
        {
            Vector3 outClosestCorner = a;

            float distanceA = (a - pos).sqrMagnitude;
            float distance = (b - pos).sqrMagnitude;
            if (distance < distanceA)
            {
                distanceA = distance;
                outClosestCorner = b;
            }
            distance = (c - pos).sqrMagnitude;
            if (distance < distanceA)
            {
                distanceA = distance;
                outClosestCorner = c;
            }
            distance = (d - pos).sqrMagnitude;
            if (distance < distanceA)
            {
                distanceA = distance;
                outClosestCorner = d;
            }
            return outClosestCorner;
        }
        
        /// <summary>
        /// Runs the same search as the overload above and also reports the winner as 0 for a, 1 for
        /// b, 2 for c and 3 for d.
        /// </summary>
        public static Vector3 GetClosestCornerOnRect(Vector3 a, Vector3 b, Vector3 c, Vector3 d, Vector3 pos, out int corner)
        {
            Vector3 outClosestCorner = a;

            corner = 0;
            float distanceA = (a - pos).sqrMagnitude;
            float distance = (b - pos).sqrMagnitude;
            if (distance < distanceA)
            {
                distanceA = distance;
                outClosestCorner = b;
                corner = 1;
            }
            distance = (c - pos).sqrMagnitude;
            if (distance < distanceA)
            {
                distanceA = distance;
                outClosestCorner = c;
                corner = 2;
            }
            distance = (d - pos).sqrMagnitude;
            if (distance < distanceA)
            {
                distanceA = distance;
                outClosestCorner = d;
                corner = 3;
            }
            return outClosestCorner;
        }

        /// <summary>
        /// Treats both point pairs as infinite lines, not segments, writes each as A*x + B*y = C
        /// and solves the pair with Cramer's rule. For (0,0)-(2,2) and (0,2)-(2,0): A1 = 2, B1 =
        /// -2, C1 = 0, A2 = -2, B2 = -2, C2 = -4, delta = -8, so x = -8/-8 = 1 and y = -8/-8 = 1.
        /// Parallel or coincident lines make delta about zero, giving a zero point and false.
        /// </summary>
        public static bool LineIntersection2D(Vector2 ps1_, Vector2 pe1_, Vector2 ps2_, Vector2 pe2_, out Vector2 intersection_)
        {
            // Get A,B,C of first line - points : ps1 to pe1
            float A1 = pe1_.y - ps1_.y;
            float B1 = ps1_.x - pe1_.x;
            float C1 = A1 * ps1_.x + B1 * ps1_.y;

            // Get A,B,C of second line - points : ps2 to pe2
            float A2 = pe2_.y - ps2_.y;
            float B2 = ps2_.x - pe2_.x;
            float C2 = A2 * ps2_.x + B2 * ps2_.y;

            // Get delta and check if the lines are parallel
            float delta = A1 * B2 - A2 * B1;
            if (!Mathf.Approximately(delta, 0))
            {
                // now return the Vector2 intersection point
                intersection_ = new Vector2((B2 * C1 - B1 * C2) / delta,
                    (A1 * C2 - A2 * C1) / delta);
                return true;
            }
            
            intersection_ = Vector2.zero;
            return false;
        }
        
        /// <summary>
        /// Solves p1 + t1*(p2 - p1) = p3 + t2*(p4 - p3). It returns true whenever the lines are not
        /// parallel, even if the segments miss; segments_intersect gives the segment test, and
        /// close_p1 and close_p2 are the points at t1 and t2 clamped into [0,1]. For p1 = (0,0), p2
        /// = (2,0), p3 = (1,-1), p4 = (1,1): denominator = -4, t1 = -2/-4 = 0.5, t2 = 2/4 = 0.5, so
        /// intersection = (1,0) and segments_intersect is true.
        /// </summary>
        public static bool FindIntersection(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4, out bool segments_intersect, out Vector2 intersection, out Vector2 close_p1, out Vector2 close_p2)
        {
            bool result = true;
            
            float dx12 = p2.x - p1.x;
            float dy12 = p2.y - p1.y;
            float dx34 = p4.x - p3.x;
            float dy34 = p4.y - p3.y;

            // This is zero exactly when the two direction vectors are parallel, which the check
            // below catches through t1.
            float denominator = (dy12 * dx34 - dx12 * dy34);

            float t1 = ((p1.x - p3.x) * dy34 + (p3.y - p1.y) * dx34) / denominator;
            // A zero denominator turns t1 into infinity, or NaN for collinear lines, and then every
            // out value is NaN.
            if (float.IsInfinity(t1) || float.IsNaN(t1))
            {
                result = false;
                segments_intersect = false;
                intersection = new Vector2(float.NaN, float.NaN);
                close_p1 = new Vector2(float.NaN, float.NaN);
                close_p2 = new Vector2(float.NaN, float.NaN);
                return false;
            }

            // It is divided by the negated denominator because t2 is solved with the two lines'
            // roles swapped, which flips the sign of the cross product.
            float t2 = ((p3.x - p1.x) * dy12 + (p1.y - p3.y) * dx12) / -denominator;

            // Built from t1 before clamping, so this is where the infinite lines cross even when
            // that point lies outside both segments.
            intersection = new Vector2(p1.x + dx12 * t1, p1.y + dy12 * t1);

            segments_intersect = ((t1 >= 0) && (t1 <= 1) && (t2 >= 0) && (t2 <= 1));

            // Find the closest points on the segments.
            if (t1 < 0) t1 = 0;
            else if (t1 > 1) t1 = 1;

            // Each parameter is clamped on its own: for example t2 = 1.4 becomes 1 and close_p2
            // becomes p4, while close_p1 keeps its own clamped t1.
            if (t2 < 0) t2 = 0;
            else if (t2 > 1) t2 = 1;

            close_p1 = new Vector2(p1.x + dx12 * t1, p1.y + dy12 * t1);
            close_p2 = new Vector2(p3.x + dx34 * t2, p3.y + dy34 * t2);
            
            return result;
        }

        /// <summary>
        /// Returns true only when the two segments actually cross, yet still writes the crossing of
        /// the infinite lines into intersection when they do not. Parallel lines give an infinite
        /// t1 and return false with a NaN point; collinear lines give 0/0 = NaN, every comparison
        /// on NaN fails, and the result is also false with a NaN point.
        /// </summary>
        public static bool FindIntersection(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4, out Vector2 intersection)
        {
            bool result;

            float dx12 = p2.x - p1.x;
            float dy12 = p2.y - p1.y;
            float dx34 = p4.x - p3.x;
            float dy34 = p4.y - p3.y;

            float denominator = (dy12 * dx34 - dx12 * dy34);

            float t1 = ((p1.x - p3.x) * dy34 + (p3.y - p1.y) * dx34) / denominator;
            if (float.IsInfinity(t1))
            {
                result = false;
                intersection = new Vector2(float.NaN, float.NaN);
                return false;
            }
            
            float t2 = ((p3.x - p1.x) * dy12 + (p1.y - p3.y) * dx12) / -denominator;

            intersection = new Vector2(p1.x + dx12 * t1, p1.y + dy12 * t1);

            result = ((t1 >= 0) && (t1 <= 1) && (t2 >= 0) && (t2 <= 1));

            return result;
        }

        /// <summary>
        /// Tests the edges in the order top, right, bottom, left, with y increasing upward, and
        /// returns the first crossing found. When the segment crosses two edges, that is not always
        /// the one nearest to fromPos; with no crossing it returns endPos. dir is read only when
        /// forceStartInside moves an outside fromPos across the rectangle's edge first.
        /// </summary>
        public static Vector2 LineRectangleIntersection(Rect rect, Vector2 dir, Vector2 fromPos, Vector2 endPos, bool forceStartInside = false)
        {
            // The non-short-circuit & evaluates Contains even when forceStartInside is false; the
            // outcome matches &&.
            if (!rect.Contains(fromPos) & forceStartInside)
            {
                fromPos = ForcePointInsideRectangle(rect, dir, fromPos);
            }
            
            var topLeftCorner = new Vector2(rect.xMin, rect.yMax);
            var topRightCorner = new Vector2(rect.xMax, rect.yMax);
            var bottomLeftCorner = new Vector2(rect.xMin, rect.yMin);
            var bottomRightCorner = new Vector2(rect.xMax, rect.yMin);
            
            if (FindIntersection(topLeftCorner, topRightCorner, fromPos, endPos, out var inter))
            {
                return inter;
            }
            if (FindIntersection(topRightCorner, bottomRightCorner, fromPos, endPos, out inter))
            {
                return inter;
            }
            if (FindIntersection(bottomLeftCorner, bottomRightCorner, fromPos, endPos, out inter))
            {
                return inter;
            }
            if (FindIntersection(bottomLeftCorner, topLeftCorner, fromPos, endPos, out inter))
            {
                return inter;
            }
            
            return endPos;
        }
        
        /// <summary>
        /// Tests all four edges and keeps the crossing nearest to fromPos by squared distance, so a
        /// segment that enters and leaves the rectangle reports the entry point. intersection
        /// starts as endPos and stays so when nothing is hit, and the return value says whether any
        /// edge was crossed.
        /// </summary>
        public static bool LineRectangleIntersection(Rect rect, Vector2 dir, Vector2 fromPos, Vector2 endPos, out Vector2 intersection, bool forceStartInside = false)
        {
            if (!rect.Contains(fromPos) & forceStartInside)
            {
                fromPos = ForcePointInsideRectangle(rect, dir, fromPos);
            }
            
            var topLeftCorner = new Vector2(rect.xMin, rect.yMax);
            var topRightCorner = new Vector2(rect.xMax, rect.yMax);
            var bottomLeftCorner = new Vector2(rect.xMin, rect.yMin);
            var bottomRightCorner = new Vector2(rect.xMax, rect.yMin);

            bool foundIntersection = false;
            intersection = endPos;
            // float.MaxValue makes the first hit always win the comparison below.
            float closestDistanceSqr = float.MaxValue;

            if (FindIntersection(topLeftCorner, topRightCorner, fromPos, endPos, out var inter))
            {
                foundIntersection = true;
                var distanceSqr = (inter - fromPos).sqrMagnitude;
                if (distanceSqr < closestDistanceSqr)
                {
                    intersection = inter;
                    closestDistanceSqr = distanceSqr;
                }
            }
            if (FindIntersection(topRightCorner, bottomRightCorner, fromPos, endPos, out inter))
            {
                foundIntersection = true;
                var distanceSqr = (inter - fromPos).sqrMagnitude;
                if (distanceSqr < closestDistanceSqr)
                {
                    intersection = inter;
                    closestDistanceSqr = distanceSqr;
                }
            }
            if (FindIntersection(bottomLeftCorner, bottomRightCorner, fromPos, endPos, out inter))
            {
                foundIntersection = true;
                var distanceSqr = (inter - fromPos).sqrMagnitude;
                if (distanceSqr < closestDistanceSqr)
                {
                    intersection = inter;
                    closestDistanceSqr = distanceSqr;
                }
            }
            if (FindIntersection(bottomLeftCorner, topLeftCorner, fromPos, endPos, out inter))
            {
                foundIntersection = true;
                var distanceSqr = (inter - fromPos).sqrMagnitude;
                if (distanceSqr < closestDistanceSqr)
                {
                    intersection = inter;
                    closestDistanceSqr = distanceSqr;
                }
            }
            
            return foundIntersection;
        }

        /// <summary>
        /// This method might actually not work if fromPos is the exact edge of the rectangle, but not inside. If that would be the case, it won't be possible to find the intersection with the direction.
        /// </summary>
        public static Vector2 ForcePointInsideRectangle(Rect rect, Vector2 dir, Vector2 point)
        {
            // Extends the ray along dir past the far side of the rectangle: the distance to its
            // centre plus its diagonal. For example, a point 5 from the centre of a 3 by 4 rect
            // with a unit dir gives 10 units.
            var farAwayDir = (point + dir * ((point - rect.center).magnitude + rect.size.magnitude));
            
            var topLeftCorner = new Vector2(rect.xMin, rect.yMax);
            var topRightCorner = new Vector2(rect.xMax, rect.yMax);
            var bottomLeftCorner = new Vector2(rect.xMin, rect.yMin);
            var bottomRightCorner = new Vector2(rect.xMax, rect.yMin);
            
            // Only edges the point lies beyond are tried, in the order top, right, bottom, left,
            // so a point above and to the right tries the top edge first and falls back to the
            // right one if the ray misses. The ray runs from point to farAwayDir, so it only meets
            // edges in front of the point along dir.
            if (point.y > topLeftCorner.y && FindIntersection(topLeftCorner, topRightCorner, point, farAwayDir, out var inter))
            {
                
                // Steps one multiple of dir past the edge so the result lands inside; with a unit
                // dir that is one unit, and a longer dir makes the step longer.
                return inter + dir * 1 ;
            }
            if (point.x > topRightCorner.x && FindIntersection(topRightCorner, bottomRightCorner, point, farAwayDir, out inter))
            {
                return inter + dir * 1;
            }
            if (point.y < bottomLeftCorner.y && FindIntersection(bottomLeftCorner, bottomRightCorner, point, farAwayDir, out inter))
            {
                return inter + dir * 1;
            }
            if (point.x < bottomLeftCorner.x && FindIntersection(bottomLeftCorner, topLeftCorner, point, farAwayDir, out inter))
            {
                return inter + dir * 1;
            }
            
            // Reached when the point is already inside, or when the ray along dir misses every
            // edge it was allowed to test; either way the point comes back unchanged.
            return point;
        }

        /// <summary>
        /// Quadratic Bezier by two rounds of lerps, with a and b as endpoints and c as the control
        /// point, in that parameter order. t = 0 gives a, t = 1 gives b, and t = 0.5 gives a/4 +
        /// c/2 + b/4.
        /// </summary>
        public static Vector3 BezierQuad(Vector3 a, Vector3 b, Vector3 c, float t)
        {
            Vector3 p0 = a + (c - a) * t;
            Vector3 p1 = c + (b - c) * t;
            return p0 + (p1 - p0) * t;
        }

        /// <summary>
        /// Cubic Bezier by three rounds of lerps from a to d, with b and c as controls; t is not
        /// clamped, so values outside [0,1] extrapolate along the same polynomial.
        /// </summary>
        public static Vector3 BezierCube(Vector3 a, Vector3 b, Vector3 c, Vector3 d, float t)
        {
            Vector3 p0 = a + (b - a) * t;
            Vector3 p1 = b + (c - b) * t;
            Vector3 p2 = c + (d - c) * t;
            Vector3 p01 = p0 + (p1 - p0) * t;
            Vector3 p12 = p1 + (p2 - p1) * t;
            return p01 + (p12 - p01) * t;
        }
        
        /// <summary>
        /// The same cubic in Bernstein form, but the parameters list the endpoints first (p1, p2)
        /// and the controls after (c1, c2), unlike BezierCube.
        /// </summary>
        public static Vector3 CalculateBezierCurve(float t, Vector3 p1, Vector3 p2, Vector3 c1, Vector3 c2)
        {
            // Unity's Vector3 equality is approximate. When both controls sit on their endpoints
            // the path is the straight segment, and this shortcut moves along it at constant
            // speed; the cubic formula would ease instead, giving 15.625% of the way to p2 at t =
            // 0.25 where the lerp gives 25%.
            if (p1 == c1 && p2 == c2)
                return CalculateLinearInterpolation(t, p1, p2);

            float u = 1F - t;
            float tt = t * t;
            float uu = u * u;
            float uuu = uu * u;
            float ttt = tt * t;

            // The Bernstein weights u³, 3u²t, 3ut² and t³ always sum to 1; at t = 0.5 they are
            // 0.125, 0.375, 0.375 and 0.125.
            Vector3 p = uuu * p1;
            p += 3 * uu * t * c1;
            p += 3 * u * tt * c2;
            p += ttt * p2;

            return p;
        }

        /// <summary>
        /// Unlike Vector3.Lerp, t is not clamped, so t = 2 returns a point as far beyond p2 as p2
        /// is from p1.
        /// </summary>
        public static Vector3 CalculateLinearInterpolation(float t, Vector3 p1, Vector3 p2)
        {
            return (p1 + (p2 - p1) * t);
        }
    }
}
