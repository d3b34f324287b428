/*
 * Dialog condition comparing a BoolVariable's current value with IsTrue. It passes on equality, so
 * IsTrue false passes while the variable is false.
 */
using UnityEngine;

namespace ObvoLin.DialogSystem
{
    [DialogMenuItem("Variables/CheckBool")]
    [DialogNameItem("Check Bool")]
    public class CheckBoolVariable : Condition
    {
        public BoolVariable Variable;
        
        public bool IsTrue;

        public override bool Evaluate(int nodeID, in ConditionEvaluationData data)
        {
            return Variable.boolValue == IsTrue;
        }

        public override string GetConditionDescription()
        {
            // Without a variable the description falls back to "Unset" before Variable.name is
            // read.
            if (!Variable)
                return string.Format("Unset");
            return string.Format("{0} is {1}", Variable.name, IsTrue);
        }

        protected override void OnCopyValues(Condition copyFrom)
        {
            if (copyFrom is CheckBoolVariable)
            {
                var c = copyFrom as CheckBoolVariable;
                IsTrue = c.IsTrue;
                Variable = c.Variable;
            }
        }
    }
}
