// Stand-in for Unity UI's TweenRunner<T> (UnityEngine.UI.CoroutineTween, made public): runs one tween at a time as a coroutine on a MonoBehaviour.
using System.Collections;

namespace UnityEngine.UI.CoroutineTween
{
    public class TweenRunner<T> where T : struct, ITweenValue
    {
        protected MonoBehaviour m_CoroutineContainer;
        protected IEnumerator m_Tween;

        /// <summary>Advances by scaled or unscaled frame time until the duration has passed, then lands on the end value.</summary>
        private static IEnumerator Start(T tweenInfo)
        {
            if (!tweenInfo.ValidTarget())
                yield break;

            float elapsedTime = 0f;
            while (elapsedTime < tweenInfo.duration)
            {
                elapsedTime += tweenInfo.ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                tweenInfo.TweenValue(Mathf.Clamp01(elapsedTime / tweenInfo.duration));
                yield return null;
            }
            tweenInfo.TweenValue(1f);
        }

        public void Init(MonoBehaviour coroutineContainer)
        {
            m_CoroutineContainer = coroutineContainer;
        }

        /// <summary>
        /// Stops the running tween and starts this one. On an inactive container no coroutine can run, so the
        /// tween jumps to its end value at once.
        /// </summary>
        public void StartTween(T info)
        {
            if (m_CoroutineContainer == null)
            {
                Debug.LogWarning("Coroutine container not configured... did you forget to call Init?");
                return;
            }

            StopTween();

            if (!m_CoroutineContainer.gameObject.activeInHierarchy)
            {
                info.TweenValue(1f);
                return;
            }

            m_Tween = Start(info);
            m_CoroutineContainer.StartCoroutine(m_Tween);
        }

        public void StopTween()
        {
            if (m_Tween != null)
            {
                m_CoroutineContainer.StopCoroutine(m_Tween);
                m_Tween = null;
            }
        }
    }
}
