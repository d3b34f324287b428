/*
 * Keeps the item, clothing, recipe and currency lists in one asset and copies the first two into
 * static ID lookups, so templates can be fetched by ID without a reference to the asset. Init must
 * run before GetDatabase or any static lookup, since it records the shared instance and fills the
 * dictionaries. TryCombine picks the first recipe whose HasRequiredItems accepts a list of inputs.
 * ItemRecipe.Craft then orders those inputs to match the recipe entries and builds one CraftResult
 * per result.
 */
using System;
using UnityEngine;
using static ObvoLin.DialogSystem.Inventory;

namespace ObvoLin.DialogSystem
{
    [CreateAssetMenu(menuName = "ObvoLin/DialogSystem/ItemDatabase")]
    public class ItemDatabase : ScriptableObject
    {
        /// <summary>
        /// Lists filled in the Inspector. Init copies the first two into the static lookups, and
        /// the ID helpers below scan all four directly.
        /// </summary>
        [SerializeField] private System.Collections.Generic.List<InventoryItem> _availableItems = null;
        [SerializeField] private System.Collections.Generic.List<Clothing> _availableClothing = null;
        [SerializeField] private System.Collections.Generic.List<ItemRecipe> _itemRecipes = null;
        [SerializeField] private System.Collections.Generic.List<Currency> _currencies = null;
        /// <summary>
        /// Actor whose inventory GiveItemToPlayer fills. If the actor or its inventory is unset,
        /// the give does nothing.
        /// </summary>
        [SerializeField] private DialogActor _defaultPlayer;

        public ClothingSlot[] ClothingSlots;

        public System.Collections.Generic.List<InventoryItem> availableItems
        {
            get
            {
                return _availableItems;
            }
        }

        public System.Collections.Generic.List<Clothing> availableClothing
        {
            get
            {
                return _availableClothing;
            }
        }

        public System.Collections.Generic.List<ItemRecipe> itemRecipes
        {
            get
            {
                return _itemRecipes;
            }
        }

        public System.Collections.Generic.List<Currency> currencies
        {
            get
            {
                return _currencies;
            }
        }

        /// <summary>
        /// Static, so every ItemDatabase asset shares them and only the first asset to run Init
        /// fills them. Until then they are null, and the static lookups below throw.
        /// </summary>
        [NonSerialized]
        static System.Collections.Generic.Dictionary<int, InventoryItem> _inventoryItemLookup;
        [NonSerialized]
        static System.Collections.Generic.Dictionary<int, Clothing> _clothingLookup;

        [NonSerialized]
        static ItemDatabase instance;

        /// <summary>
        /// Once true, every later Init call on any asset returns at once.
        /// </summary>
        [NonSerialized]
        static bool initialized;


        /// <summary>
        /// Optional provider for items that use code-written descriptions.
        /// InventoryItem.GetDescription returns an empty string while it is null.
        /// </summary>
        static ICustomDescription _customDescriptions;
        public static ICustomDescription customDescriptions => _customDescriptions;

        public static void SetCustomDescriptions(ICustomDescription c)
        {
            _customDescriptions = c;
        }

        /// <summary>
        /// Returns the asset recorded by Init. Before Init it logs an error and returns null.
        /// </summary>
        public static ItemDatabase GetDatabase()
        {
            if (instance == null)
            {
                Debug.LogError("Missing ItemDatabase");
            }
            return instance;
        }

        /// <summary>
        /// Registers this asset as the shared instance and builds both ID lookups. It also runs
        /// each item's Init so the item's override rules are parsed. A duplicate ItemID makes
        /// Dictionary.Add throw, which leaves initialized false.
        /// </summary>
        public void Init()
        {
            if (initialized)
            {
                return;
            }
            instance = this;
            _inventoryItemLookup = new System.Collections.Generic.Dictionary<int, InventoryItem>();
            for (int i = 0; i < _availableItems.Count; i++)
            {
                _inventoryItemLookup.Add(_availableItems[i].ItemID, _availableItems[i]);
                _availableItems[i].Init();
            }
            _clothingLookup = new System.Collections.Generic.Dictionary<int, Clothing>();
            for (int i = 0; i < _availableClothing.Count; i++)
            {
                _clothingLookup.Add(_availableClothing[i].ItemID, _availableClothing[i]);
            }
            initialized = true;
        }

        /// <summary>
        /// Linear scan. The clothing, recipe and currency versions below follow the same pattern on
        /// their own lists.
        /// </summary>
        bool IsItemIDReserved(int id)
        {
            for (int i = 0; i < _availableItems.Count; i++)
            {
                if (_availableItems[i].ItemID == id)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the smallest unused non-negative ID by counting up from zero. With item IDs 0, 1
        /// and 3 it tests 0, 1 and 2, and returns 2. Each step rescans the list, so the cost grows
        /// with the square of the list size.
        /// </summary>
        int GetNextAvailableItemID()
        {
            int id = 0;
            while (IsItemIDReserved(id))
            {
                id++;
            }
            return id;
        }

        bool IsClothingIDReserved(int id)
        {
            for (int i = 0; i < _availableClothing.Count; i++)
            {
                if (_availableClothing[i].ItemID == id)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Clothing IDs are numbered separately from item IDs, so both lists can hold an ID 0.
        /// </summary>
        int GetNextAvailableClothingID()
        {
            int id = 0;
            while (IsClothingIDReserved(id))
            {
                id++;
            }
            return id;
        }

        bool IsRecipeIDReserved(int id)
        {
            for (int i = 0; i < _itemRecipes.Count; i++)
            {
                if (_itemRecipes[i].ItemID == id)
                    return true;
            }
            return false;
        }

        int GetNextAvailableRecipeID()
        {
            int id = 0;
            while (IsRecipeIDReserved(id))
            {
                id++;
            }
            return id;
        }

        bool IsCurrencyIDReserved(int id)
        {
            for (int i = 0; i < _currencies.Count; i++)
            {
                if (_currencies[i].ID == id)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Currencies are compared on their ID field, not ItemID.
        /// </summary>
        int GetNextAvailableCurrencyID()
        {
            int id = 0;
            while (IsCurrencyIDReserved(id))
            {
                id++;
            }
            return id;
        }

        /// <summary>
        /// Wraps the item in a GiveItemData with only Item set. Unity's null checks on the actor
        /// and its inventory make this do nothing when either is missing.
        /// </summary>
        public void GiveItemToPlayer(InventoryItem item)
        {
            if (_defaultPlayer && _defaultPlayer.inventory)
            {
                Inventory.GiveItemData giveData = new Inventory.GiveItemData()
                {
                    Item = item
                };
                _defaultPlayer.inventory.GiveItem(giveData);
            }
        }


        /// <summary>
        /// Returns null on an unknown ID. The returned object is the asset itself, shared by every
        /// caller.
        /// </summary>
        public static InventoryItem GetItemTemplate(int id)
        {
            InventoryItem template = null;
            _inventoryItemLookup.TryGetValue(id, out template);

            return template;
        }

        public static bool IsItemIDValid(int id)
        {
            return _inventoryItemLookup.ContainsKey(id);
        }

        /// <summary>
        /// Scans the serialized list rather than the static lookup, so it works before Init. It
        /// returns the asset name, not the localized display name, and "unset" when no item has the
        /// ID.
        /// </summary>
        public string GetItemNameEditor(int id)
        {
            for (int i = 0; i < _availableItems.Count; i++)
            {
                if (_availableItems[i].ItemID == id)
                    return _availableItems[i].name;
            }
            return "unset";
        }

        /// <summary>
        /// Returns the first recipe in list order that accepts the inputs, or null if none does.
        /// The list is only passed on here and is not replaced.
        /// </summary>
        public ItemRecipe TryCombine(ref System.Collections.Generic.List<ItemData> requiredItems)
        {
            for (int ptr = 0; ptr < _itemRecipes.Count; ptr++)
            {
                if (_itemRecipes[ptr].HasRequiredItems(ref requiredItems))
                    return _itemRecipes[ptr];
            }
            return null;
        }

        /// <summary>
        /// Clothing counterpart of GetItemTemplate; returns null for unknown IDs.
        /// </summary>
        public static Clothing GetClothingTemplate(int id)
        {
            Clothing template = null;
            _clothingLookup.TryGetValue(id, out template);
            return template;
        }

        public static bool IsClothingIDValid(int id)
        {
            return _clothingLookup.ContainsKey(id);
        }

        public string GetClothingNameEditor(int id)
        {
            for (int i = 0; i < _availableClothing.Count; i++)
            {
                if (_availableClothing[i].ItemID == id)
                    return _availableClothing[i].name;
            }
            return "unset";
        }

        /// <summary>
        /// Matches on each slot's ID field, not its array position. Returns "Undefined" when no
        /// slot has the ID.
        /// </summary>
        public string GetSlotName(int id)
        {
            for (int i = 0; i < ClothingSlots.Length; i++)
            {
                if (ClothingSlots[i].ID == id)
                    return ClothingSlots[i].Name;
            }
            return "Undefined";
        }
    }

    /// <summary>
    /// Has the same Items and Results shape as ItemRecipe, but no ID and no crafting logic.
    /// </summary>
    [System.Serializable]
    public class ItemCombinationRecipe
    {
        public string DevNotes;
        public ItemCombinationItem[] Items;
        public ItemCombinationResult[] Results;

        /// <summary>
        /// One line per result, each ending in a newline and naming the item or "unset". With no
        /// results it returns "Undefined".
        /// </summary>
        public string GetListName()
        {
            if (Results != null && Results.Length > 0)
            {
                string itemNames = "";

                for (int i = 0; i < Results.Length; i++)
                {
                    itemNames = itemNames + (Results[i].Item != null ? Results[i].Item.name : "unset") + "\n";
                }
                return itemNames;
            }
            return "Undefined";
        }
    }
    /// <summary>
    /// One recipe input. HasRequiredItems checks RequiredAmount for Specific_Item entries.
    /// InheritMetadata marks an input whose metadata Craft copies onto results.
    /// </summary>
    [System.Serializable]
    public class ItemCombinationItem
    {
        public RecipeItemType ItemType;
        public InventoryItem Item;
        public int RequiredAmount = 1;
        public int RemoveAmount = 1;
        public bool InheritMetadata;
    }
    /// <summary>
    /// One recipe output. For New_Item, Item and GiveAmount define a new stack. For Configure_Item,
    /// ToConfigure indexes Items and picks the input that is changed in place.
    /// </summary>
    [System.Serializable]
    public class ItemCombinationResult
    {
        public RecipeResultType ResultType;
        public InventoryItem Item;
        public int GiveAmount = 1;
        public int ToConfigure = 0;
        public bool InheritTags = true;
        public TagInheritDefinition[] InheritOverrides;
        public bool InheritPermanent = false;
        public ItemTagDefinition[] TagOverrides;
    }
    [System.Serializable]
    public class ClothingSlot
    {
        public string Name;
        public int ID = 0;
    }
    /// <summary>
    /// Items lists the inputs in order and Results lists the outputs. Craft expects inputs that
    /// have already passed HasRequiredItems.
    /// </summary>
    [CreateAssetMenu(menuName = "ObvoLin/DialogSystem/Item Recipe")]
    public class ItemRecipe : ScriptableObject
    {
        [HideInInspector]
        [SerializeField]
        private int _itemID = 0;

        public int ItemID
        {
            get { return _itemID; }
        }

        public void setID(int id)
        {
            _itemID = id;
        }

        public string DevNotes;
        public ItemCombinationItem[] Items;
        public ItemCombinationResult[] Results;

        /// <summary>
        /// Adds one line per result. New_Item lines give the created item's name; Configure_Item
        /// lines give the input found by ToConfigure, and an index outside Items gives "Configure
        /// unset Item". Example: New_Item Sword, then Configure_Item with ToConfigure 0 where
        /// Items[0] is Any_Item, gives "Sword\nConfigure any Item\n". Other result types add no
        /// line.
        /// </summary>
        public string GetListName()
        {
            if (Results != null && Results.Length > 0)
            {
                string itemNames = "";

                for (int i = 0; i < Results.Length; i++)
                {
                    if (Results[i].ResultType == RecipeResultType.New_Item)
                    {
                        itemNames = itemNames + (Results[i].Item != null ? Results[i].Item.name : "unset") + "\n";
                    }
                    else if (Results[i].ResultType == RecipeResultType.Configure_Item)
                    {
                        if (Results[i].ToConfigure >= 0 && Results[i].ToConfigure < Items.Length)
                        {
                            var item = Items[Results[i].ToConfigure];
                            if (item.ItemType == RecipeItemType.Any_Item)
                                itemNames += "Configure any Item\n";
                            else
                                itemNames = itemNames + "Configure " + (item.Item != null ? item.Item.name : "unset") + "\n";
                        }
                        else
                            itemNames += "Configure unset Item\n";
                    }
                }
                return itemNames;
            }
            return "Undefined";
        }

        /// <summary>
        /// The input count must equal Items.Length exactly. Each Specific_Item entry needs an input
        /// with that definition and a Num of at least RequiredAmount. Find takes the first such
        /// input, so one input can satisfy two entries that name the same item. Any_Item entries
        /// add no test beyond the count. Example: Items [Rope x2, Any] with inputs [Rope Num 3,
        /// Stick] passes; with Rope Num 1 it fails.
        /// </summary>
        public bool HasRequiredItems(ref System.Collections.Generic.List<ItemData> requiredItems)
        {
            if (requiredItems.Count != Items.Length)
                return false;

            for (int i = 0; i < Items.Length; i++)
            {
                var rItemType = Items[i].ItemType;
                if (rItemType == RecipeItemType.Specific_Item)
                {
                    var item = requiredItems.Find(item => item.GetDefinition() == Items[i].Item);
                    if (item == null || item.Num < Items[i].RequiredAmount || item == null)
                        return false;
                }
                else if (rItemType == RecipeItemType.Any_Item)
                {
                    continue;
                }
            }

            return true;
        }

        /// <summary>
        /// sorted has one slot per input but is indexed by entry position, so the two counts must
        /// agree. Specific_Item entries are matched by ItemID first. Example: Items [Any, Rope]
        /// with inputs [Rope, Stick] sets sorted[1] to Rope, then sorted[0] to Stick.
        /// </summary>
        public System.Collections.Generic.List<CraftResult> Craft(ref System.Collections.Generic.List<ItemData> requiredItems)
        {
            var sorted = new System.Collections.Generic.List<ItemData>();
            for (int i = 0; i < requiredItems.Count; i++)
            {
                sorted.Add(null);
            }

            for (int i = 0; i < Items.Length; i++)
            {
                var rItemType = Items[i].ItemType;
                if (rItemType == RecipeItemType.Specific_Item)
                {
                    sorted[i] = requiredItems.Find(item => item.ItemID == Items[i].Item.ItemID);
                }
            }
            for (int i = 0; i < Items.Length; i++)
            {
                var rItemType = Items[i].ItemType;
                if (rItemType == RecipeItemType.Any_Item)
                {
                    // Runs after every Specific_Item entry is placed, so an Any_Item entry cannot
                    // take an input that a specific entry needs.
                    sorted[i] = requiredItems.Find(item => !sorted.Contains(item));
                }
            }

            System.Collections.Generic.List<CraftResult> results = new System.Collections.Generic.List<CraftResult>();

            for (int i = 0; i < Results.Length; i++)
            {
                results.Add(Craft(Results[i], ref sorted));
            }

            // The caller gets the inputs back in recipe order.
            requiredItems = sorted;
            return results;
        }
        /// <summary>
        /// For Configure_Item, Item is the input object itself.
        /// </summary>
        public class CraftResult
        {
            public ItemData Item;
            public RecipeResultType Result;
        }

        /// <summary>
        /// New_Item makes a fresh stack of GiveAmount. Configure_Item takes the sorted input at
        /// ToConfigure, so the later steps change that input directly. Any other type, or an empty
        /// slot, returns a result with only Result set.
        /// </summary>
        CraftResult Craft(ItemCombinationResult r, ref System.Collections.Generic.List<ItemData> requiredItems)
        {
            CraftResult result = new CraftResult();
            result.Result = r.ResultType;
            if (r.ResultType == RecipeResultType.New_Item)
            {
                result.Item = r.Item.CreateItem();
                result.Item.Num = r.GiveAmount;
            }
            else if (r.ResultType == RecipeResultType.Configure_Item)
            {
                result.Item = requiredItems[r.ToConfigure];
            }

            if (result.Item == null)
            {
                return result;
            }

            // One permanent input is enough to make the output permanent. This loop only ever sets
            // the flag, never clears it.
            if (r.InheritPermanent)
            {
                for (int i = 0; i < requiredItems.Count; i++)
                {
                    if (requiredItems[i].Permanent)
                    {
                        result.Item.Permanent = true;
                        break;
                    }
                }
            }

            // Metadata is copied from each input whose entry has InheritMetadata set, in Items
            // order; the inputs are sorted, so requiredItems[i] is entry i's input.
            if (r.InheritTags)
            {
                for (int i = 0; i < Items.Length; i++)
                {
                    if (!Items[i].InheritMetadata)
                        continue;
                    var item = requiredItems[i];
                    if (item != null)
                    {
                        item.CopyMetaData(ref result.Item.MetaData);
                    }
                }
            }

            // Runs after tag inheritance. InheritFrom is an index into Items, and the named value
            // is taken from that entry's input.
            for (int i = 0; i < r.InheritOverrides.Length; i++)
            {
                var item = requiredItems[r.InheritOverrides[i].InheritFrom];
                if (item != null)
                {
                    result.Item.SetData(r.InheritOverrides[i].Name, item.GetData(r.InheritOverrides[i].Name));
                }
            }
            return result;
        }
    }
}
