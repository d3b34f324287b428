/*
 * Zero-length node that asks an actor's inventory to exchange currency using stored exchange data.
 * When that data has FromInteractedItem set, OnStart fills its source from the controller's
 * interacted item data before the call. OnStart finishes the node whether or not the actor and
 * inventory exist. TriggerInstant, and fast-forward skips that go through it, pass the stored data
 * as it is.
 */
using System;
using UnityEngine;

namespace ObvoLin.DialogSystem
{
    [Serializable, DialogMenuItem("Inventory/Exchange Currency"), DialogNameItem("Exchange Currency")]
    public class ExchangeCurrency : NodeSequence
    {
        public DialogActor Actor;
        public Inventory.ExchangeCurrencyData ItemData;
        [NonSerialized]
        private ISequenceNode m_owner;

        private int GetAmount() => (ItemData.AmountVar) ? ItemData.AmountVar.intValue : ItemData.Amount;

        /// <summary>
        /// Shows "Interacted Item" in preference to the From reference when that flag is set, and
        /// "missing" when neither is available.
        /// </summary>
        public override string displayInfo => $"x{((ItemData.AmountVar) ? ItemData.AmountVar.name : ItemData.Amount.ToString())} From {((ItemData.FromInteractedItem) ? "Interacted Item" : (ItemData.From) ? ItemData.From.name : "missing")} to {((ItemData.To) ? ItemData.To.name : "missing")}";
        public override float length => 0;
        

        protected override void OnNodeEntered(ISequenceNode owner, ISequenceController controller)
        {
            m_owner = owner;
        }

        protected override void OnStart(ISequenceController controller, float nodeLocalTime)
        {
            if (!Actor || !Actor.inventory)
            {
                isFinished = true;
                return;
            }
            Inventory.ExchangeCurrencyData data = ItemData;
            // The source comes from whichever item the controller reports at run time, so it
            // cannot be stored with the node.
            if(data.FromInteractedItem) data.FromData = controller.interactedItemData;
            Actor.inventory.ExchangeCurrency(data);
            isFinished = true;
        }

        public override void TriggerInstant()
        {
            if (!Actor || !Actor.inventory)
                return;
            // No controller is available here, so the data is passed without filling in the
            // interacted item.
            Actor.inventory.ExchangeCurrency(ItemData);
        }

        protected override void OnNodeSkipped(ISequenceNode owner, ISequenceController controller)
        {
            // A fast-forward skip before the node started still performs the exchange.
            if (!started && skipType == SkipTypeInternal.FastForward)
            {
                TriggerInstant();
            }
        }

        protected override void OnCopyValues(NodeSequence copyFrom)
        {

            if (copyFrom is ExchangeCurrency)
            {
                var other = copyFrom as ExchangeCurrency;
                Actor = other.Actor;
                // Copy() gives this node its own exchange data.
                ItemData = other.ItemData.Copy();
            }
        }
    }
}
