/*
 * Dialog condition on the item the player interacted with: a particular item definition, any item,
 * or nothing. The decision is ConditionUtils.EvaluateItem on the interacted entry.
 */
using UnityEngine;

namespace ObvoLin.DialogSystem
{
    [DialogMenuItem("Inventory/InteractedItem")]
    [DialogNameItem("Interacted Item")]
    public class InteractedItem : Condition
    {
        public ConditionUtils.ItemComparison Comparison = ConditionUtils.ItemComparison.Interacted_With;
        public InventoryItem Item = null;

        public override bool Evaluate(int nodeID, in ConditionEvaluationData data)
        {
            // The interacted entry is reduced to its definition first, so Interacted_With compares
            // definitions, not inventory entries.
            return ConditionUtils.EvaluateItem(in data.interactedItem, in this.Item, Comparison);
        }
        public override string GetConditionDescription()
        {
            if (Comparison == ConditionUtils.ItemComparison.Interacted_With)
                return string.Format("Interacted with {0}", Item ? Item.name : "Unset");

            return string.Format(Comparison.ToString());
        }

        protected override void OnCopyValues(Condition copyFrom)
        {
            if (copyFrom is InteractedItem)
            {
                var c = copyFrom as InteractedItem;
                this.Comparison = c.Comparison;
                this.Item = c.Item;
            }
        }
    }
}
