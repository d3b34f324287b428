// Stand-in for Cinemachine 2's CinemachineBlendDefinition: the blend style and duration, with each style's easing curve.
namespace Cinemachine
{
    public struct CinemachineBlendDefinition
    {
        public enum Style
        {
            Cut = 0,
            EaseInOut = 1,
            EaseIn = 2,
            EaseOut = 3,
            Linear = 6
        }

        public Style m_Style;
        public float m_Time;

        public CinemachineBlendDefinition(Style style, float time)
        {
            m_Style = style;
            m_Time = time;
        }

        /// <summary>
        /// The weight of the incoming camera at a fraction t of the blend. The eased styles are
        /// cubic Hermite curves from 0 to 1: EaseInOut flat at both ends, EaseIn flat where it
        /// arrives at the incoming camera, EaseOut flat where it leaves the outgoing one.
        /// </summary>
        internal float Evaluate(float t)
        {
            if (t <= 0f)
                return 0f;
            if (t >= 1f)
                return 1f;
            switch (m_Style)
            {
                case Style.EaseInOut:
                    return t * t * (3f - 2f * t);
                case Style.EaseIn:
                    return t + t * t - t * t * t;
                case Style.EaseOut:
                    return 2f * t * t - t * t * t;
                case Style.Linear:
                    return t;
                default:
                    return 1f;
            }
        }
    }
}
