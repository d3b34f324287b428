/*
 * Zero-length node that has an actor's inventory pay an amount of currency described by a
 * PayCurrencyData value, which carries the currency, the amount and an optional amount variable.
 * OnStart finishes the node even when the actor or inventory is missing. TriggerInstant makes the
 * same call without finishing, and fast-forward skips before the node starts go through
 * TriggerInstant.
 */
using System;
using UnityEngine;

namespace ObvoLin.DialogSystem
{
    [Serializable, DialogMenuItem("Inventory/Pay Currency"), DialogNameItem("Pay Currency")]
    public class PayCurrency : NodeSequence
    {
        public DialogActor Actor;
        public Inventory.PayCurrencyData Data;
        [NonSerialized]
        private ISequenceNode m_owner;

        private int GetAmount() => (Data.AmountVar) ? Data.AmountVar.intValue : Data.Amount;

        public override string displayTitle => "PayCurrency: ";

        /// <summary>
        /// The label reads the currency name, then the amount variable's name or the literal
        /// amount, then the paying actor.
        /// </summary>
        public override string displayInfo => $"{((Data.Currency) ? Data.Currency.name : "missing")} x{((Data.AmountVar) ? Data.AmountVar.name : Data.Amount.ToString())} from {((Actor) ? Actor.name : "Missing")}";
        public override float length => 0;
        

        protected override void OnNodeEntered(ISequenceNode owner, ISequenceController controller)
        {
            m_owner = owner;
        }

        protected override void OnStart(ISequenceController controller, float nodeLocalTime)
        {
            // Without an actor or inventory, nothing is paid, but the node still finishes so the
            // sequence moves on.
            if (!Actor || !Actor.inventory)
            {
                isFinished = true;
                return;
            }
            Actor.inventory.PayCurrency(Data);
            isFinished = true;
        }

        public override void TriggerInstant()
        {
            if (!Actor || !Actor.inventory)
                return;
            Actor.inventory.PayCurrency(Data);
        }

        protected override void OnNodeSkipped(ISequenceNode owner, ISequenceController controller)
        {
            // Only a fast-forward skip of a node that never started pays, so a node that already
            // ran does not pay again.
            if (!started && skipType == SkipTypeInternal.FastForward)
            {
                TriggerInstant();
            }
        }

        protected override void OnCopyValues(NodeSequence copyFrom)
        {

            if (copyFrom is PayCurrency)
            {
                var other = copyFrom as PayCurrency;
                Actor = other.Actor;
                Data = other.Data;
            }
        }
    }
}
