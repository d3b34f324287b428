using System.Collections.Generic;
using UnityEngine;

namespace ObvoLin.DialogSystem
{
    /// <summary>
    /// A kind of money. Inventory items carry it through currencyType and are worth currencyValue
    /// of it each, so several items (coins, notes) can be denominations of one currency.
    /// </summary>
    [CreateAssetMenu(menuName = "ObvoLin/DialogSystem/Currency")]
    public class Currency : ScriptableObject
    {
        [HideInInspector]
        [SerializeField]
        private int _id = 0;
        /// <summary>
        /// What one unit of this currency is worth in a base unit shared by all currencies.
        /// Exchanges go through it.
        /// </summary>
        [SerializeField] private int _baseValue = 1;

        public int ID
        {
            get { return _id; }
        }

        /// <summary>
        /// Splits a value into the database's denomination items of this currency, largest first,
        /// each with its count in Num; e.g. 27 with items worth 10, 5 and 1 gives 2, 1 and 2. A part
        /// smaller than every denomination is not returned.
        /// </summary>
        public static List<Inventory.ItemData> GetChange(Currency c, int value)
        {
            List<InventoryItem> denominations = ItemDatabase.GetDatabase().availableItems.FindAll(item => item.currencyType == c && item.currencyValue > 0);
            denominations.Sort((x, y) => y.currencyValue.CompareTo(x.currencyValue));

            List<Inventory.ItemData> change = new List<Inventory.ItemData>();
            for (int i = 0; i < denominations.Count; i++)
            {
                int num = value / denominations[i].currencyValue;
                if (num > 0)
                {
                    Inventory.ItemData d = denominations[i].CreateItem();
                    d.Num = num;
                    change.Add(d);
                    value -= num * denominations[i].currencyValue;
                }
            }
            return change;
        }

        /// <summary>
        /// Converts a value in one currency to whole units of another, rounding down; e.g. 25 of a
        /// currency worth 1 gives 2 of one worth 10.
        /// </summary>
        public static int ExchangeCurrency(Currency from, Currency to, int value)
        {
            return value * from._baseValue / to._baseValue;
        }

        /// <summary>
        /// Converts a value of the item's currency to another currency and gives it as change in
        /// that currency's denominations.
        /// </summary>
        public static List<Inventory.ItemData> ExchangeCurrency(InventoryItem fromItem, Currency to, int value)
        {
            return GetChange(to, ExchangeCurrency(fromItem.currencyType, to, value));
        }
    }
}
