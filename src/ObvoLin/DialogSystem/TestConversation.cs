/*
 * Starts the assigned conversation at time zero and forwards skip requests to the controller it
 * gets back. Skips do nothing until a start has succeeded.
 */
using UnityEngine;

namespace ObvoLin.DialogSystem {
    public class TestConversation : MonoBehaviour
    {
        public Conversation Conversation;

        ConversationController m_controller;
        
        
        public void StartConversation()
        {
            if (DialogSystemInternal.StartConversation(Conversation, out ConversationController control, 0f))
            {
                m_controller = control;
            }
        }

        public void DoSkip(SkipType t)
        {
            if (m_controller != null) m_controller.SkipCurrentNode(t);
        }

        public void StopConversation()
        {
            
        }
    }
}
