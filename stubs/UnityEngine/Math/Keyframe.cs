// Stand-in for UnityEngine.Keyframe: one key of an AnimationCurve (time, value and its in and out tangents).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        private float m_Time;
        private float m_Value;
        private float m_InTangent;
        private float m_OutTangent;

        public Keyframe(float time, float value)
        {
            m_Time = time;
            m_Value = value;
            m_InTangent = 0f;
            m_OutTangent = 0f;
        }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            m_Time = time;
            m_Value = value;
            m_InTangent = inTangent;
            m_OutTangent = outTangent;
        }

        internal float time => m_Time;
        internal float value => m_Value;
        internal float inTangent => m_InTangent;
        internal float outTangent => m_OutTangent;
    }
}
