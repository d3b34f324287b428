/*
 * Dialog condition comparing whether a named branch is active with the expected IsActive value. It
 * asks either the controller in the evaluation data or, when Convo is set, that conversation's own
 * controller from the dialog system.
 */
using UnityEngine;

namespace ObvoLin.DialogSystem
{
    [DialogMenuItem("General/IsBranchActive")]
    [DialogNameItem("IsBranchActive")]
    public class IsBranchActive : Condition
    {
        public Conversation Convo = null;
        public string BranchName;
        public bool IsActive = false;

        public override bool Evaluate(int nodeID, in ConditionEvaluationData data)
        {
            // If no convo, default to the current one
            if (Convo == null)
                return data.controller.IsBranchActive(BranchName) == IsActive;
            else
            {
                var controller = DialogSystemInternal.GetConversationController(Convo);
                // When the given conversation has no controller, its branches count as inactive,
                // so the result is true only when IsActive is false.
                if (controller != null)
                    return controller.IsBranchActive(BranchName) == IsActive;
                else return !IsActive;
            }
        }

        public override string GetConditionDescription()
        {
            return IsActive ? string.Format("Branch {0} is active", BranchName) : string.Format("Branch {0} is not active", BranchName);
        }

        protected override void OnCopyValues(Condition copyFrom)
        {
            if (copyFrom is IsBranchActive)
            {
                var c = copyFrom as IsBranchActive;
                this.Convo = c.Convo;
                this.BranchName = c.BranchName;
                this.IsActive = c.IsActive;
            }
        }
    }
}
