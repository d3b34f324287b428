/*
 * Dialog condition that compares a TextVariable's current text with Value through
 * ConditionUtils.EvaluateText, passing StartIndex and Length along with the chosen comparison.
 */
using UnityEngine;

namespace ObvoLin.DialogSystem
{
    [DialogMenuItem("Variables/CheckText")]
    [DialogNameItem("Check Text")]
    public class CheckTextVariable : Condition
    {
        public TextVariable Variable;
        
        public ConditionUtils.TextComparison Comparison;

        public string Value;

        /// <summary>
        /// Default to 0 and 1. They are handed to EvaluateText as they are, and the description
        /// does not show them.
        /// </summary>
        public int StartIndex = 0, Length = 1;

        public override bool Evaluate(int nodeID, in ConditionEvaluationData data)
        {
            string txt = Variable.textValue;
            // Value is passed by ref, so EvaluateText is able to replace this condition's stored
            // Value.
            return ConditionUtils.EvaluateText(in txt, ref Value, in StartIndex, in Length, Comparison);
        }

        public override string GetConditionDescription()
        {
            if (!Variable)
                return string.Format("Unset");
            return string.Format("{0} is {1} to {2}", Variable.name, Comparison, Value);
        }

        protected override void OnCopyValues(Condition copyFrom)
        {
            if (copyFrom is CheckTextVariable)
            {
                var c = copyFrom as CheckTextVariable;
                Value = c.Value;
                Comparison = c.Comparison;
                Variable = c.Variable;
                StartIndex = c.StartIndex;
                Length = c.Length;
            }
        }
    }
}
