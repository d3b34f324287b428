// Stand-in for UnityEngine.Keyframe: one key of an AnimationCurve (time, value and its in and out tangents).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        [SerializeField] private float m_Time;
        [SerializeField] private float m_Value;
        [SerializeField] private float m_InSlope;
        [SerializeField] private float m_OutSlope;

        public Keyframe(float time, float value)
        {
            m_Time = time;
            m_Value = value;
            m_InSlope = 0f;
            m_OutSlope = 0f;
        }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            m_Time = time;
            m_Value = value;
            m_InSlope = inTangent;
            m_OutSlope = outTangent;
        }

        /// <summary>
        /// Internal and read-only here; Unity's time, value, inTangent and outTangent are public
        /// and settable.
        /// </summary>
        internal float time => m_Time;
        internal float value => m_Value;
        internal float inTangent => m_InSlope;
        internal float outTangent => m_OutSlope;
    }
}
