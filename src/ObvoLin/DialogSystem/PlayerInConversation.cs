namespace ObvoLin.DialogSystem
{
    /// <summary>
    /// Conditions on if the player is currently in a conversation
    /// </summary>
    [DialogMenuItem("General/PlayerInConversation")]
    [DialogNameItem("PlayerInConversation")]
    public class PlayerInConversation : Condition
    {
        /// <summary>
        /// Use a different conversation to check dialog from
        /// </summary>
        public Conversation Conversation;
        /// <summary>
        /// Which conversation state should the player be in?
        /// </summary>
        public ConditionUtils.ActorConversationComparison Comparison;
        
        /// <summary>
        /// Returns true if this condition is met, otherwise it returns false.
        /// </summary>
        /// <param name="nodeID">The NodeID of this Condition's DialogRow</param>
        /// <param name="data">The event data passed to this Conditional's Evaluate method</param>
        public override bool Evaluate(int nodeID, in ConditionEvaluationData data)
        {
            // With no Conversation assigned, the check falls back to the conversation that owns
            // this condition.
            var conversation = Conversation ? Conversation : m_owner.Conversation;
            return ConditionUtils.EvaluatePlayerConversationState(conversation, Comparison);
        }

        public override string GetConditionDescription()
        {
            // The "any conversation" comparisons do not depend on a specific conversation, so the
            // description omits the conversation name.
            var generalConditionTest = (Comparison == ConditionUtils.ActorConversationComparison.In_Any_Conversation || Comparison == ConditionUtils.ActorConversationComparison.Not_In_Any_Conversation);
            if(generalConditionTest)
            {
                return $"Player <color={ColorSecondary}>{Comparison}:</color>";
            }

            // A null Conversation reads as "This" because Evaluate then uses the owner's
            // conversation.
            return $"Player <color={ColorSecondary}>{Comparison}:</color><color={ColorTertiary}> {(Conversation==null? "This": Conversation.name)}";
        }

        protected override void OnCopyValues(Condition copyFrom)
        {

            // Copying from a different condition type is a no-op.
            if (copyFrom is PlayerInConversation)
            {
                PlayerInConversation copy = copyFrom as PlayerInConversation;
                Conversation = copy.Conversation;
                Comparison = copy.Comparison;
            }
        }
    }
}
