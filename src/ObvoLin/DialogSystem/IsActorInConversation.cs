/*
 * Dialog condition that tests, through ConditionUtils, whether an actor stands in the chosen
 * relation to a conversation. That conversation is either the one set here or the conversation of
 * the tree that owns this node.
 */
using UnityEngine;

namespace ObvoLin.DialogSystem
{
    [DialogMenuItem("General/IsActorInConversation")]
    [DialogNameItem("Is Actor In Conversation")]
    public class IsActorInConversation : Condition
    {
        public Conversation Conversation;
        public DialogActor Actor;
        public ConditionUtils.ActorConversationComparison Comparison;

        public override bool Evaluate(int nodeID, in ConditionEvaluationData data)
        {
            // With no Conversation set it falls back to the owner's, which is only available after
            // ConditionTree.Validate has set m_owner and the tree's conversation.
            return ConditionUtils.EvaluateConversationState(in Actor, (Conversation ? Conversation : m_owner.Conversation), Comparison);
        }

        public override string GetConditionDescription()
        {
            // The any-conversation comparisons take no specific conversation, so their description
            // leaves it out; otherwise an unset Conversation is shown as "This".
            var hasConv = Comparison == ConditionUtils.ActorConversationComparison.In_Any_Conversation
                        || Comparison == ConditionUtils.ActorConversationComparison.Not_In_Any_Conversation;

            if(hasConv)
                return string.Format("{0} <color={2}>{1}:</color>", Actor ? Actor.name : "unset", Comparison, ColorSecondary);
            else
                return string.Format("{0} <color={3}>{1}:</color><color={4}> {2}", 
                    Actor ? Actor.name : "unset", Comparison, Conversation == null ? "This" : Conversation.name, ColorSecondary, ColorTertiary);
        }

        protected override void OnCopyValues(Condition copyFrom)
        {
            if (copyFrom is IsActorInConversation)
            {
                var c = copyFrom as IsActorInConversation;
                Conversation = c.Conversation;
                Actor = c.Actor;
                Comparison = c.Comparison;
            }
        }
    }
}
