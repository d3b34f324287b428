/*
 * Dialog condition comparing how many of one item the actor's inventory holds against a threshold.
 * The threshold comes from AmountVariable if assigned, else from Amount.
 */
using UnityEngine;

namespace ObvoLin.DialogSystem
{
    [DialogMenuItem("Inventory/HasItemAmount")]
    [DialogNameItem("Has Item Amount")]
    public class HasItemAmount : Condition
    {
        public DialogActor Actor = null;
        public InventoryItem Item = null;
        public IntVariable AmountVariable = null;
        public int Amount;
        public ConditionUtils.NumberComparison Comparison;

        private int GetAmount()
        {
            return AmountVariable ? AmountVariable.intValue : Amount;
        }

        override public bool Evaluate(int nodeID, in ConditionEvaluationData data)
        {
            // An unset actor or item, or an actor without an inventory, fails every comparison,
            // including Less_Than and Not_Equal.
            if (!Actor || !Item) return false;
            if (!Actor.inventory) return false;
            
            // The item count is the left operand: holding 2 with Amount 3 and Less_Than gives 2 <
            // 3, which passes.
            return ConditionUtils.EvaluateNumber(Actor.inventory.GetNumItems(Item), GetAmount(), Comparison);
        }

        public override string GetConditionDescription()
        {
            if (!Actor || !Item) return "Invalid";
            // When a variable is assigned, the description shows its name rather than its current
            // value.
            return string.Format("{0} has {1} {2} {3}", Actor.name, Comparison.ToString(), AmountVariable ? AmountVariable.name : Amount.ToString(), Item.name);
        }

        protected override void OnCopyValues(Condition copyFrom)
        {
            if (copyFrom is HasItemAmount)
            {
                var c = copyFrom as HasItemAmount;
                Actor = c.Actor;
                Item = c.Item;
                AmountVariable = c.AmountVariable;
                Amount = c.Amount;
                Comparison = c.Comparison;
            }
        }
    }
}
