/*
 * Serializable link to a target node ID with a priority. The target node is looked up through the
 * owning conversation, and only when Validate runs with caching on.
 */
using System;
using UnityEngine;
using ObvoLin.DialogSystem;

namespace ObvoLin.DialogSystem
{
    // Connection from one node to another
    [Serializable]
    public class Connection
    {
        private Conversation m_conversation;
        public int NodeID = -1;
        public uint Priority = 10;
        [NonSerialized] private ConversationNode _cachedTarget;

        public Connection(int id, Conversation nodeOwner)
        {
            NodeID = id;
            m_conversation = nodeOwner;
        }


        public ConversationNode GetTarget()
        {
            return _cachedTarget;
        }


        public void Validate(Conversation owner, bool cache)
        {
            if (m_conversation != owner)
            {
                m_conversation = owner;
            }

            // Until Validate has run with cache true, GetTarget returns null.
            if (cache)
                _cachedTarget = m_conversation.GetNode(NodeID);
        }

    }
}
