/*
 * Dialog condition that compares an IntVariable's current value against the fixed Value using the
 * chosen ConditionUtils comparison.
 */
using UnityEngine;

namespace ObvoLin.DialogSystem
{
    [DialogMenuItem("Variables/CheckInt")]
    [DialogNameItem("Check Int")]
    public class CheckIntVariable : Condition
    {
        public IntVariable Variable;
        
        public ConditionUtils.NumberComparison Comparison;

        public int Value;

        public override bool Evaluate(int nodeID, in ConditionEvaluationData data)
        {
            // The variable is the left operand and Value the right, so a variable at 5 with Value
            // 3 is tested as 5 against 3.
            return ConditionUtils.EvaluateNumber(Variable.intValue, Value, Comparison);
        }

        public override string GetConditionDescription()
        {
            if (!Variable)
                return string.Format("Unset");
            // Comparison is formatted by its enum name.
            return string.Format("{0} is {1} to {2}", Variable.name, Comparison, Value);
        }

        protected override void OnCopyValues(Condition copyFrom)
        {
            if (copyFrom is CheckIntVariable)
            {
                var c = copyFrom as CheckIntVariable;
                Value = c.Value;
                Comparison = c.Comparison;
                Variable = c.Variable;
            }
        }
    }
}
