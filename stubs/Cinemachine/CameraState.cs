// Stand-in for Cinemachine 2's CameraState: a camera pose with a position correction and the custom blendables extensions add.
using System;
using UnityEngine;

namespace Cinemachine
{
    public struct CameraState
    {
        public struct CustomBlendable
        {
            public UnityEngine.Object m_Custom;
            public float m_Weight;

            public CustomBlendable(UnityEngine.Object custom, float weight)
            {
                m_Custom = custom;
                m_Weight = weight;
            }
        }

        private CustomBlendable[] m_Blendables;

        public Vector3 RawPosition;
        public Quaternion RawOrientation;
        public Vector3 PositionCorrection;

        public Vector3 FinalPosition => RawPosition + PositionCorrection;
        /// <summary>
        /// FinalOrientation here is RawOrientation alone, because this stub has no
        /// OrientationCorrection or lens; Cinemachine applies the orientation correction and the
        /// lens Dutch angle to it.
        /// </summary>
        public Quaternion FinalOrientation => RawOrientation;

        public int NumCustomBlendables => m_Blendables == null ? 0 : m_Blendables.Length;

        public CustomBlendable GetCustomBlendable(int index) => m_Blendables[index];

        /// <summary>A blendable for an object already present adds its weight to that entry.</summary>
        public void AddCustomBlendable(CustomBlendable b)
        {
            int n = NumCustomBlendables;
            for (int i = 0; i < n; i++)
            {
                if (m_Blendables[i].m_Custom == b.m_Custom)
                {
                    // Copied before the change so states that shared the array keep their values.
                    m_Blendables = (CustomBlendable[])m_Blendables.Clone();
                    m_Blendables[i].m_Weight += b.m_Weight;
                    return;
                }
            }
            var grown = new CustomBlendable[n + 1];
            if (n > 0)
                Array.Copy(m_Blendables, grown, n);
            grown[n] = b;
            m_Blendables = grown;
        }

        /// <summary>
        /// The blend of two states at weight t of stateB: positions lerped, orientations slerped,
        /// and each side's custom blendables scaled by its share.
        /// </summary>
        internal static CameraState Lerp(CameraState stateA, CameraState stateB, float t)
        {
            // This stub blends only the position, the correction, the orientation and the custom
            // blendables; Cinemachine's Lerp also blends the lens and the reference look-at and
            // up, and follows the states' blend hints.
            var s = new CameraState
            {
                RawPosition = Vector3.Lerp(stateA.RawPosition, stateB.RawPosition, t),
                PositionCorrection = Vector3.Lerp(stateA.PositionCorrection, stateB.PositionCorrection, t),
                RawOrientation = Slerp(stateA.RawOrientation, stateB.RawOrientation, t),
            };
            for (int i = 0; i < stateA.NumCustomBlendables; i++)
            {
                var b = stateA.m_Blendables[i];
                s.AddCustomBlendable(new CustomBlendable(b.m_Custom, b.m_Weight * (1f - t)));
            }
            for (int i = 0; i < stateB.NumCustomBlendables; i++)
            {
                var b = stateB.m_Blendables[i];
                s.AddCustomBlendable(new CustomBlendable(b.m_Custom, b.m_Weight * t));
            }
            return s;
        }

        private static Quaternion Slerp(Quaternion a, Quaternion b, float t)
        {
            float dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
            if (dot < 0f)
            {
                b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
                dot = -dot;
            }
            float wa, wb;
            if (dot > 0.9995f)
            {
                wa = 1f - t;
                wb = t;
            }
            else
            {
                double theta = Math.Acos(dot);
                double sin = Math.Sin(theta);
                wa = (float)(Math.Sin((1f - t) * theta) / sin);
                wb = (float)(Math.Sin(t * theta) / sin);
            }
            var q = new Quaternion(a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb);
            float len = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return new Quaternion(q.x / len, q.y / len, q.z / len, q.w / len);
        }
    }
}
