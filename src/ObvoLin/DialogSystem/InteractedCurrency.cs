/*
 * Dialog condition on the item the player interacted with, judged by its currency: a particular
 * currency, any currency item, or no item at all. The check itself is
 * ConditionUtils.EvaluateCurrency on the interacted entry.
 */
using UnityEngine;

namespace ObvoLin.DialogSystem
{
    [DialogMenuItem("Inventory/InteractedCurrency")]
    [DialogNameItem("Interacted Currency")]
    public class InteractedCurrency : Condition
    {
        public ConditionUtils.ItemComparison Comparison = ConditionUtils.ItemComparison.Interacted_With;
        public Currency Currency = null;

        public override bool Evaluate(int nodeID, in ConditionEvaluationData data)
        {
            return ConditionUtils.EvaluateCurrency(in data.interactedItem, in this.Currency, Comparison);
        }
        public override string GetConditionDescription()
        {
            if (Comparison == ConditionUtils.ItemComparison.Interacted_With)
                return string.Format("Interacted with {0}", Currency ? Currency.name : "Unset");

            // The other modes ignore Currency, so the enum value's name alone describes them.
            return string.Format(Comparison.ToString());
        }

        protected override void OnCopyValues(Condition copyFrom)
        {
            if (copyFrom is InteractedCurrency)
            {
                var c = copyFrom as InteractedCurrency;
                this.Comparison = c.Comparison;
                this.Currency = c.Currency;
            }
        }
    }
}
