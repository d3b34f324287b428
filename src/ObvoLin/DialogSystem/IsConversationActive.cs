/*
 * Dialog condition comparing whether a conversation is active, looked up in the dialog system by
 * its conversationID, with the expected IsActive flag.
 */
using UnityEngine;

namespace ObvoLin.DialogSystem
{
    [DialogMenuItem("General/ConversationActive")]
    [DialogNameItem("ConversationActive")]
    public class IsConversationActive : Condition
    {
        public Conversation Conversation = null;
        public bool IsActive = false;

        public override bool Evaluate(int nodeID, in ConditionEvaluationData data)
        {
            // With no conversation assigned the condition passes in both modes.
            if(!Conversation) return true;
            return (DialogSystemInternal.IsConversationActive(Conversation.conversationID) == IsActive);
        }
        public override string GetConditionDescription()
        {
            if (Conversation)
                return string.Format("Conversation {0} is active: {1}", Conversation.name, IsActive);
            // Without a conversation the description also leaves out the expected state.
            return "Unset";
        }

        protected override void OnCopyValues(Condition copyFrom)
        {
            if (copyFrom is IsConversationActive)
            {
                var c = copyFrom as IsConversationActive;
                this.Conversation = c.Conversation;
                this.IsActive = c.IsActive;
            }
        }
    }
}
