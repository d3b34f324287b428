// Stand-in for UnityEngine.Splines.Spline: knots joined by cubic Bezier curves, with each curve's arc-length table and the total length.
using System.Collections;
using System.Collections.Generic;
using Unity.Mathematics;

namespace UnityEngine.Splines
{
    public class Spline : IEnumerable<BezierKnot>
    {
        /// <summary>Samples per curve for the length tables, as Unity Splines uses.</summary>
        internal const int LutResolution = 30;

        private readonly List<BezierKnot> m_Knots = new List<BezierKnot>();
        private bool m_Closed;
        private float[][] m_Lut;

        public Spline()
        {
        }

        public Spline(IEnumerable<BezierKnot> knots, bool closed = false)
        {
            m_Knots.AddRange(knots);
            m_Closed = closed;
        }

        public int Count => m_Knots.Count;

        public BezierKnot this[int index]
        {
            get => m_Knots[index];
            set
            {
                m_Knots[index] = value;
                m_Lut = null;
            }
        }

        /// <summary>A closed spline has a last curve from the final knot back to the first.</summary>
        public bool Closed
        {
            get => m_Closed;
            set
            {
                m_Closed = value;
                m_Lut = null;
            }
        }

        /// <summary>The sum of the curves' lengths, each measured as a polyline of LutResolution segments.</summary>
        public float GetLength()
        {
            float total = 0f;
            for (int i = 0; i < CurveCount; i++)
                total += GetCurveLength(i);
            return total;
        }

        public IEnumerator<BezierKnot> GetEnumerator() => m_Knots.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => m_Knots.GetEnumerator();

        internal int CurveCount => m_Knots.Count < 2 ? 0 : (m_Closed ? m_Knots.Count : m_Knots.Count - 1);

        internal float GetCurveLength(int curve)
        {
            float[] lut = GetLut(curve);
            return lut[lut.Length - 1];
        }

        /// <summary>
        /// The curve's four control points: a knot's out tangent and the next knot's in tangent are
        /// turned by their knots' rotations and added to the knot positions.
        /// </summary>
        internal void GetCurve(int curve, out float3 p0, out float3 p1, out float3 p2, out float3 p3)
        {
            BezierKnot a = m_Knots[curve];
            BezierKnot b = m_Knots[(curve + 1) % m_Knots.Count];
            p0 = a.Position;
            p1 = a.Position + math.rotate(a.Rotation, a.TangentOut);
            p2 = b.Position + math.rotate(b.Rotation, b.TangentIn);
            p3 = b.Position;
        }

        /// <summary>The curve parameter at a distance along the curve, read from its length table.</summary>
        internal float CurveDistanceToT(int curve, float distance)
        {
            float[] lut = GetLut(curve);
            float length = lut[lut.Length - 1];
            if (length <= 0f || distance <= 0f)
                return 0f;
            if (distance >= length)
                return 1f;
            for (int i = 1; i < lut.Length; i++)
            {
                if (distance <= lut[i])
                {
                    float seg = lut[i] - lut[i - 1];
                    float f = seg > 0f ? (distance - lut[i - 1]) / seg : 0f;
                    return (i - 1 + f) / (lut.Length - 1);
                }
            }
            return 1f;
        }

        /// <summary>Cumulative lengths at t = k / LutResolution, k = 0..LutResolution.</summary>
        private float[] GetLut(int curve)
        {
            if (m_Lut == null || m_Lut.Length != CurveCount)
                m_Lut = new float[CurveCount][];
            if (m_Lut[curve] != null)
                return m_Lut[curve];
            GetCurve(curve, out var p0, out var p1, out var p2, out var p3);
            var lut = new float[LutResolution + 1];
            float3 prev = p0;
            for (int k = 1; k <= LutResolution; k++)
            {
                float3 p = SplineUtility.CurvePosition(p0, p1, p2, p3, k / (float)LutResolution);
                lut[k] = lut[k - 1] + math.distance(prev, p);
                prev = p;
            }
            m_Lut[curve] = lut;
            return lut;
        }
    }
}
