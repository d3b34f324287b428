// Stand-in for UnityEngine.Splines.SplineContainer: a component holding splines, evaluated in its transform's world space.
using Unity.Mathematics;

namespace UnityEngine.Splines
{
    public class SplineContainer : MonoBehaviour
    {
        [SerializeField]
        private Spline[] m_Splines = { new Spline() };

        /// <summary>The first spline.</summary>
        public Spline Spline
        {
            get => m_Splines.Length > 0 ? m_Splines[0] : null;
            set
            {
                if (m_Splines.Length == 0)
                    m_Splines = new Spline[1];
                m_Splines[0] = value;
            }
        }

        public float3 EvaluatePosition(float t)
        {
            return transform.TransformPoint(Spline.EvaluatePosition(t));
        }

        /// <summary>The first spline's length in world space (its curves sampled through the transform).</summary>
        public float CalculateLength()
        {
            Spline s = Spline;
            float total = 0f;
            for (int c = 0; c < s.CurveCount; c++)
            {
                s.GetCurve(c, out var p0, out var p1, out var p2, out var p3);
                Vector3 prev = transform.TransformPoint(p0);
                for (int k = 1; k <= Spline.LutResolution; k++)
                {
                    Vector3 p = transform.TransformPoint(SplineUtility.CurvePosition(p0, p1, p2, p3, k / (float)Spline.LutResolution));
                    total += Vector3.Distance(prev, p);
                    prev = p;
                }
            }
            return total;
        }
    }
}
