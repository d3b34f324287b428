using UnityEngine;

namespace ObvoLin.DialogSystem
{
    /// <summary>
    /// Condition on how long it has been since the node last appeared
    /// </summary>
    [DialogMenuItem("General/LastDisplayed")]
    [DialogNameItem("LastDisplayed")]
    public class LastDisplayTime : Condition
    {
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
        /// How should the time comparison happen?
        /// </summary>
        public ConditionUtils.NumberComparison Comparison;
        /// <summary>
        /// The minimum or maximum value we care about determined by the comparison
        /// </summary>
        public float Treshhold;
        
        /// <summary>
        /// Returns true if this condition is met, otherwise it returns false.
        /// </summary>
        /// <param name="nodeID">The NodeID of this Condition's DialogRow</param>
        /// <param name="data">The event data passed to this Conditional's Evaluate method</param>
        public override bool Evaluate(int nodeID, in ConditionEvaluationData data)
        {
            // Elapsed seconds since the node last showed. An assigned Conversation always reads
            // NodeID there and ignores ThisID; otherwise the owner's conversation reads the
            // evaluating row's nodeID when ThisID is set, else NodeID.
            var lastDisplay = Time.time - (Conversation ? Conversation.GetLastDisplayTime(NodeID) : m_owner.Conversation.GetLastDisplayTime(ThisID ? nodeID : NodeID));

            // Treshhold is in seconds, so with Time.time at 100 and a last display at 70 the value
            // compared is 30.
            return ConditionUtils.EvaluateNumber(lastDisplay, Treshhold, Comparison);
        }

        public override string GetConditionDescription()
        {
            if(Conversation)
            {
                // The text mirrors the Evaluate precedence: an assigned Conversation wins over
                // ThisID.
                return $"Node {NodeID} in {Conversation.name} last displayed\n{Comparison} {Treshhold} seconds ago";
            }

            return ThisID? $"ThisID last displayed\n{Comparison} {Treshhold} seconds ago" : $"Node {NodeID} last displayed\n{Comparison} {Treshhold} seconds ago";
        }

        protected override void OnCopyValues(Condition copyFrom)
        {

            // A condition of another type leaves every field unchanged.
            if (copyFrom is LastDisplayTime)
            {
                LastDisplayTime copy = copyFrom as LastDisplayTime;
                ThisID = copy.ThisID;
                NodeID = copy.NodeID;
                Conversation = copy.Conversation;
                Comparison = copy.Comparison;
                Treshhold = copy.Treshhold;

            }
        }
    }
}
