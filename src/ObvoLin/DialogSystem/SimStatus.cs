namespace ObvoLin.DialogSystem
{
    /// <summary>
    /// Condition on whether the node is or has ever been displayed
    /// </summary>
    [DialogMenuItem("General/SimStatus")]
    [DialogNameItem("SimStatus")]
    public class SimStatus : Condition
    {
        public enum Status{ Displayed, Not_Displayed, Ever_Displayed, Not_Ever_Displayed}
        /// <summary>
        /// Use a different conversation to check dialog from
        /// </summary>
        public Conversation Conversation;
        /// <summary>
        /// Use this conversation's id
        /// </summary>
        public bool ThisID = false;
        /// <summary>
        /// Which node to check on
        /// </summary>
        public int NodeID = 0;
        /// <summary>
        /// Which display status should the node have?
        /// </summary>
        public Status Condition;
        
        /// <summary>
        /// Returns true if this condition is met, otherwise it returns false.
        /// </summary>
        /// <param name="nodeID">The NodeID of this Condition's DialogRow</param>
        /// <param name="data">The event data passed to this Conditional's Evaluate method</param>
        public override bool Evaluate(int nodeID, in ConditionEvaluationData data)
        {
            // The two "Ever" statuses ask the conversation for the all-time record instead of the
            // current display status.
            var ever = Condition == Status.Ever_Displayed || Condition == Status.Not_Ever_Displayed;
            // An assigned Conversation always uses NodeID; ThisID only applies to the owner's
            // conversation, where it swaps in the evaluating row's nodeID.
            var display = Conversation ? Conversation.GetSimStatus(NodeID, ever) : m_owner.Conversation.GetSimStatus(ThisID ? nodeID : NodeID, ever);

            // Displayed and Ever_Displayed pass the status through; the two Not_ statuses return
            // its negation.
            if(Condition == Status.Displayed || Condition == Status.Ever_Displayed)
            {
                return display;
            }
                
            return !display;
            
        }

        public override string GetConditionDescription()
        {
            if(Conversation)
            {
                return $"Node {NodeID} in {Conversation.name} is {Condition}";
            }

            // Without an external Conversation, ThisID decides whether the text names the
            // evaluating row or a fixed node.
            return ThisID? $"ThisID is {Condition}" : $"Node {NodeID} is {Condition}";
        }

        protected override void OnCopyValues(Condition copyFrom)
        {

            // A source of another condition type copies nothing.
            if (copyFrom is SimStatus)
            {
                SimStatus copy = copyFrom as SimStatus;
                ThisID = copy.ThisID;
                NodeID = copy.NodeID;
                Conversation = copy.Conversation;
                Condition = copy.Condition;

            }
        }
    }
}
