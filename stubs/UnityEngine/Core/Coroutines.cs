// Stand-in for Unity's coroutine scheduler: null, WaitForSeconds, WaitForEndOfFrame, custom yields, nested routines.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Coroutines
    {
        internal static readonly List<Coroutine> s_running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine(owner, routine);
            s_running.Add(c);
            Advance(c);
            return c;
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var c in s_running.ToArray())
            {
                if (c.m_owner == owner && routine != null && c.m_routine == routine)
                    Finish(c);
            }
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (var c in s_running.ToArray())
            {
                if (ReferenceEquals(c.m_owner, owner))
                    Finish(c);
            }
        }

        private static void Finish(Coroutine c)
        {
            c.m_done = true;
            c.m_stack.Clear();
            s_running.Remove(c);
        }

        /// <summary>Runs the routine until its next yield that waits.</summary>
        private static void Advance(Coroutine c)
        {
            c.m_lastFrame = Time.frameCount;
            while (!c.m_done)
            {
                var top = c.m_stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                    Finish(c);
                    return;
                }
                if (c.m_done)
                    return;
                if (!more)
                {
                    c.m_stack.Pop();
                    if (c.m_stack.Count == 0)
                        Finish(c);
                    continue;
                }
                switch (top.Current)
                {
                    case WaitForSeconds w:
                        c.m_resumeAt = Time.time + w.m_Seconds;
                        return;
                    case WaitForEndOfFrame _:
                        c.m_waitEndOfFrame = true;
                        return;
                    case Coroutine other:
                        if (other.m_done)
                            continue;
                        c.m_waitFor = other;
                        return;
                    case IEnumerator nested:
                        c.m_stack.Push(nested);
                        continue;
                    // WaitForFixedUpdate and any other value resume next frame here, while Unity
                    // waits for the physics step on WaitForFixedUpdate.
                    default:
                        return;
                }
            }
        }

        internal static void RunFrame()
        {
            foreach (var c in s_running.ToArray())
            {
                if (c.m_done || c.m_waitEndOfFrame || c.m_lastFrame >= Time.frameCount || Time.time < c.m_resumeAt)
                    continue;
                if (c.m_waitFor != null)
                {
                    if (!c.m_waitFor.m_done)
                        continue;
                    c.m_waitFor = null;
                }
                Advance(c);
            }
        }

        internal static void RunEndOfFrame()
        {
            foreach (var c in s_running.ToArray())
            {
                if (c.m_done || !c.m_waitEndOfFrame)
                    continue;
                c.m_waitEndOfFrame = false;
                Advance(c);
            }
        }
    }
}
