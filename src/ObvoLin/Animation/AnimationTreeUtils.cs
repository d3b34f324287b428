/*
 * A static clipboard for animation states. Copying stores detached clones positioned relative to a
 * given point and drops transitions that lead to nodes outside the copied set. Pasting returns
 * fresh clones, so the same clipboard can be pasted many times without the pasted states sharing
 * objects.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ObvoLin.Animation
{
    public static class AnimationTreeUtils
    {
        private static List<AnimationState> _copiedStates = new List<AnimationState>();
        public static List<AnimationState> copiedStates => _copiedStates;
        public static bool hasStatesCopied => _copiedStates.Count > 0;

        /// <summary>
        /// Keeps NodeID and canvas position, passes null and -1 for the other constructor
        /// arguments, then copies the remaining values from t.
        /// </summary>
        public static AnimationState GetCopy(this AnimationState t)
        {
            AnimationState state = new AnimationState(t.NodeID, t.CanvasPosition, null, -1);
            state.CopyValues(t);

            return state;
        }

        /// <summary>
        /// Clones again on every call, so pasted states never share objects with the clipboard.
        /// </summary>
        public static List<AnimationState> GetConversationNodesToPaste()
        {
            var l = new List<AnimationState>();
            for (int i = 0; i < _copiedStates.Count; i++)
            {
                AnimationState c = _copiedStates[i].GetCopy();
                if (c != null)
                {
                    l.Add(c);
                }
            }
            return l;
        }

        /// <summary>
        /// Replaces the clipboard. For example, copying nodes 1 and 2 with pos (100,100), where
        /// node 1 at (300,200) has transitions to 2 and 5, stores node 1 at (200,100) and removes
        /// its transition to 5.
        /// </summary>
        public static void CopySelectedNodes(List<AnimationState> toCopy, Vector2 pos)
        {
            _copiedStates.Clear();
            for (int i = 0; i < toCopy.Count; i++)
            {
                AnimationState c = toCopy[i].GetCopy();
                if (c != null)
                {
                    c.CanvasPosition -= pos;
                    _copiedStates.Add(c);
                }
            }

            for (int i = 0; i < _copiedStates.Count; i++)
            {
                // IDs are collected first and removed afterwards, so Transitions is not changed
                // while it is being iterated.
                var conversationIDsToRemove = new List<int>();
                for (int j = 0; j < _copiedStates[i].Transitions.Count; j++)
                {
                    if (!CopiedConversationNodesHasID(_copiedStates[i].Transitions[j].NodeID))
                    {
                        conversationIDsToRemove.Add(_copiedStates[i].Transitions[j].NodeID);
                    }
                }

                for (int j = 0; j < conversationIDsToRemove.Count; j++)
                {
                    _copiedStates[i].RemoveTransition(conversationIDsToRemove[j]);
                }
            }
        }

        public static bool CopiedConversationNodesHasID(int id)
        {
            for (int i = 0; i < _copiedStates.Count; i++)
            {
                if (_copiedStates[i].NodeID == id)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
