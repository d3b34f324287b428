// Stand-in for Unity UI's ColorTween (UnityEngine.UI.CoroutineTween, made public): a colour blend that reports each step to its callbacks.
using UnityEngine.Events;

namespace UnityEngine.UI.CoroutineTween
{
    public struct ColorTween : ITweenValue
    {
        public enum ColorTweenMode
        {
            All,
            RGB,
            Alpha
        }

        private UnityAction<Color> m_Target;

        public Color startColor { get; set; }
        public Color targetColor { get; set; }
        public ColorTweenMode tweenMode { get; set; }
        public float duration { get; set; }
        public bool ignoreTimeScale { get; set; }

        /// <summary>
        /// Reports the blend at the given progress. In RGB mode the start alpha is kept; in Alpha mode the
        /// start RGB is kept.
        /// </summary>
        public void TweenValue(float floatPercentage)
        {
            if (!ValidTarget())
                return;

            Color from = startColor;
            Color newColor = Color.Lerp(from, targetColor, floatPercentage);
            if (tweenMode == ColorTweenMode.Alpha)
            {
                newColor.r = from.r;
                newColor.g = from.g;
                newColor.b = from.b;
            }
            else if (tweenMode == ColorTweenMode.RGB)
            {
                newColor.a = from.a;
            }
            m_Target(newColor);
        }

        public void AddOnChangedCallback(UnityAction<Color> callback)
        {
            m_Target += callback;
        }

        public bool ValidTarget()
        {
            return m_Target != null;
        }
    }
}
