/*
 * Dialog condition whose result is just the IsTrue field; the node ID and evaluation data are
 * ignored.
 */
using UnityEngine;

namespace ObvoLin.DialogSystem
{
    [DialogMenuItem("General/Dummy")]
    [DialogNameItem("Dummy")]
    public class DummyCondition : Condition
    {
        public bool IsTrue = false;

        override public bool Evaluate(int nodeID, in ConditionEvaluationData data) { return IsTrue; }
        public override string GetConditionDescription()
        { return string.Format("IsTrue : {0}", IsTrue); }

        protected override void OnCopyValues(Condition copyFrom)
        {
            // Only another DummyCondition is copied from; any other condition type leaves IsTrue
            // unchanged.
            if (copyFrom is DummyCondition)
            {
                var c = copyFrom as DummyCondition;
                IsTrue = c.IsTrue;
            }
        }
    }
}
