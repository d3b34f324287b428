// Stand-in for UnityEngine.Events: UnityEvent with zero to two arguments and its runtime listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> m_calls = new List<UnityAction>();

        public void AddListener(UnityAction call) => m_calls.Add(call);
        public void RemoveListener(UnityAction call) => m_calls.Remove(call);

        public void Invoke()
        {
            foreach (var c in m_calls.ToArray())
                c();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        private readonly List<UnityAction<T0>> m_calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => m_calls.Add(call);
        public void RemoveListener(UnityAction<T0> call) => m_calls.Remove(call);

        public void Invoke(T0 arg0)
        {
            foreach (var c in m_calls.ToArray())
                c(arg0);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        /// <summary>
        /// Unlike Unity's UnityEvent&lt;T0, T1&gt;, this stub has no AddListener or RemoveListener,
        /// so the list stays empty and Invoke calls nothing.
        /// </summary>
        private readonly List<UnityAction<T0, T1>> m_calls = new List<UnityAction<T0, T1>>();

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (var c in m_calls.ToArray())
                c(arg0, arg1);
        }
    }
}
