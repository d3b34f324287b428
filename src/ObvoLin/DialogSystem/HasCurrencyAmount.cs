/*
 * Dialog condition comparing how much of a currency the actor's inventory holds against a
 * threshold. The threshold comes from AmountVariable when one is assigned, otherwise from the
 * fixed Amount.
 */
using UnityEngine;

namespace ObvoLin.DialogSystem
{
    [DialogMenuItem("Inventory/HasCurrencyAmount")]
    [DialogNameItem("Has Currency Amount")]
    public class HasCurrencyAmount : Condition
    {
        public DialogActor Actor = null;
        public Currency Currency = null;
        public IntVariable AmountVariable = null;
        public int Amount;
        public ConditionUtils.NumberComparison Comparison;

        private int GetAmount()
        {
            // An assigned variable replaces Amount entirely; for example, Amount 10 with a
            // variable holding 3 compares against 3.
            return AmountVariable ? AmountVariable.intValue : Amount;
        }

        override public bool Evaluate(int nodeID, in ConditionEvaluationData data)
        {
            // A missing actor, currency or inventory fails whatever the comparison, even
            // Less_Than.
            if (!Actor || !Currency) return false;
            if (!Actor.inventory) return false;

            // The held amount is the left operand, so More_Than with a threshold of 5 passes at 6
            // or more.
            return ConditionUtils.EvaluateNumber(Actor.inventory.GetCurrencyAmount(Currency), GetAmount(), Comparison);
        }

        public override string GetConditionDescription()
        {
            if (!Actor || !Currency) return "Invalid";
            return string.Format("{0} has {1} {2} {3}", Actor.name, Comparison.ToString(), AmountVariable ? AmountVariable.name : Amount.ToString(), Currency.name);
        }

        protected override void OnCopyValues(Condition copyFrom)
        {
            if (copyFrom is HasCurrencyAmount)
            {
                var c = copyFrom as HasCurrencyAmount;
                Actor = c.Actor;
                Currency = c.Currency;
                AmountVariable = c.AmountVariable;
                Amount = c.Amount;
                Comparison = c.Comparison;
            }
        }
    }
}
