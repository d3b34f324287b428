/*
 * Dialog condition that passes when a chosen item's currency value would convert to a positive
 * amount of the target currency. The source is either the item the player interacted with, or the
 * entry in the actor's inventory found by FromItem's item ID. Items whose definition has no
 * currency type fail before any exchange is tried. For example, an exchange that yields 0 fails
 * and one that yields 1 passes.
 */
using UnityEngine;

namespace ObvoLin.DialogSystem
{
    [DialogMenuItem("Inventory/Can Exchange Currency Amount")]
    [DialogNameItem("Can Exchange Currency Amount")]
    public class CanExchangeCurrencyAmount : Condition
    {
        public DialogActor Actor = null;

        //if from interacted item is true, inventory item is ignored
        public bool FromInteractedItem = false;
        public InventoryItem FromItem = null;
        public Currency ToCurrency = null;

        public override bool Evaluate(int nodeID, in ConditionEvaluationData data)
        {
            // Asking for the interacted item when there is none fails here, before any inventory
            // lookup.
            if (FromInteractedItem && data.interactedItem == null) return false;
            var item = FromInteractedItem ? data.interactedItem : Actor.inventory.GetItemDataFromItemID(FromItem.ItemID);
            if (item == null || item.GetDefinition().currencyType == null) return false;
            return (Currency.ExchangeCurrency(item.GetDefinition().currencyType, ToCurrency, item.GetCurrencyValue()) > 0);
        }

        public override string GetConditionDescription()
        {
            return string.Format("Can exchange {0} for {1}", (FromInteractedItem ? "Interacted Currency" : FromItem ? FromItem.name : "unset"), (ToCurrency ? ToCurrency.name : "unset"));
        }

        protected override void OnCopyValues(Condition copyFrom)
        {
            if (copyFrom is CanExchangeCurrencyAmount)
            {
                var c = copyFrom as CanExchangeCurrencyAmount;
                this.Actor = c.Actor;
                this.FromInteractedItem = c.FromInteractedItem;
                this.FromItem = c.FromItem;
                this.ToCurrency = c.ToCurrency;
            }
        }
    }
}
