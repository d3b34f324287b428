/*
 * Dialog condition testing the interacted item's definition against a list of items. IsTrue passes
 * when the definition is in the list, IsFalse when it is not. Both modes fail when nothing was
 * interacted with.
 */
using UnityEngine;

namespace ObvoLin.DialogSystem
{
    [DialogMenuItem("Inventory/InteractedItemList")]
    [DialogNameItem("Interacted Item List")]
    public class InteractedItemList : Condition
    {
        public ConditionUtils.BoolComparison Comparison = ConditionUtils.BoolComparison.IsTrue;
        public InventoryItem[] Items;

        public override bool Evaluate(int nodeID, in ConditionEvaluationData data)
        {
            // No interacted item fails both modes, so IsFalse does not mean "interacted with
            // nothing".
            if (data.interactedItem == null) return false;
            if (this.Comparison == ConditionUtils.BoolComparison.IsTrue)
            {

                for (int i = 0; i < Items.Length; i++)
                {
                    // A linear scan returning at the first matching definition; an empty list
                    // makes IsTrue fail and IsFalse pass.
                    if (data.interactedItem.GetDefinition() == Items[i])
                        return true;
                }
                return false;
            }
            else
            {
                for (int i = 0; i < Items.Length; i++)
                {
                    if (data.interactedItem.GetDefinition() == Items[i])
                        return false;
                }
                return true;
            }
        }
        public override string GetConditionDescription()
        {
            string content = "";
            for (int i = 0; i < Items.Length; i++)
            {
                // Unset slots are skipped, so the description lists only assigned items, one per
                // line.
                if (Items[i] == null)
                    continue;
                content += Items[i].name + "\n";
            }
            if (Comparison == ConditionUtils.BoolComparison.IsTrue)
            {
                return string.Format("Interacted with any of these items: \n {0}", content);
            }
            else
            {
                return string.Format("Not interacted with any of these items: \n {0}", content);
            }
        }

        protected override void OnCopyValues(Condition copyFrom)
        {
            if (copyFrom is InteractedItemList)
            {
                var c = copyFrom as InteractedItemList;
                this.Comparison = c.Comparison;
                //copy values
                this.Items = new InventoryItem[c.Items.Length];
                c.Items.CopyTo(this.Items, 0);

            }
        }
    }
}
