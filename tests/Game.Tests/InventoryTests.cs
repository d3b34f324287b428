/*
 * Builds one DialogActor whose Inventory, ItemDatabase, gear and single recipe are wired together
 * through private fields, then exercises the inventory through its public calls. A Screen listener
 * logs every notification, so each test checks both the resulting stacks and what the inventory
 * reported. The items cover a stack limit of 3 (apple), unlimited stacks (sugar and gems), two
 * coin denominations of one currency, and a hat bound to clothing. The recipe turns 2 apples plus
 * sugar into 2 juice. The tests cover stacking, removal, metadata, recipes, payment, exchange,
 * clothing slots, and a save, reset and load round trip.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ObvoLin.Animation;
using ObvoLin.DialogSystem;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class InventoryTests : HostTest
    {
        /// <summary>
        /// The coin has a base value of 1 and the gem a base value of 10, so one gem is worth 10
        /// coins in exchanges.
        /// </summary>
        readonly Currency _coin, _gem;
        readonly InventoryItem _apple, _sugar, _juice, _coin5, _coin10, _gemItem, _hat;
        readonly Clothing _hatCloth;
        readonly Gear _gear;
        readonly ActorLookup _actors;
        readonly Inventory _inv;
        readonly Screen _screen = new Screen();

        static Currency Money(int baseValue)
        {
            var c = ScriptableObject.CreateInstance<Currency>();
            Host.SetField(c, "_baseValue", baseValue);
            return c;
        }

        /// <summary>
        /// The tests treat a stack of -1 as unlimited; currency and value make the item a coin of
        /// that currency, each piece worth value units.
        /// </summary>
        static InventoryItem Item(int id, int stack, Currency currency = null, int value = 1)
        {
            var i = ScriptableObject.CreateInstance<InventoryItem>();
            i.setID(id);
            Host.SetField(i, "_maxStackSize", stack);
            Host.SetField(i, "_currencyType", currency);
            Host.SetField(i, "_currencyValue", value);
            return i;
        }

        /// <summary>The inventory screen's side: what it is told.</summary>
        class Screen : IInventoryListener
        {
            /// <summary>
            /// Records "+num" for each give and "-num" for each removal, plus "refresh" and
            /// "reset", in call order. The tests compare the whole list, so an extra or a missing
            /// notification fails them.
            /// </summary>
            public readonly List<string> log = new List<string>();
            public void OnItemRecieved(Inventory.RecievedItemData item, int num) => log.Add("+" + num);
            public void OnItemRemoved(InventoryItem item, int num) => log.Add("-" + num);
            public void OnInventoryRefreshed() => log.Add("refresh");
            public void OnInventoryReset() => log.Add("reset");
            public void OnWatchSlotsChanged() { }
        }

        static ItemTagDefinition[] Tag(string name, string data) => new[] { new ItemTagDefinition { Name = name, Data = data } };

        /// <summary>An actor whose inventory and animation tree (with its gear) come from assets, as ActorLookup initialises them at game start.</summary>
        public InventoryTests()
        {
            // Made here, not in field initialisers, which would run before HostTest resets the scene.
            (_coin, _gem, _hatCloth, _gear) = (Money(1), Money(10), ScriptableObject.CreateInstance<Clothing>(), ScriptableObject.CreateInstance<Gear>());
            (_actors, _inv) = (ScriptableObject.CreateInstance<ActorLookup>(), ScriptableObject.CreateInstance<Inventory>());
            (_apple, _sugar, _juice, _hat) = (Item(0, 3), Item(1, -1), Item(2, 5), Item(7, 1));
            (_coin5, _coin10, _gemItem) = (Item(4, 99, _coin, 5), Item(5, 99, _coin, 10), Item(6, -1, _gem));
            // Every apple starts with this template metadata; the metadata test expects fresh=yes
            // on an apple given without it.
            Host.SetField(_apple, "_defaultMetadata", Tag("fresh", "yes"));
            // Slot type 2 matches the second gear slot (SlotType 2, index 1), so equipping the hat
            // fills clothingSlots[1].
            Host.SetField(_hatCloth, "_slot", 2);
            Host.SetField(_hat, "_itemType", ItemType.Clothing);
            Host.SetField(_hat, "_boundToClothing", _hatCloth);
            // With this flag set, removing the hat item also takes the clothing off, which
            // ClothingRules checks.
            Host.SetField(_hat, "_removeClothingWhenRemoved", true);
            _gear.clothingSlots.AddRange(new[] { new InventoryClothingSlot { SlotType = 1 }, new InventoryClothingSlot { SlotType = 2 } });
            var recipe = ScriptableObject.CreateInstance<ItemRecipe>();
            // The sugar entry leaves RequiredAmount and RemoveAmount at their defaults; the
            // combine tests expect one sugar to be enough and to be used up.
            recipe.Items = new[]
            {
                new ItemCombinationItem { Item = _apple, RequiredAmount = 2, RemoveAmount = 2, InheritMetadata = true },
                new ItemCombinationItem { Item = _sugar },
            };
            recipe.Results = new[] { new ItemCombinationResult { Item = _juice, GiveAmount = 2, InheritOverrides = new TagInheritDefinition[0] } };

            var db = ScriptableObject.CreateInstance<ItemDatabase>();
            Host.SetField(db, "_availableItems", new List<InventoryItem> { _apple, _sugar, _juice, _coin5, _coin10, _gemItem, _hat });
            Host.SetField(db, "_availableClothing", new List<Clothing> { _hatCloth });
            Host.SetField(db, "_itemRecipes", new List<ItemRecipe> { recipe });
            Host.SetField(db, "_currencies", new List<Currency> { _coin, _gem });
            var tree = ScriptableObject.CreateInstance<AnimationTree>();
            Host.SetField(tree, "_gear", _gear);
            Host.SetField(_inv, "_database", db);
            Host.SetField(_inv, "_animationTree", tree);
            Host.SetField(_inv, "_gear", _gear);
            var actor = ScriptableObject.CreateInstance<DialogActor>();
            Host.SetField(actor, "_actorID", 1);
            Host.SetField(actor, "_inventory", _inv);
            Host.SetField(actor, "_animationTree", tree);
            Host.SetField(_actors, "_availableActors", new List<DialogActor> { actor });
            // A new program run: the item lookups are static and built once per run.
            typeof(ItemDatabase).GetField("initialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            _actors.Init();
            // The listener is registered last, so the log holds only what the tests themselves
            // cause.
            _inv.AddListener(_screen);
        }

        void Give(InventoryItem item, int num, ItemTagDefinition[] tags = null, bool equip = false) =>
            _inv.GiveItem(new Inventory.GiveItemData { Item = item, Tags = tags, AutoEquip = equip }, num);

        /// <summary>
        /// Returns stack sizes in inventory order, one entry per stack of that item.
        /// </summary>
        int[] Stacks(InventoryItem item) => _inv.currentInventory.Where(d => d.ItemID == item.ItemID).Select(d => d.Num).ToArray();

        [Fact]
        public void GivenItemsStackUpToTheLimitAndAreRemovedAcrossStacks()
        {
            Give(_apple, 7);
            // With a limit of 3, giving 7 makes two full stacks and a remainder of 1.
            Assert.Equal(new[] { 3, 3, 1 }, Stacks(_apple));
            Give(_apple, 3);
            // The partial stack is topped up first: it takes 2 of the 3, and the last 1 starts a
            // new stack, giving 3,3,3,1.
            Assert.Equal(new[] { 3, 3, 3, 1 }, Stacks(_apple));

            _inv.RemoveItem(_apple, 5);
            // Removal starts at the front: the first stack of 3 is taken whole and the second
            // gives up 2, leaving 1,3,1 (10 - 5 = 5 held).
            Assert.Equal(new[] { 1, 3, 1 }, Stacks(_apple));
            Assert.Equal(5, _inv.GetNumItems(_apple));
            Assert.Equal(3, _inv.currentInventory.Select(d => d.InventoryID).Distinct().Count());
            // Each give or removal is one notification for its whole amount, however many stacks
            // it spans.
            Assert.Equal(new[] { "+7", "+3", "-5" }, _screen.log);
        }

        [Fact]
        public void UnlimitedStacksEnsureAndRemovalBeyondWhatIsHeld()
        {
            Give(_sugar, 5);
            Give(_sugar, 4);
            // A stack size of -1 means no limit, so both gives land in one stack of 9.
            Assert.Equal(new[] { 9 }, Stacks(_sugar));
            _inv.EnsureHasItem(new Inventory.GiveItemData { Item = _sugar }, 12);
            _inv.EnsureHasItem(new Inventory.GiveItemData { Item = _sugar }, 2);
            // EnsureHasItem tops up to the requested count (9 to 12) and does nothing when at
            // least that many are already held (12 ≥ 2).
            Assert.Equal(new[] { 12 }, Stacks(_sugar));

            // Zero, null and negative counts must change nothing, and the log below shows they
            // report nothing either.
            Give(_sugar, 0);
            Give(null, 3);
            _inv.RemoveItem(_sugar, -1);
            Assert.Equal(12, _inv.GetNumItems(_sugar));

            Give(_apple, 2);
            // Asking to remove 5 from an entry holding 2 removes just those 2, which is reported
            // as -2.
            _inv.RemoveItem(_inv.GetItemDataFromItemID(_apple.ItemID), 5);
            _inv.RemoveItem(_sugar, 20);
            Assert.Empty(_inv.currentInventory);
            // Ensuring up to 12 reports a single "refresh", not "+3".
            Assert.Equal(new[] { "+5", "+4", "refresh", "+2", "-2", "-12" }, _screen.log);
        }

        [Fact]
        public void MetadataComesFromTheTemplateAndTheGiveTags()
        {
            Give(_apple, 1, Tag("origin", "orchard"));
            var apple = _inv.GetItemDataFromItemID(_apple.ItemID);
            Assert.Equal("yes", apple.GetData("fresh"));
            Assert.Equal("orchard", apple.GetData("origin"));
            // An unknown key reads as an empty string.
            Assert.Equal("", apple.GetData("colour"));
            Assert.True(_inv.HasAnyItemWithMetaData(_apple, "origin", "orchard"));

            apple.SetData("origin", "market");
            // SetData changes the stored entry in place, so the old origin no longer matches.
            Assert.False(_inv.HasAnyItemWithMetaData(_apple, "origin", "orchard"));
            // A missing key matches a query for "", consistent with GetData returning "" for it.
            Assert.True(_inv.HasAnyItemWithMetaData(_apple, "colour", ""));
        }

        [Fact]
        public void MetadataConditionWithoutCheckAllDecidesOnTheFirstMatchByItsComparison()
        {
            Give(_apple, 1, Tag("origin", "orchard"));
            // Sugar, listed first, is not held; apple, listed second, carries origin=orchard.
            var check = new CheckForItemItemMetaData { Actor = _actors.availableActors[0], Items = new[] { _sugar, _apple }, CheckAll = false, Key = "origin", Data = "orchard" };
            Assert.True(check.Evaluate(0, default));

            check.Comparison = ConditionUtils.TextComparison.Not_Equal;
            // Applying Not_Equal to the same apple match turns the result false.
            Assert.False(check.Evaluate(0, default));
        }

        [Fact]
        public void LookIconOverrideAppliesOnlyToItemsWithItsTag()
        {
            var (plain, rotten) = (Sprite.Create(null, new Rect(0, 0, 4, 4), Vector2.zero), Sprite.Create(null, new Rect(0, 0, 4, 4), Vector2.zero));
            var rule = new ItemIconDefinition { ApplyToTags = "fresh=no", Icon = rotten };
            Host.SetField(rule, "_conditions", new ConditionTree());
            Host.SetField(_apple, "_lookIcon", plain);
            Host.SetField(_apple, "_lookIconOverrides", new[] { rule });
            _apple.Init();
            Give(_apple, 1);
            var apple = _inv.GetItemDataFromItemID(_apple.ItemID);

            // The apple starts with fresh=yes from its template, so the fresh=no override does not
            // apply yet.
            Assert.Same(plain, _apple.GetLookIcon(apple));
            apple.SetData("fresh", "no");
            // Changing the entry's tag alone switches the icon; nothing else is re-run.
            Assert.Same(rotten, _apple.GetLookIcon(apple));
        }

        [Fact]
        public void RecipeCombinesTwoItemsIntoANewOneThatInheritsMetadata()
        {
            Give(_apple, 3, Tag("origin", "orchard"));
            Give(_sugar, 1);
            int apples = _inv.GetItemDataFromItemID(_apple.ItemID).InventoryID;
            int sugar = _inv.GetItemDataFromItemID(_sugar.ItemID).InventoryID;

            // Sugar's ID is passed first although the recipe lists apple first, so the match must
            // not depend on argument order.
            Assert.True(_inv.CombineItems(sugar, apples, true, out var results));

            var juice = _inv.GetItemDataFromItemID(_juice.ItemID);
            Assert.Equal(2, juice.Num);
            // The juice gets 2 from GiveAmount and takes origin from the apple entry through
            // InheritMetadata.
            Assert.Equal("orchard", juice.GetData("origin"));
            Assert.Same(juice, results.Single().Item);
            // 3 apples minus RemoveAmount 2 leaves 1.
            Assert.Equal(1, _inv.GetNumItems(_apple));
            Assert.False(_inv.HasItem(_sugar));
        }

        [Fact]
        public void RecipeAnyItemEntryIsTheInputInItsPlaceAndPassesItsMetadataOn()
        {
            var recipe = Host.GetField<List<ItemRecipe>>(Host.GetField<ItemDatabase>(_inv, "_database"), "_itemRecipes")[0];
            (recipe.Items[0].ItemType, recipe.Items[0].Item) = (RecipeItemType.Any_Item, null);
            // InheritFrom 0 points at the recipe's first input, the Any_Item slot that the apple
            // fills.
            var inherit = new[] { new TagInheritDefinition { Name = "origin", InheritFrom = 0 } };
            // The added result inherits no tags except through the override.
            recipe.Results = new[] { recipe.Results[0], new ItemCombinationResult { Item = _juice, InheritTags = false, InheritOverrides = inherit } };
            Give(_apple, 3, Tag("origin", "orchard"));
            Give(_sugar, 1);
            int apples = _inv.GetItemDataFromItemID(_apple.ItemID).InventoryID;
            int sugar = _inv.GetItemDataFromItemID(_sugar.ItemID).InventoryID;

            Assert.True(_inv.CombineItems(sugar, apples, true, out var results));

            // Both results carry orchard: the first through InheritMetadata on the Any_Item entry,
            // the second through the override alone.
            Assert.Equal(new[] { "orchard", "orchard" }, results.Select(r => r.Item.GetData("origin")));
            Assert.Equal(1, _inv.GetNumItems(_apple));
            Assert.False(_inv.HasItem(_sugar));
        }

        [Fact]
        public void RecipeFailsWithoutTheRequiredAmountOrAMatchingRecipe()
        {
            Give(_apple, 1);
            Give(_sugar, 1);
            Give(_coin5, 1);
            int apple = _inv.GetItemDataFromItemID(_apple.ItemID).InventoryID;
            int sugar = _inv.GetItemDataFromItemID(_sugar.ItemID).InventoryID;
            int coin = _inv.GetItemDataFromItemID(_coin5.ItemID).InventoryID;

            // One apple is below RequiredAmount 2.
            Assert.False(_inv.CombineItems(apple, sugar, true, out _));
            // Coin plus sugar matches no recipe.
            Assert.False(_inv.CombineItems(coin, sugar, true, out _));
            // 99 is not any entry's InventoryID.
            Assert.False(_inv.CombineItems(apple, 99, true, out _));
            // Failed combines leave all three entries untouched.
            Assert.Equal(3, _inv.currentInventory.Count);
        }

        [Fact]
        public void PayingBreaksACoinAndGivesTheChangeInDenominations()
        {
            Give(_coin10, 2);
            // Paying 15 from two 10s spends one 10 whole and breaks the second for 5; the 5 of
            // change comes back as one coin5.
            Assert.True(_inv.PayCurrency(new Inventory.PayCurrencyData { Currency = _coin, Amount = 15 }));

            Assert.Equal(0, _inv.GetNumItems(_coin10));
            Assert.Equal(1, _inv.GetNumItems(_coin5));
        }

        [Fact]
        public void PaymentRules()
        {
            Give(_coin10, 2);
            Give(_coin5, 1);
            // 26 is more than the 25 held, so the payment fails and nothing is taken.
            Assert.False(_inv.PayCurrency(new Inventory.PayCurrencyData { Currency = _coin, Amount = 26 }));
            Assert.Equal(25, _inv.GetCurrencyAmount(_coin));

            // The smallest stack goes first: the 5 whole, then a 10 breaks for the other 7;
            // change of 3 is smaller than every coin, so none comes back.
            Assert.True(_inv.PayCurrency(new Inventory.PayCurrencyData { Currency = _coin, Amount = 12 }));
            Assert.Equal(new[] { 0, 1 }, new[] { _coin5, _coin10 }.Select(_inv.GetNumItems));
            // Change is built from the largest coin down: 27 becomes two 10s and one 5, and the 2
            // left, smaller than every coin, is dropped.
            Assert.Equal(new[] { (10, 2), (5, 1) }, Currency.GetChange(_coin, 27).Select(d => (d.GetDefinition().currencyValue, d.Num)));

            // With NoChange, paying 4 when only a 10 is held takes the whole 10 and returns
            // nothing.
            Assert.True(_inv.PayCurrency(new Inventory.PayCurrencyData { Currency = _coin, Amount = 4, PaymentType = Inventory.PayType.NoChange }));
            Assert.Equal(0, _inv.GetCurrencyAmount(_coin));
        }

        [Fact]
        public void ExchangeGivesTheOtherCurrencyRoundedDown()
        {
            Give(_coin10, 3);
            // The amount counts target gems: 2 gems cost 20 coins at 10 each, taking 2 of the 3
            // coin10s.
            _inv.ExchangeCurrency(new Inventory.ExchangeCurrencyData { From = _coin, To = _gem, Amount = 2 });
            Assert.Equal(2, _inv.GetNumItems(_gemItem));
            Assert.Equal(1, _inv.GetNumItems(_coin10));

            // 29 coins divided by a gem value of 10 is 2.9, rounded down to 2.
            Assert.Equal(2, Currency.ExchangeCurrency(_coin, _gem, 29));
            // 3 gems are worth 30 coins, which come back as three 10s.
            Assert.Equal(new[] { (10, 3) }, Currency.ExchangeCurrency(_gemItem, _coin, 3).Select(d => (d.GetDefinition().currencyValue, d.Num)));
            Give(_coin5, 1);
            // A coin5 worth 5 cannot buy a gem worth 10, and an amount of 0 does nothing, so the
            // gem count stays at 2.
            _inv.ExchangeCurrency(new Inventory.ExchangeCurrencyData { FromData = _inv.GetItemDataFromItemID(_coin5.ItemID), To = _gem, Amount = 1 });
            _inv.ExchangeCurrency(new Inventory.ExchangeCurrencyData { From = _gem, To = _coin, Amount = 0 });
            Assert.Equal(2, _inv.GetNumItems(_gemItem));
        }

        [Fact]
        public void ClothingIsPutOnAndTakenOffTheGear()
        {
            Give(_hat, 1, equip: true);
            Assert.True(_inv.IsItemEquipped(_hat));
            // The hat lands at index 1 because that slot's SlotType is 2.
            Assert.Same(_hatCloth, _gear.clothingSlots[1].equippedItem);

            _inv.SetItemEquipped(_hat, false);
            Assert.Null(_gear.clothingSlots[1].equippedItem);
            _inv.SetItemEquipped(_hat, true);
            Assert.True(_inv.IsItemEquipped(_hat));
        }

        [Fact]
        public void ClothingRules()
        {
            Give(_apple, 1);
            // Apple is not clothing, so equipping it is ignored.
            _inv.SetItemEquipped(_apple, true);
            Assert.False(_inv.IsItemEquipped(_apple));
            Assert.All(_gear.clothingSlots, s => Assert.Null(s.equippedItem));

            // No gear slot has type 5, so the auto-equip fails; the slot is set back to 2 for the
            // rest of the test.
            Host.SetField(_hatCloth, "_slot", 5);
            Give(_hat, 1, equip: true);
            Assert.False(_inv.IsItemEquipped(_hat));
            Host.SetField(_hatCloth, "_slot", 2);

            _inv.SetItemEquipped(_hat, true);
            // Removing a different item leaves the hat equipped; removing the hat itself unequips
            // it through _removeClothingWhenRemoved.
            _inv.RemoveItem(_apple);
            Assert.True(_inv.IsItemEquipped(_hat));
            _inv.RemoveItem(_hat);
            Assert.False(_inv.IsItemEquipped(_hat));
        }

        [Fact]
        public void SaveAndLoadRestoreItemsMetadataWatchSlotsAndClothing()
        {
            Give(_apple, 4, Tag("origin", "orchard"));
            Give(_hat, 1, equip: true);
            _inv.SetNumWatchSlots(1);
            int watched = _inv.GetItemDataFromItemID(_apple.ItemID).InventoryID;
            _inv.ToggleItemForWatch(watched);
            // The save data goes through JSON, so Load sees only what survives a JsonUtility round
            // trip.
            var saved = _actors.Save().Select(d => JsonUtility.ToJson(d)).ToList();

            _actors.ResetActors();
            // After ResetActors the test expects a single stack of 3 apples and no hat.
            Assert.Equal(new[] { 3 }, Stacks(_apple));
            Assert.False(_inv.HasItem(_hat));
            Assert.False(_inv.IsItemEquipped(_hat));

            var data = saved.Select(JsonUtility.FromJson<ActorSaveData>).ToList();
            _actors.Load(ref data);
            // Loading brings back the saved stacks of 3 and 1, the tag on the second stack, the
            // watched InventoryID and the equipped hat.
            Assert.Equal(new[] { 3, 1 }, Stacks(_apple));
            Assert.Equal("orchard", _inv.currentInventory[1].GetData("origin"));
            Assert.Equal(new List<int> { watched }, _inv.watchSlots);
            Assert.True(_inv.HasItem(_hat));
            Assert.True(_inv.IsItemEquipped(_hat));
        }
    }
}
