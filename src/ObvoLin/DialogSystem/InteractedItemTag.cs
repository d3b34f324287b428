/*
 * Dialog condition on whether the interacted item carries a given tag, or whether any item or
 * nothing was interacted with. The decision is ConditionUtils.EvaluateTag on the interacted entry.
 */
using UnityEngine;

namespace ObvoLin.DialogSystem
{
    [DialogMenuItem("Inventory/InteractedItemTag")]
    [DialogNameItem("Interacted Item Tag")]
    public class InteractedItemTag : Condition
    {
        public ConditionUtils.ItemComparison Comparison = ConditionUtils.ItemComparison.Interacted_With;
        public ItemTag Tag = null;

        public override bool Evaluate(int nodeID, in ConditionEvaluationData data)
        {
            // The entry is reduced to its definition first, and an unset Tag is passed on to
            // HasTag unchanged.
            return ConditionUtils.EvaluateTag(in data.interactedItem, in this.Tag, Comparison);
        }
        public override string GetConditionDescription()
        {
            if (Comparison == ConditionUtils.ItemComparison.Interacted_With)
                return string.Format("Interacted with tag {0}", Tag ? Tag.name : "Unset");

            return string.Format(Comparison.ToString());
        }

        protected override void OnCopyValues(Condition copyFrom)
        {
            if (copyFrom is InteractedItemTag)
            {
                var c = copyFrom as InteractedItemTag;
                this.Comparison = c.Comparison;
                this.Tag = c.Tag;
            }
        }
    }
}
