using System.Collections.Generic;
using UnityEngine;

namespace ObvoLin.DialogSystem
{
    public static class ConversationEditorInterface
    {
        public static void AddListener(IConversationEditor e)
        {
            // Removing first keeps each listener in the list at most once; adding twice moves it
            // to the end.
            m_listeners.Remove(e);
            m_listeners.Add(e);
        }

        public static void RemoveListener(IConversationEditor e)
        {
            m_listeners.Remove(e);
        }

        /// <summary>
        /// Null entries are skipped instead of being pruned, so a destroyed listener does not break
        /// the loop.
        /// </summary>
        public static void DisplayingNode(Conversation conversation, int nodeID, bool displaying)
        {
            for(int x = 0; x < m_listeners.Count; ++x)
            {
                if(m_listeners[x] != null)
                    m_listeners[x].DisplayingNode(conversation, nodeID, displaying);
            }
        }

        static List<IConversationEditor> m_listeners = new List<IConversationEditor>();
    }
}
