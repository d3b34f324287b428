/*
 * Dialog condition comparing the inventory's count for an item tag against a threshold.
 * AmountVariable, when assigned, supplies the threshold in place of Amount.
 */
using UnityEngine;

namespace ObvoLin.DialogSystem
{
    [DialogMenuItem("Inventory/HasItemTagAmount")]
    [DialogNameItem("Has Item Tag Amount")]
    public class HasItemTagAmount : Condition
    {
        public DialogActor Actor = null;
        public ItemTag Tag = null;
        public IntVariable AmountVariable = null;
        public int Amount;
        public ConditionUtils.NumberComparison Comparison;

        private int GetAmount()
        {
            return AmountVariable ? AmountVariable.intValue : Amount;
        }

        override public bool Evaluate(int nodeID, in ConditionEvaluationData data)
        {
            // A missing actor, tag or inventory makes the condition fail whatever the comparison.
            if (!Actor || !Tag) return false;
            if (!Actor.inventory) return false;

            // The tag overload of GetNumItems supplies the left operand; for example, Equals with
            // Amount 0 passes when it returns 0.
            return ConditionUtils.EvaluateNumber(Actor.inventory.GetNumItems(Tag), GetAmount(), Comparison);
        }

        public override string GetConditionDescription()
        {
            if (!Actor || !Tag) return "Invalid";
            return string.Format("{0} has {1} {2} {3}", Actor.name, Comparison.ToString(), AmountVariable ? AmountVariable.name : Amount.ToString(), Tag.name);
        }

        protected override void OnCopyValues(Condition copyFrom)
        {
            // Copying from a different condition type changes nothing.
            if (copyFrom is HasItemTagAmount)
            {
                var c = copyFrom as HasItemTagAmount;
                Actor = c.Actor;
                Tag = c.Tag;
                AmountVariable = c.AmountVariable;
                Amount = c.Amount;
                Comparison = c.Comparison;
            }
        }
    }
}
