/*
 * A static registry of editor listeners. It tells each registered listener when a tree node starts
 * or stops being displayed, and when a tree is reset.
 */
using System.Collections.Generic;
using UnityEngine;
namespace ObvoLin.Animation
{
    public static class AnimationTreeEditorInterface
    {
        private static List<IAnimationTreeEditor> m_listeners = new List<IAnimationTreeEditor>();

        /// <summary>
        /// Removing first keeps each listener in the list once and moves it to the end.
        /// </summary>
        public static void AddListener(IAnimationTreeEditor e)
        {
            m_listeners.Remove(e);
            m_listeners.Add(e);
        }

        public static void RemoveListener(IAnimationTreeEditor e)
        {
            m_listeners.Remove(e);
        }

        /// <summary>
        /// Null entries are skipped but stay in the list.
        /// </summary>
        public static void DisplayingNode(AnimationTree tree, int nodeID, bool displaying)
        {
            for (int i = 0; i < m_listeners.Count; i++)
            {
                if(m_listeners[i] != null)
                m_listeners[i].PlayingState(tree, nodeID, displaying);
            }
        }

        public static void ResetTree(AnimationTree tree)
        {
            for (int i = 0; i < m_listeners.Count; i++)
            {
                if (m_listeners[i] != null)
                    m_listeners[i].ResetTree(tree);
            }
        }
    }
}
