/*
 * Dialog condition that always evaluates to false, whatever the node or data, and has no settings
 * to copy.
 */
using UnityEngine;

namespace ObvoLin.DialogSystem
{
    [DialogMenuItem("General/Is Demo Build")]
    [DialogNameItem("Is Demo Build")]
    public class IsDemoBuild : Condition
    {
        public override bool Evaluate(int nodeID, in ConditionEvaluationData data) { return false; }
        public override string GetConditionDescription()
        { return string.Format("Is Demo Build"); }
        protected override void OnCopyValues(Condition copyFrom) { }
    }
}
