// Stand-in for UnityEngine.Splines.SplineUtility: evaluation of a spline at a normalized t measured by arc length, as Unity Splines does.
using Unity.Mathematics;

namespace UnityEngine.Splines
{
    public static class SplineUtility
    {
        /// <summary>
        /// Position, tangent (the curve's derivative, not normalized) and up vector at t. Returns
        /// false for a spline without knots.
        /// </summary>
        public static bool Evaluate(this Spline spline, float t, out float3 position, out float3 tangent, out float3 upVector)
        {
            if (spline == null || spline.Count < 1)
            {
                position = tangent = upVector = default;
                return false;
            }
            if (spline.CurveCount == 0)
            {
                BezierKnot k = spline[0];
                position = k.Position;
                tangent = default;
                upVector = math.rotate(k.Rotation, new float3(0f, 1f, 0f));
                return true;
            }
            int curve = SplineToCurveT(spline, t, out float curveT);
            spline.GetCurve(curve, out var p0, out var p1, out var p2, out var p3);
            position = CurvePosition(p0, p1, p2, p3, curveT);
            tangent = CurveTangent(p0, p1, p2, p3, curveT);
            upVector = CurveUp(spline, curve, curveT, tangent);
            return true;
        }

        public static float3 EvaluatePosition(this Spline spline, float t)
        {
            Evaluate(spline, t, out var position, out _, out _);
            return position;
        }

        public static float3 EvaluateTangent(this Spline spline, float t)
        {
            Evaluate(spline, t, out _, out var tangent, out _);
            return tangent;
        }

        /// <summary>
        /// Turns a spline t (0 to 1 over the whole length; wrapped on a closed spline, clamped on an
        /// open one) into a curve index and that curve's own parameter.
        /// </summary>
        internal static int SplineToCurveT(Spline spline, float t, out float curveT)
        {
            int curves = spline.CurveCount;
            t = spline.Closed ? math.frac(t) : math.clamp(t, 0f, 1f);
            float distance = t * spline.GetLength();
            for (int i = 0; i < curves; i++)
            {
                float length = spline.GetCurveLength(i);
                if (distance <= length || i == curves - 1)
                {
                    curveT = spline.CurveDistanceToT(i, distance);
                    return i;
                }
                distance -= length;
            }
            curveT = 0f;
            return 0;
        }

        internal static float3 CurvePosition(float3 p0, float3 p1, float3 p2, float3 p3, float t)
        {
            float u = 1f - t;
            return u * u * u * p0 + 3f * u * u * t * p1 + 3f * u * t * t * p2 + t * t * t * p3;
        }

        internal static float3 CurveTangent(float3 p0, float3 p1, float3 p2, float3 p3, float t)
        {
            float u = 1f - t;
            return 3f * u * u * (p1 - p0) + 6f * u * t * (p2 - p1) + 3f * t * t * (p3 - p2);
        }

        /// <summary>
        /// The two knots' up directions (their rotations applied to +y) blended along the curve and
        /// made perpendicular to the tangent.
        /// </summary>
        private static float3 CurveUp(Spline spline, int curve, float t, float3 tangent)
        {
            BezierKnot a = spline[curve];
            BezierKnot b = spline[(curve + 1) % spline.Count];
            var y = new float3(0f, 1f, 0f);
            float3 up = math.lerp(math.rotate(a.Rotation, y), math.rotate(b.Rotation, y), t);
            float tl = math.lengthsq(tangent);
            if (tl > 0f)
            {
                float3 ortho = up - tangent * (math.dot(up, tangent) / tl);
                if (math.lengthsq(ortho) > 1e-12f)
                    up = ortho;
            }
            return math.normalize(up);
        }
    }
}
