/*
 * Dialog condition on whether a conversation has started, read from its conversationStarted flag
 * (Started and Not_Started) or its conversationEverStarted flag (Ever_Started and
 * Not_Ever_Started).
 */
using UnityEngine;

namespace ObvoLin.DialogSystem
{
    [DialogMenuItem("General/ConversationStarted")]
    [DialogNameItem("ConversationStarted")]
    public class ConversationStarted : Condition
    {
        public enum Status
        {
            Started,
            Not_Started,
            Ever_Started,
            Not_Ever_Started
        }

        public Conversation Conversation = null;
        public Status Condition;

        public override bool Evaluate(int nodeID, in ConditionEvaluationData data)
        {
            // True for the two Ever modes, which selects conversationEverStarted instead of
            // conversationStarted.
            var status = this.Condition == Status.Ever_Started || this.Condition == Status.Not_Ever_Started;
            // With no conversation set the status reads as false, so the Not modes pass and the
            // positive modes fail.
            var evaluatedStatus = Conversation ? status ? Conversation.conversationEverStarted : Conversation.conversationStarted : false;

            if(this.Condition == Status.Started || this.Condition == Status.Ever_Started)
            {
                return evaluatedStatus;
            }
            // Not_Started and Not_Ever_Started invert the chosen flag.
            return !evaluatedStatus;
        }
        public override string GetConditionDescription()
        {
            if (Conversation)
                return string.Format("Conversation {0} has {1}", Conversation.name, Condition);
            return string.Format("Conversation unset has {0}", Condition);
        }

        protected override void OnCopyValues(Condition copyFrom)
        {
            if(copyFrom is ConversationStarted)
            {
                var c = copyFrom as ConversationStarted;
                this.Conversation = c.Conversation;
                this.Condition = c.Condition;
            }
        }
    }
}
