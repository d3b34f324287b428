/*
 * Keeps a runtime inventory of item stacks (ItemData), each linking to a template by ItemID and
 * identified by its own InventoryID, and notifies registered listeners when stacks are added,
 * removed, reset or refreshed. Giving an item first fills existing non-copy stacks up to the
 * template's maxStackSize and then creates new stacks, while removal drains stacks in list order
 * and drops any stack whose Num falls to zero or below. Currency items are summed by currency type
 * and spent cheapest-first, with change handed back as new items. Watch slots hold InventoryIDs,
 * with -1 for an empty slot. OnWillTravelBackward snapshots watched and permanent items, and
 * AddCopiedWatchItems and Load put them back later, so these calls are meant to run as a pair
 * around a state reload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;
using System.Xml.Linq;
using System.Xml.XPath;
using ObvoLin.Animation;
using System.Xml.Serialization;

namespace ObvoLin.DialogSystem
{
    [CreateAssetMenu(menuName = "ObvoLin/DialogSystem/Inventory")]
    public class Inventory : ScriptableObject
    {
        // Item database
        [SerializeField] ItemDatabase _database;
        /// <summary>
        /// Clothing items are equipped, unequipped and checked through this tree.
        /// </summary>
        [SerializeField] AnimationTree _animationTree;

        [SerializeField]
        Gear _gear;
        public Gear gear => _gear;

        /// <summary>
        /// Next candidate InventoryID; it only grows, so an ID handed out once is not handed out
        /// again while this object lives.
        /// </summary>
        [NonSerialized]
        int _currentInventoryID = 0;

        /// <summary>
        /// Target number of watch slots; _watchSlots is padded or trimmed to this count only when
        /// InitWatch runs.
        /// </summary>
        [NonSerialized]
        int _maxWatchSlots = 0;
        /// <summary>
        /// One entry per slot, holding the InventoryID of the watched stack or -1 when the slot is
        /// empty.
        /// </summary>
        [NonSerialized]
        List<int> _watchSlots = new List<int>();
        public bool hasWatchSlots => _maxWatchSlots > 0;
        public int numWatchSlots => _maxWatchSlots;

        [NonSerialized]
        int _maxItemCopies = 1;

        /// <summary>
        /// Snapshot of the watched stacks taken by CopyWatchItems; each entry has a fresh
        /// InventoryID and a raised CopyNum.
        /// </summary>
        [NonSerialized]
        List<ItemData> _copiedWatchItem = new();

        /// <summary>
        /// Snapshot of the Permanent stacks taken by CopyPermanentItems; these entries keep their
        /// original InventoryIDs.
        /// </summary>
        [NonSerialized]
        List<ItemData> _copiedPermanentItems = new();

        public List<int> watchSlots => _watchSlots;
        public int maxItemCopies => _maxItemCopies;

        // Slightly gross, but just assign ids that have never been reserved
        int GetNextInventoryID() {
            // Scans upward from the counter and skips any ID that a current stack already uses.
            // For example, with the counter at 3 and stacks holding IDs 3 and 4, this returns 5
            // and leaves the counter at 6.
            int id = _currentInventoryID;
            while (IsInventoryIDReserved(id)) {
                id++;
            }
            _currentInventoryID = id + 1;
            return id;
        }

        /// <summary>
        /// Only stacks in _currentInventory count as reserved; IDs in the copied snapshot lists are
        /// not checked here.
        /// </summary>
        bool IsInventoryIDReserved(int id) {
            for(int i = 0; i < _currentInventory.Count; i++) {
                if(_currentInventory[i].InventoryID == id) return true;
            }

            return false;
        }

        [NonSerialized]
        List<ItemData> _currentInventory = new List<ItemData>();
        public List<ItemData> currentInventory => _currentInventory;

        /// <summary>
        /// One stack of a single template: ItemID selects the template, InventoryID identifies the
        /// stack, and Num is the count it holds.
        /// </summary>
        [System.Serializable]
        public class ItemData {
            public int InventoryID;
            public int ItemID;
            public int Num;
            /// <summary>
            /// A value above zero marks a stack made by CopyWatchItems; GiveItem does not stack
            /// onto such entries, and AddCopiedWatchItems deletes them.
            /// </summary>
            public int CopyNum;
            public bool Permanent;
            public SerializableDictionary<string,string> MetaData = new SerializableDictionary<string,string>();

            /// <summary>
            /// Lazily cached template, filled on the first GetDefinition call.
            /// </summary>
            [NonSerialized]
            InventoryItem _definition;

            public ItemData() {}

            /// <summary>
            /// The metadata dictionary is rebuilt as a new instance, so editing tags on the copy
            /// leaves the source untouched.
            /// </summary>
            public ItemData(ItemData copyFrom) {
                InventoryID = copyFrom.InventoryID;
                ItemID = copyFrom.ItemID;
                Num = copyFrom.Num;
                CopyNum = copyFrom.CopyNum;
                Permanent = copyFrom.Permanent;
                MetaData = new SerializableDictionary<string, string>(copyFrom.MetaData);
            }

            /// <summary>
            /// Permanent stacks can never timewarp, whatever the template allows.
            /// </summary>
            public bool canTimewarp => !Permanent && GetDefinition().canTimewarp;

            public void SetData(string key, string data) {
                if(MetaData.ContainsKey(key)) MetaData[key] = data;
                else MetaData.Add(key, data);
            }

            /// <summary>
            /// A missing key reads as an empty string, so comparisons such as the one in
            /// HasAnyItemWithMetaData treat an absent tag like a tag set to an empty value.
            /// </summary>
            public string GetData(string key) {
                if(MetaData.ContainsKey(key)) return MetaData[key];
                return "";
            }

            public ItemData Copy() {
                return new ItemData(this);
            }

            /// <summary>
            /// The template is looked up by ItemID only when the cached reference tests false, and
            /// later calls reuse it.
            /// </summary>
            public InventoryItem GetDefinition() {
                if(!_definition)
                    _definition = ItemDatabase.GetItemTemplate(ItemID);
                return _definition;
            }

            /// <summary>
            /// Counts the stack's value whatever currency its template has. For example, 4 coins
            /// worth 5 each give 20.
            /// </summary>
            public int GetCurrencyValue() {
                return Num * GetDefinition().currencyValue;
            }
            /// <summary>
            /// Same as above, but returns 0 when the template belongs to another currency.
            /// </summary>
            public int GetCurrencyValue(Currency c) {
                InventoryItem inv = GetDefinition();
                if(inv.currencyType != c) return 0;
                else return Num * inv.currencyValue;
            }

            /// <summary>
            /// Merges this stack's tags into copyTo, overwriting keys it already has and keeping
            /// its other keys.
            /// </summary>
            public void CopyMetaData(ref SerializableDictionary<string,string> copyTo) {
                foreach(var key in MetaData.Keys) {
                    if(!copyTo.ContainsKey(key)) {
                        copyTo.Add(key, MetaData[key]);
                    } else {
                        copyTo[key] = MetaData[key];
                    }
                }
            }

            /// <summary>
            /// A null array leaves the metadata unchanged; a repeated tag name keeps the last value
            /// given.
            /// </summary>
            public void SetMetaData(ItemTagDefinition[] tags) {
                if(tags == null) return;
                for(int i = 0; i < tags.Length; i++) {
                    SetData(tags[i].Name, tags[i].Data);
                }
            }

            /// <summary>
            /// Array size matches the key count, and the order follows the dictionary's
            /// enumeration.
            /// </summary>
            public ItemTagDefinition[] GetTagDefinitions() {
                ItemTagDefinition[] defs = new ItemTagDefinition[MetaData.Keys.Count];
                int i = 0;
                foreach(var k in MetaData.Keys) {
                    defs[i] = new ItemTagDefinition { Name = k, Data = MetaData[k] };
                    i++;
                }
                return defs;
            }
        }

        /// <summary>
        /// Request passed to GiveItem: template, whether to equip clothing on arrival, initial
        /// tags, and a world position that is forwarded to listeners.
        /// </summary>
        [Serializable]
        public struct GiveItemData {
            public InventoryItem Item;
            public bool AutoEquip;
            public ItemTagDefinition[] Tags;
            public Vector3 WorldPos;

            /// <summary>
            /// Tags must be non-null here because its Length is read; the copy gets its own array
            /// holding the same elements.
            /// </summary>
            public GiveItemData Copy() {
                var d = new GiveItemData {
                    Item = Item,
                    WorldPos = WorldPos,
                    AutoEquip = AutoEquip,
                };
                d.Tags = new ItemTagDefinition[Tags.Length];
                Tags.CopyTo(d.Tags, 0);
                return d;
            }
        }

        [Serializable]
        public struct ExchangeCurrencyData {
            public bool FromInteractedItem;
            [NonSerialized] public ItemData FromData;
            public Currency From, To;
            public int Amount;
            public IntVariable AmountVar;

            /// <summary>
            /// FromData is not copied, so a copy passed to ExchangeCurrency looks up its source
            /// stack again.
            /// </summary>
            public ExchangeCurrencyData Copy() {
                var d = new ExchangeCurrencyData {
                    FromInteractedItem = FromInteractedItem,
                    From = From,
                    To = To,
                    Amount = Amount,
                    AmountVar = AmountVar,
                };
                return d;
            }
        }

        /// <summary>
        /// Payload for OnItemRecieved: the template, the stack the items ended in, and the world
        /// position.
        /// </summary>
        public struct RecievedItemData {
            public InventoryItem Item;
            public int InventoryID;
            public Vector3 WorldPos;

            public RecievedItemData Copy() {
                var d = new RecievedItemData {
                    Item = Item,
                    InventoryID = InventoryID,
                    WorldPos = WorldPos
                };
                return d;
            }
        }

        #region Utility Functions
        [NonSerialized]
        List<IInventoryListener> m_listeners = new List<IInventoryListener>();
        /// <summary>
        /// Removing first means each listener is held at most once, and re-adding one moves it to
        /// the end of the notify order.
        /// </summary>
        public void AddListener(IInventoryListener l) {
            m_listeners.Remove(l);
            m_listeners.Add(l);
        }

        public void RemoveListener(IInventoryListener l) {
            m_listeners.Remove(l);
        }
        #endregion

        /// <summary>
        /// Initialises the item database, then sizes the watch slots to the current maximum without
        /// notifying listeners.
        /// </summary>
        public void Init() {
            _database.Init();
            InitWatch(false);
        }

        public bool HasAnyItemWithMetaData(InventoryItem itemTemplate, string key, string data) {
            return _currentInventory.Find(item =>
                item.ItemID == itemTemplate.ItemID &&
                item.GetData(key) == data
            ) != null;
        }

        /// <summary>
        /// Despite the name, this matches on template ItemID and returns only the first such stack,
        /// or null when there is none.
        /// </summary>
        public ItemData GetItemDataFromItemID(int id) {
            ItemData d = null;
            if(HasItem(id, out int index)) {
                d = _currentInventory[index];
            }
            return d;
        }

        /// <summary>
        /// Removes the whole stack at once, and the event reports the stack's full Num.
        /// </summary>
        public void RemoveItemData(int inventoryID, bool doEvent = true) {
            ItemData d = GetItemData(inventoryID);
            if(d != null) {
                _currentInventory.Remove(d);
                InventoryItem item = d.GetDefinition();
                // A clothing item set to come off on removal is unequipped only when no stacks of
                // it remain and it is still worn.
                if(item.itemType == ItemType.Clothing && item.removeClothingWhenRemoved) {
                    if(GetNumItems(item) == 0 && IsItemEquipped(item)) {
                        _animationTree.ApplyClothing(null, item.boundToClothing.slot, true);
                    }
                }
                if(doEvent) {
                    for(int i = 0; i < m_listeners.Count; i++) {
                        if(m_listeners[i] != null) m_listeners[i].OnItemRemoved(item, d.Num);
                    }
                }
            }
        }
        
        /// <summary>
        /// An unknown InventoryID gives null here, and the overload below then returns without
        /// doing anything.
        /// </summary>
        public void RemoveItem(int inventoryID, int num = 1, bool doEvent = true) {
            this.RemoveItem(this.GetItemData(inventoryID), num, doEvent);
        }

        public void RemoveItem(ItemData d, int num = 1, bool doEvent = true) {
            // TryRemoveItem returns the shortfall, so subtracting it leaves num equal to what was
            // actually taken. Asking for 5 from a stack of 3 leaves num at 3.
            if(d == null || !(num > 0)) return;
            num -= this.TryRemoveItem(d, num);
            // Emptied stacks are removed from the list here rather than inside TryRemoveItem.
            _currentInventory.RemoveAll(item => item.Num <= 0);
            InventoryItem item = d.GetDefinition();
            if(item.itemType == ItemType.Clothing && item.removeClothingWhenRemoved) {
                if(GetNumItems(item) == 0 && IsItemEquipped(item)) {
                    _animationTree.ApplyClothing(null, item.boundToClothing.slot, true);
                }
            }
            
            if(doEvent) {
                for(int i = 0; i < m_listeners.Count; i++) {
                    if(m_listeners[i] != null) m_listeners[i].OnItemRemoved(item, num);
                }
            }
        }

        /// <summary>
        /// Drains the template's stacks in list order, carrying what is still owed from one stack
        /// to the next.
        /// </summary>
        public void RemoveItem(InventoryItem item, int num = 1, bool doEvent = true) {
            if(item == null || !(num > 0)) return;
            int asked = num;
            // The index list is built before any removal, and entries are dropped only after the
            // loop, so the indexes stay valid while it runs.
            if(this.HasItem(item.ItemID, out List<int> indexes)) {
                foreach(var index in indexes) {
                    num = this.TryRemoveItem(_currentInventory[index], num);
                }
                _currentInventory.RemoveAll(item => item.Num <= 0);
                if(item.itemType == ItemType.Clothing && item.removeClothingWhenRemoved) {
                    if(GetNumItems(item) == 0 && IsItemEquipped(item)) {
                        _animationTree.ApplyClothing(null, item.boundToClothing.slot, true);
                    }
                }
                if(doEvent) {
                    for(int i = 0; i < m_listeners.Count; i++) {
                        // num now holds what could not be removed, so the event reports the
                        // amount taken.
                        if(m_listeners[i] != null) m_listeners[i].OnItemRemoved(item, asked - num);
                    }
                }
            }
        }
        
        /// <summary>
        /// Tops the count up to num. For example, with 2 held and num 5, it gives 3. No received
        /// event fires; listeners get a single refresh instead.
        /// </summary>
        public void EnsureHasItem(GiveItemData item, int num = 1) {
            int currentItems = GetNumItems(item.Item);
            if(currentItems < num) {
                GiveItem(item, num - currentItems, false);
                RefreshInventory();
            }
        }

        /// <summary>
        /// For example, with maxStackSize 10, one stack of 7 and num 5, the stack is filled to 10
        /// and the leftover 2 goes into a new stack via AddItem.
        /// </summary>
        public void GiveItem(GiveItemData item, int num = 1, bool doEvent = true) {
            if(item.Item == null || !(num > 0)) return;
            // Kept so the event reports the full amount asked for, even after num has been reduced
            // to the leftover.
            int given = num;
            
            // This is for notifying the event
            RecievedItemData recieve = new RecievedItemData {
                Item=item.Item,
                WorldPos=item.WorldPos
            };
            
            if(this.HasItem(item.Item.ItemID, out List<int> indexes)) {
                for(int i = 0; i < indexes.Count; i++) {
                    int index = indexes[i];
                    // Stacks copied in from watch slots are not merged into.
                    if(_currentInventory[index].CopyNum > 0) continue;
                    num = this.TryAddToItem(_currentInventory[index], num, item.Item.maxStackSize);
                    // Set for every matching stack, even a full one that took nothing, so it ends
                    // up naming the last stack visited unless AddItem runs after.
                    recieve.InventoryID = _currentInventory[index].InventoryID;
                }

                if(num > 0) {
                    recieve.InventoryID = AddItem(item.Item.ItemID, item.Tags, num, item.Item.maxStackSize);
                }
            } else {
                recieve.InventoryID = AddItem(item.Item.ItemID, item.Tags, num, item.Item.maxStackSize);
            }

            if(doEvent) {
                for(int i = 0; i < m_listeners.Count; i++) {
                    if(m_listeners[i] != null) m_listeners[i].OnItemRecieved(recieve, given);
                }
            }

            // Auto-equip acts on the stack named in the event, which is the last stack filled or
            // created.
            if(item.AutoEquip && item.Item.itemType == ItemType.Clothing) {
                EquipItem(GetItemData(recieve.InventoryID));
            }
        }

        // Mostly used for inventory transfers
        public void GiveItemNoID(ItemData item, bool doEvent) {
            // The incoming object gets a new InventoryID and is then placed in the list itself,
            // not a copy of it.
            item.InventoryID = GetNextInventoryID();
            GiveItem(item, item.GetDefinition(), doEvent);
        }

        // Gives an item from existing data, with no modification (useful for saving)
        public void GiveItem(ItemData item, InventoryItem itemType, bool doEvent = true) {
            // Adds the instance unchanged: it is not merged with existing stacks, and its
            // InventoryID is not checked for clashes. Stacks with Num of zero or less are ignored.
            if(item == null || !(item.Num > 0)) return;
            _currentInventory.Add(item);
            if(doEvent) {
                RecievedItemData recieve = new RecievedItemData {
                    Item = itemType,
                    InventoryID = item.InventoryID,
                };

                for(int i = 0; i < m_listeners.Count; i++) {
                    if(m_listeners[i] != null) m_listeners[i].OnItemRecieved(recieve, item.Num);
                }
            }
        }

        public void RefreshInventory() {
            for(int i = 0; i < m_listeners.Count; i++) {
                if(m_listeners[i] != null) m_listeners[i].OnInventoryRefreshed();
            }
        }

        /// <summary>
        /// Creates new stacks and returns the InventoryID of the last one. For example, num 10 with
        /// stackSize 4 makes stacks of 4, 4 and 2 and returns the ID of the stack of 2.
        /// </summary>
        int AddItem(int itemId, ItemTagDefinition[] tagDefinitions, int num, int stackSize) {
            InventoryItem item = ItemDatabase.GetItemTemplate(itemId);
            // A negative stackSize means no limit, so all num items go into one stack.
            if(stackSize < 0) {
                // no stack size, just add it now
                ItemData d = item.CreateItem();
                d.InventoryID = GetNextInventoryID();
                d.Num = num;
                d.SetMetaData(tagDefinitions);
                _currentInventory.Add(d);
                return d.InventoryID;
            } else {
                // drat, need to split things up (there are also ids for each of these)
                int returnID = -1;
                while(num > 0) {
                    int addNum = Mathf.Min(num, stackSize);
                    ItemData d = item.CreateItem();
                    d.InventoryID = GetNextInventoryID();
                    d.Num = addNum;
                    // Each split stack gets the same tags.
                    d.SetMetaData(tagDefinitions);
                    _currentInventory.Add(d);
                    num -= addNum;
                    returnID = d.InventoryID;
                }

                return returnID;
            }
        }

        /// <summary>
        /// Returns the amount that did not fit. A negative stackSize takes everything; a stack
        /// already at or over the limit takes nothing and returns num unchanged.
        /// </summary>
        int TryAddToItem(ItemData d, int num, int stackSize) {
            if(stackSize < 0) {
                // no stack limit
                d.Num += num;
                return 0;
            } else {
                if(d.Num < stackSize) {
                    if(d.Num + num > stackSize) {
                        num = d.Num + num - stackSize;
                        d.Num = stackSize;
                    } else {
                        d.Num += num;
                        num = 0;
                    }
                }
            }
            return num;
        }

        /// <summary>
        /// Returns the amount still owed after this stack. For example, taking 5 from a stack of 3
        /// sets Num to 0 and returns 2.
        /// </summary>
        int TryRemoveItem(ItemData d, int num) {
            if(!(num > 0)) return num;
            if(d.Num - num < 0) {
                num = Mathf.Abs(d.Num - num);
                d.Num = 0;
            } else {
                d.Num -= num;
                num = 0;
            }

            // An emptied stack is taken out of its watch slot so the slot does not point at a
            // stack that is about to be dropped from the list.
            if(!(d.Num > 0)) {
                if(this.IsInWatchSlot(d.InventoryID)) {
                    this.RemoveFromWatchSlot(d.InventoryID, true);
                }
            }

            return num;
        }

        /// <summary>
        /// No tags or position are set; AddItem accepts the null Tags array.
        /// </summary>
        public void GiveItem(int id, int num = 1) {
            GiveItemData d = new GiveItemData { Item = ItemDatabase.GetItemTemplate(id) };
            this.GiveItem(d, num);
        }

        /// <summary>
        /// Sums Num times currencyValue over every stack whose template uses currency c.
        /// </summary>
        public int GetCurrencyAmount(Currency c) {
            int sum = 0;
            for(int i = 0; i < _currentInventory.Count; i++) {
                sum += _currentInventory[i].GetCurrencyValue(c);
            }
            return sum;
        }

        public enum PayType {ReceiveChange, NoChange}
        [Serializable] // tagging this as serializable fixes the stack snapping issue for repeatable transactions
        public struct PayCurrencyData {
            public PayType PaymentType;
            public bool FromInteractedItem;
            [NonSerialized] public Currency FromData;
            public Currency Currency;
            public int Amount;
            public IntVariable AmountVar;
        }
        /// <summary>
        /// Fails without changing anything when the total held is below the cost. Otherwise it
        /// spends stacks from the lowest total value upward.
        /// </summary>
        public bool PayCurrency(PayCurrencyData d) {
            // The struct is passed by value, so filling FromData here affects only this call.
            if(d.FromData == null) d.FromData = d.Currency;
            int currencyAmount = GetCurrencyAmount(d.FromData);
            // AmountVar, when set, overrides the fixed Amount.
            int purchaseCost = d.AmountVar ? d.AmountVar.intValue : d.Amount;
            if(currencyAmount < purchaseCost) return false;

            List<ItemData> matchingItems = _currentInventory.FindAll(item => item.GetDefinition().currencyType == d.FromData);
            matchingItems.Sort((x,y) => x.GetCurrencyValue().CompareTo(y.GetCurrencyValue()));
            int currToRemove = purchaseCost;

            for(int i = 0; i < matchingItems.Count; i++) {
                if(!(currToRemove > 0)) {
                    break;
                }
                int itemTotalCost = matchingItems[i].GetCurrencyValue();
                // itemSpent is the smaller of the stack's total value and what is still owed. For
                // example, owing 7 with two coins of value 5 gives a total of 10 and itemSpent 7.
                int itemSpent = itemTotalCost - Mathf.Max(itemTotalCost - currToRemove, 0);
                int costRemainder = itemTotalCost - itemSpent;
                if(costRemainder == 0) {
                    RemoveItem(matchingItems[i], matchingItems[i].Num, false);
                } else {
                    // Continuing the example: 7 / 5 removes 1 whole coin and leaves a remainder of
                    // 2, so one more coin is taken and, with ReceiveChange, 5 - 2 = 3 is handed
                    // back as the items Currency.GetChange returns.
                    int numToRemove = Mathf.FloorToInt(itemSpent / matchingItems[i].GetDefinition().currencyValue);
                    int singleItemRemainder = itemSpent % matchingItems[i].GetDefinition().currencyValue;
                    if(numToRemove > 0) {
                        RemoveItem(matchingItems[i], numToRemove, false);
                    }
                    if(singleItemRemainder != 0) {
                        RemoveItem(matchingItems[i], 1, false);
                        if(d.PaymentType == PayType.ReceiveChange) {
                            int changeNeeded = matchingItems[i].GetDefinition().currencyValue - singleItemRemainder;
                            List<ItemData> changeItems = Currency.GetChange(d.FromData, changeNeeded);
                            for(int j = 0; j < changeItems.Count; j++) {
                                GiveItemData giveData = new GiveItemData {
                                    Item = changeItems[j].GetDefinition(),
                                    Tags = changeItems[j].GetTagDefinitions()
                                };
                                // Change goes through GiveItem with events on, so listeners see
                                // these receipts, while the removals above are silent.
                                GiveItem(giveData, changeItems[j].Num);
                            }
                        }
                    }
                }
                currToRemove -= itemSpent;
            } 

            // A single refresh covers all the silent removals made above.
            for(int i = 0; i < m_listeners.Count; i++) {
                if(m_listeners[i] != null) m_listeners[i].OnInventoryRefreshed();
            }
            
            return true;
        }

        /// <summary>
        /// When FromData is unset, the first stack of currency From is used, and the call does
        /// nothing if there is none.
        /// </summary>
        public void ExchangeCurrency(ExchangeCurrencyData d) {
            if(d.FromData == null) {
                d.FromData = _currentInventory.Find(item => item.GetDefinition().currencyType == d.From);
                if(d.FromData == null) return;
            }
            int amount = d.AmountVar ? d.AmountVar.intValue : d.Amount;
            // The amount is counted in units of the source item and then turned into value. For
            // example, Amount 3 with a currencyValue of 10 gives 30.
            amount *= d.FromData.GetDefinition().currencyValue;
            // The conversion is done once as a value check and again for the items, and nothing is
            // given or taken unless the value is positive.
            if(Currency.ExchangeCurrency(d.FromData.GetDefinition().currencyType, d.To, amount) > 0) {
                // The exchanged units of the source item are taken out.
                RemoveItem(d.FromData.GetDefinition(), amount / d.FromData.GetDefinition().currencyValue);
                // Dividing the value by currencyValue again gives back the unit count removed
                // above, 3 in the example, and the converted items returned here are then given
                // with events on.
                List<ItemData> newCurrency = Currency.ExchangeCurrency(d.FromData.GetDefinition(), d.To, amount);
                foreach(var item in newCurrency) {
                    GiveItemData giveData = new GiveItemData {
                        Item = item.GetDefinition(),
                        Tags = item.GetTagDefinitions()
                    };
                    GiveItem(giveData, item.Num);
                }
            }
        }

        /// <summary>
        /// Returns false when either stack is missing or the database finds no recipe; newData is
        /// null in those cases.
        /// </summary>
        public bool CombineItems(int inventoryID_A, int inventoryID_B, bool doEvent, out List<ItemRecipe.CraftResult> newData) {
            ItemData item_A, item_B;
            item_A = GetItemData(inventoryID_A);
            item_B = GetItemData(inventoryID_B);
            newData = null;
            if(item_A == null || item_B == null) return false;
            
            List<ItemData> items = new List<ItemData>();
            items.Add(item_A);
            items.Add(item_B);

            // TryCombine takes the list by ref and may reorder or replace its entries before Craft
            // uses them.
            ItemRecipe r = _database.TryCombine(ref items);
            if(r == null) return false;

            newData = r.Craft(ref items);
            
            for(int i = 0; i < r.Items.Length; i++) {
                // Craft has put the combined items in recipe order, so each ingredient is taken
                // from the item at its own position, an any-item entry too.
                this.TryRemoveItem(items[i], r.Items[i].RemoveAmount);
            }
            
            // Ingredients emptied by the crafting step are dropped here.
            _currentInventory.RemoveAll(item => item.Num <= 0);
            
            for(int i = 0; i < newData.Count; i++) {
                if(newData[i].Item == null) continue;

                // Results of this type are not added as new stacks.
                if(newData[i].Result == RecipeResultType.Configure_Item) {
                    // configure item
                    continue;
                }

                // Each crafted stack gets a fresh InventoryID before being added as-is, without
                // merging into existing stacks.
                newData[i].Item.InventoryID = GetNextInventoryID();
                this.GiveItem(newData[i].Item, newData[i].Item.GetDefinition(), doEvent);
            }

            return true;
        }
        
        public bool HasItem(InventoryItem item) {
            return HasItem(item.ItemID);
        }

        public bool HasItem(ItemTag tag) {
            return _currentInventory.Exists(item => item.GetDefinition().HasTag(tag));
        }

        public bool HasItem(int id) {
            for(int i = 0; i < _currentInventory.Count; i++) {
                if(_currentInventory[i].ItemID == id) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Gives the index of the first matching stack, or -1 when there is none.
        /// </summary>
        public bool HasItem(int id, out int index) {
            for(int i = 0; i < _currentInventory.Count; i++) {
                if(_currentInventory[i].ItemID == id) {
                    index = i;
                    return true;
                }
            }
            index = -1;
            return false;
        }

        // returns the index of the item in the inventory and if it was found at all
        public bool HasItem(int id, out List<int> index) {
            index = new List<int>();
            for(int i = 0; i < _currentInventory.Count; i++) {
                if(_currentInventory[i].ItemID == id) {
                    index.Add(i);
                }
            }

            return index.Count > 0;
        }

        // for inventory transfers
        public bool HasItemData(int inventoryID) {
            for(int i = 0; i < _currentInventory.Count; i++) {
                if(_currentInventory[i].InventoryID == inventoryID) return true;
            }
            return false;
        }

        // for inventory transfers
        public ItemData GetItemData(int inventoryID) {
            for(int i = 0; i < _currentInventory.Count; i++) {
                if(_currentInventory[i].InventoryID == inventoryID) return _currentInventory[i];
            }
            return null;
        }

        // returns the number of items in the inventory matching the template
        public int GetNumItems(InventoryItem item) {
            int curr = 0;
            for(int i = 0; i < _currentInventory.Count; i++) {
                if(_currentInventory[i].ItemID == item.ItemID) {
                    curr += _currentInventory[i].Num;
                }
            }

            return curr;
        }

        // returns the number of items in the inventory matching the tag
        public int GetNumItems(ItemTag tag) {
            int curr = 0;
            for(int i = 0; i < _currentInventory.Count; i++) {
                if(_currentInventory[i].GetDefinition().HasTag(tag)) {
                    curr += _currentInventory[i].Num;
                }
            }

            return curr;
        }

        /// <summary>
        /// Pads with -1 (empty) or trims from the end until the list length equals _maxWatchSlots.
        /// Trimming drops the watched IDs held in the removed slots.
        /// </summary>
        void InitWatch(bool doEvent) {
            if(_watchSlots.Count < _maxWatchSlots) {
                // uh oh, gotta add some slots
                while(_watchSlots.Count < _maxWatchSlots) {
                    _watchSlots.Add(-1);
                }
            } else if(_watchSlots.Count > _maxWatchSlots) {
                // remove slots from the end until the count matches
                while(_watchSlots.Count > _maxWatchSlots) {
                    _watchSlots.RemoveAt(_watchSlots.Count-1);
                }
            }

            if(doEvent) {
                for(int i = 0; i < m_listeners.Count; i++) {
                    if(m_listeners[i] != null) m_listeners[i].OnWatchSlotsChanged();
                }
            }
        }

        /// <summary>
        /// An ID that is no longer in the inventory is only cleared from its slot. A watched item
        /// is unwatched, and any other item takes the first empty slot or, when all slots are full,
        /// overwrites slot 0. No listener is notified here.
        /// </summary>
        public void ToggleItemForWatch(int inventoryID) {
            if(HasItemData(inventoryID) == false) {
                if(_watchSlots.Contains(inventoryID)) {
                    int index = _watchSlots.IndexOf(inventoryID);
                    _watchSlots[index] = -1;
                }
                return;
            }

            if(_watchSlots.Contains(inventoryID)) {
                RemoveFromWatchSlot(inventoryID);
                return;
            }

            if(hasWatchSlots) {
                // Add to the next free watch slot (or first watch slot)
                _watchSlots[GetNextWatchSpot()] = inventoryID;
            }
        }

        /// <summary>
        /// The ID must be in a slot; the callers check this first, since IndexOf would otherwise
        /// give -1.
        /// </summary>
        void RemoveFromWatchSlot(int inventoryId, bool doEvent = false) {
            int wsIndex = _watchSlots.IndexOf(inventoryId);
            _watchSlots[wsIndex] = -1;
        }

        public bool IsInWatchSlot(int inventoryID) {
            return _watchSlots.Contains(inventoryID);
        }

        /// <summary>
        /// Falls back to 0 when every slot is taken, which is why a full set of slots overwrites
        /// the first one.
        /// </summary>
        int GetNextWatchSpot() {
            for(int i = 0; i < _watchSlots.Count; i++) {
                if(_watchSlots[i] < 0) return i;
            }

            return 0;
        }

        /// <summary>
        /// Negative counts clamp to 0. With doEvent false the slot list is not resized until
        /// InitWatch runs again.
        /// </summary>
        public void SetNumWatchSlots(int num, bool doEvent= true) {
            _maxWatchSlots = Mathf.Max(num, 0);
            if(doEvent) InitWatch(true);
        }

        public bool IsItemEquipped(InventoryItem item) {
            // Only clothing bound to a clothing entry can be worn, so anything else reports false.
            if(item.itemType != ItemType.Clothing || item.boundToClothing == null) return false;
            return _animationTree.IsWearingClothing(item.boundToClothing);
        }

        public void SetItemEquipped(InventoryItem item, bool equip) {
            // Acts on the first stack of the template only.
            if(HasItem(item.ItemID, out int index)) {
                ItemData d = _currentInventory[index];
                if(equip) {
                    EquipItem(d);
                } else {
                    UnequipItem(d);
                }
            }
        }

        public void SetItemEquipped(ItemData item, bool equip) {
            if(equip) {
                EquipItem(item);
            } else {
                UnequipItem(item);
            }
        }

        public void EquipItem(ItemData item) {
            InventoryItem template = item.GetDefinition();
            // Non-clothing is ignored; clothing is expected to have boundToClothing set, because
            // its slot is read.
            if(template.itemType != ItemType.Clothing) return;
            _animationTree.ApplyClothing(template.boundToClothing, template.boundToClothing.slot, true);
        }

        public void UnequipItem(ItemData item) {
            InventoryItem template = item.GetDefinition();
            if(template.itemType != ItemType.Clothing) return;
            
            _animationTree.ApplyClothing(null, template.boundToClothing.slot, true);
        }

        // removes items from the inventory; unless full, items in the watch slots are kept
        public void ResetInventory(bool full = false) {
            // Partial reset: clothing comes off and only stacks held in watch slots survive. The
            // loop walks a copy so removing from the live list does not disturb it.
            if(!full) {
                _animationTree.ClearClothing(false);
                List<ItemData> toRemove = new List<ItemData>();
                toRemove.AddRange(_currentInventory);
                for(int i = 0; i < toRemove.Count; i++) {
                    if(!_watchSlots.Contains(toRemove[i].InventoryID)) {
                        _currentInventory.Remove(toRemove[i]);
                    }
                }
            } else {
                // Full reset empties items and slots and sets the slot count to 0, so InitWatch
                // leaves an empty slot list.
                _watchSlots.Clear();
                _currentInventory.Clear();
                SetNumWatchSlots(0, false);
                _animationTree.ClearClothing(false);
                InitWatch(false);
            }

            // Listeners receive OnInventoryReset in both cases.
            for(int i = 0; i < m_listeners.Count; i++) {
                if(m_listeners[i] != null) m_listeners[i].OnInventoryReset();
            }
        }

        [Serializable]
        public struct InventorySaveData{
            public List<ItemData> Data;
            public List<int> WatchData;
            /// <summary>
            /// Each access builds new empty lists, so callers never share one default instance.
            /// </summary>
            public static InventorySaveData defaultData {
                get => new InventorySaveData {
                    Data = new List<ItemData>(),
                    WatchData = new List<int>()
                };
            }
        }

        public void ResetInventory(ref InventorySaveData d) {
            Load(ref d);
        }

        /// <summary>
        /// Snapshots watched and permanent stacks; AddCopiedWatchItems and Load use these snapshots
        /// to put them back after the state changes.
        /// </summary>
        public void OnWillTravelBackward() {
            CopyWatchItems();
            CopyPermanentItems();
        }

        // Assumes max watch spots haven't changed and that the inventory is equal to what it was
        void CopyWatchItems() {
            _copiedWatchItem.Clear();
            for(int i = 0; i < _watchSlots.Count; i++) {
                // An empty slot holds -1, which normally matches no stack and is skipped.
                ItemData d = GetItemData(_watchSlots[i]);
                if(d != null) {
                    var copied = d.Copy();
                    // Copies get fresh IDs and a higher CopyNum, so they can be told apart from
                    // the stacks they came from.
                    copied.InventoryID = GetNextInventoryID();
                    copied.CopyNum++;
                    _copiedWatchItem.Add(copied);
                }
            }
        }

        /// <summary>
        /// Deletes every stack copied in earlier, then rebuilds the slots from the snapshot in slot
        /// order, so each copy comes back in the slot order it was taken in.
        /// </summary>
        public void AddCopiedWatchItems() {
            List<int> deleteIDs = new List<int>();
            for(int i = 0; i < _currentInventory.Count; i++) {
                if(_currentInventory[i].CopyNum > 0) {
                    deleteIDs.Add(_currentInventory[i].InventoryID);
                }
            }
            for(int i = 0; i < deleteIDs.Count; i++) {
                // Asks for 100000 units so that any stack up to that size is emptied and dropped.
                this.RemoveItem(deleteIDs[i], 100000, false);
            }
            _watchSlots.Clear();
            for(int i = 0; i < _copiedWatchItem.Count; i++) {
                // The snapshot instances themselves are added, not further copies.
                this.GiveItem(_copiedWatchItem[i], _copiedWatchItem[i].GetDefinition(), false);
                _watchSlots.Add(_copiedWatchItem[i].InventoryID);
            }
            // Pads or trims the rebuilt list back to the slot count.
            InitWatch(false);
            for(int i = 0; i < m_listeners.Count; i++) {
                if(m_listeners[i] != null) m_listeners[i].OnInventoryReset();
            }
        }

        /// <summary>
        /// Copies keep their original InventoryIDs so AddCopiedPermanentItems can match them with
        /// stacks loaded later.
        /// </summary>
        void CopyPermanentItems() {
            _copiedPermanentItems.Clear();
            for(int i = 0; i < _currentInventory.Count; i++) {
                ItemData d = _currentInventory[i];
                if(d.Permanent) {
                    var copied = d.Copy();
                    _copiedPermanentItems.Add(copied);
                }
            }
        }

        /// <summary>
        /// A stack already present with the same ID is only flagged Permanent again, and a missing
        /// one is added back. The snapshot is cleared afterwards, so it is applied once.
        /// </summary>
        void AddCopiedPermanentItems() {
            for(int i = 0; i < _copiedPermanentItems.Count; i++) {
                if(HasItemData(_copiedPermanentItems[i].InventoryID)) {
                    GetItemData(_copiedPermanentItems[i].InventoryID).Permanent = true;
                } else {
                    this.GiveItem(_copiedPermanentItems[i], _copiedPermanentItems[i].GetDefinition(), false);
                }
            }
            _copiedPermanentItems.Clear();
        }

        /// <summary>
        /// Each stack and the slot list are copied, so later changes to the live inventory do not
        /// alter the saved data.
        /// </summary>
        public InventorySaveData Save() {
            List<ItemData> items = new List<ItemData>();

            for(int i = 0; i < _currentInventory.Count; i++) {
                items.Add(_currentInventory[i].Copy());
            }

            List<int> watchData = new List<int>();
            watchData.AddRange(_watchSlots);

            InventorySaveData data = new InventorySaveData {
                Data = items,
                WatchData = watchData
            };

            return data;
        }

        /// <summary>
        /// Stacks are copied in so the save data is not shared with the live list. Permanent stacks
        /// from the snapshot are merged in before the watch slots are restored and resized.
        /// </summary>
        public void Load(ref InventorySaveData d) {
            _currentInventory.Clear();
            _watchSlots.Clear();
            for(int i = 0; i < d.Data.Count; i++) {
                _currentInventory.Add(d.Data[i].Copy());
            }
            AddCopiedPermanentItems();
            _watchSlots.AddRange(d.WatchData);
            InitWatch(false);
            for(int i = 0; i < m_listeners.Count; i++) {
                if(m_listeners[i] != null) m_listeners[i].OnInventoryReset();
            }
        }
    }
}
