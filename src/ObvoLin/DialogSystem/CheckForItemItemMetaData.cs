/*
 * Dialog condition that checks whether the actor holds any of the listed items carrying a metadata
 * entry for Key that matches Data. Only items the actor actually holds are tested, and their
 * results are OR-ed together. Comparison only chooses between passing on a match (Equals) and
 * passing on no match (any other value).
 */
using UnityEngine;

namespace ObvoLin.DialogSystem
{
    [DialogMenuItem("Inventory/CheckForItemItemMetaData")]
    [DialogNameItem("Check For Item MetaData")]
    public class CheckForItemItemMetaData : Condition
    {
        public DialogActor Actor = null;
        public InventoryItem[] Items;
        public bool CheckAll = true;
        public ConditionUtils.TextComparison Comparison = ConditionUtils.TextComparison.Equals;
        public string Key;
        public string Data;

        public override bool Evaluate(int nodeID, in ConditionEvaluationData data)
        {
            // Without an actor there is no inventory to search, so the condition fails.
            if (!Actor) return false;
            bool CheckResult = false;
            bool CheckExist = false;

            for (int i = 0; i < Items.Length; i++)
            {
                if (Actor.inventory.HasItem(Items[i].ItemID))
                {
                    var result = Actor.inventory.HasAnyItemWithMetaData(Items[i], Key, Data);
                    CheckExist = true;
                    CheckResult |= result;
                    // With CheckAll off, the first held item with matching metadata decides at
                    // once: Equals passes, other comparisons fail.
                    if (!CheckAll & CheckResult) { return Comparison == ConditionUtils.TextComparison.Equals; }
                }
            }

            // If none of the listed items is held, the condition passes whatever the comparison.
            // Otherwise Equals returns the OR of the matches and any other mode returns its
            // negation. For example, two held items with one match give true for Equals and false
            // for Not_Equal.
            return CheckExist ? ((Comparison == ConditionUtils.TextComparison.Equals) ? CheckResult : !CheckResult) : true;
        }
        public override string GetConditionDescription()
        {
            return string.Format("Check For Item MetaData {0} is {1} to {2} ", Key, Comparison, Data);
        }

        protected override void OnCopyValues(Condition copyFrom)
        {
            if (copyFrom is CheckForItemItemMetaData)
            {
                var c = copyFrom as CheckForItemItemMetaData;
                this.Actor = c.Actor;
                this.Comparison = c.Comparison;
                this.Key = c.Key;
                this.Data = c.Data;
                this.Items = c.Items;
                this.CheckAll = c.CheckAll;
            }
        }
    }
}
