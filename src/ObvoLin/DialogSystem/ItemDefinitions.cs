/*
 * Defines item assets and the rules that change how one carried copy looks. A carried copy is an
 * Inventory.ItemData made by CreateItem, which holds the item's ID, a permanence flag and
 * metadata. The name, description, icons and interaction hint each come from an ordered override
 * array: the first entry whose ShouldApply accepts the copy wins, and otherwise the base value is
 * used. Every override entry needs Init, which InventoryItem.Init runs, before ShouldApply.
 * ItemDescriptor matches items by asset, currency or tag and checks counts.
 */
using FMODUnity;
using ObvoLin.Localization;
using System;
using System.ComponentModel.Design;
using System.Linq;
using System.Runtime.Versioning;
using UnityEngine;
using UnityEngine.Serialization;

namespace ObvoLin.DialogSystem
{
    [CreateAssetMenu(menuName = "ObvoLin/DialogSystem/Inventory Item")]
    public class InventoryItem : ScriptableObject
    {
        /// <summary>
        /// Set through setID. ItemDatabase keys its item lookup on this value, so two items must
        /// not share it.
        /// </summary>
        [HideInInspector]
        [SerializeField]
        private int m_itemID = 0;
        [SerializeField] private ItemType _itemType = ItemType.Item;
        [SerializeField] private bool _canTimewarp = true;
        [SerializeField] private bool _isPermanent = false;
        [SerializeField] private Clothing _boundToClothing = null;
        [SerializeField] private Currency _currencyType = null;
        [SerializeField] private int _currencyValue = 1;
        [SerializeField] private bool _removeClothingWhenRemoved = false;
        [SerializeField] private LocalizedTextObject _displayName = null;
        [SerializeField] private ItemTitleDefinition[] _titleOverrides;
        [SerializeField] private LocalizedTextObject _description = null;
        [SerializeField] private bool _useCodeDescription = false;
        [SerializeField] private ItemTitleDefinition[] _descriptionOverrides;
        [SerializeField] private Conversation _useConversation = null;
        [SerializeField] private int _useConversationEntry = 0;
        [SerializeField] private InteractHint _interactHint = InteractHint.None;
        [SerializeField] private LocalizedTextObject _customInteractHint = null;
        [SerializeField] private ItemInteractHintDefinition[] _interactHintOverrides;
        [SerializeField] private Sprite m_icon = null;
        [SerializeField] private Sprite _largeIcon = null;
        [SerializeField] private Sprite _lookIcon = null;
        [SerializeField] private ItemIconDefinition[] _iconOverrides;
        [SerializeField] private ItemIconDefinition[] _lookIconOverrides;
        [SerializeField] private int _maxStackSize = 1;
        // sound stuff
        [SerializeField] EventReference _recieveItemAudio;
        [SerializeField] EventReference _useItemAudio;
        [SerializeField] private System.Collections.Generic.List<ItemTag> _tags = new System.Collections.Generic.List<ItemTag>();
        /// <summary>
        /// Metadata that every new copy starts with, applied by CreateItem. FormerlySerializedAs
        /// keeps values saved under the old name _defaultTags.
        /// </summary>
        [SerializeField, FormerlySerializedAs("_defaultTags")] ItemTagDefinition[] _defaultMetadata;
        public int ItemID
        {
            get { return m_itemID; }
        }

        public ItemType itemType
        {
            get { return _itemType; }
        }

        public bool canTimewarp
        {
            get { return _canTimewarp && !_isPermanent; }
        }

        public bool isPermanent
        {
            get { return _isPermanent; }
        }

        public Clothing boundToClothing
        {
            get { return _boundToClothing; }
        }

        public Currency currencyType
        {
            get { return _currencyType; }
        }

        public int currencyValue
        {
            get { return _currencyValue; }
        }

        public bool removeClothingWhenRemoved
        {
            get { return _removeClothingWhenRemoved; }
        }

        public LocalizedTextObject displayName
        {
            get { return _displayName; }
        }

        /// <summary>
        /// Returns the base text and ignores the title overrides; GetDisplayName applies them.
        /// </summary>
        public string DisplayName
        {
            get { return _displayName.text; }
        }
        public ItemTitleDefinition[] titleOverrides
        {
            get { return _titleOverrides; }
        }

        public LocalizedTextObject description
        {
            get { return _description; }
        }

        public string Description
        {
            get { return _description.text; }
        }

        public ItemTitleDefinition[] descriptionOverrides
        {
            get { return _descriptionOverrides; }
        }

        public bool useCodeDescription
        {
            get { return _useCodeDescription; }
        }

        public Conversation useConversation
        {
            get { return _useConversation; }
        }
        public int useConversationEntry
        {
            get { return _useConversationEntry; }
        }
        public InteractHint interactHint
        {
            get { return _interactHint; }
        }

        public string customInteractHint
        {
            get { return _customInteractHint.text; }
        }
        public Sprite Icon
        {
            get { return m_icon; }
        }

        public Sprite largeIcon
        {
            get { return _largeIcon; }
        }

        public Sprite lookIcon
        {
            get { return _lookIcon; }
        }

        public int maxStackSize
        {
            get { return _maxStackSize; }
        }
        public EventReference recieveItemAudio => _recieveItemAudio;
        public EventReference useItemAudio => _useItemAudio;

        public ItemTagDefinition[] defaultMetadata => _defaultMetadata;
        /// <summary>
        /// Sets only the ID, permanence and default metadata. Num is not set here, so callers such
        /// as ItemRecipe.Craft set it afterwards.
        /// </summary>
        public Inventory.ItemData CreateItem()
        {
            Inventory.ItemData result = new Inventory.ItemData();
            result.ItemID = ItemID;
            result.Permanent = isPermanent;
            result.SetMetaData(_defaultMetadata);

            return result;
        }

        /// <summary>
        /// Makes each override entry parse its ApplyToTags string and validate its conditions. The
        /// entries' Add calls throw on keys they already hold, so running this twice fails.
        /// ItemDatabase.Init's initialized flag makes it run once.
        /// </summary>
        public void Init()
        {
            for (int i = 0; i < _titleOverrides.Length; i++)
            {
                _titleOverrides[i].Init();
            }
            for (int i = 0; i < _interactHintOverrides.Length; i++)
            {
                _interactHintOverrides[i].Init();
            }
            for (int i = 0; i < _descriptionOverrides.Length; i++)
            {
                _descriptionOverrides[i].Init();
            }
            for (int i = 0; i < _iconOverrides.Length; i++)
            {
                _iconOverrides[i].Init();
            }
            for (int i = 0; i < _lookIconOverrides.Length; i++)
            {
                _lookIconOverrides[i].Init();
            }
        }

        /// <summary>
        /// An item with no conversation has no interaction, whatever its hints say. Otherwise the
        /// first override that applies decides, by whether its hint is not None, and the base hint
        /// decides when none applies.
        /// </summary>
        public bool CanInteract(Inventory.ItemData itemData)
        {
            if (_useConversation == null)
                return false;
            if (_interactHintOverrides.Length == 0)
                return _interactHint != InteractHint.None;

            for (int i = 0; i < _interactHintOverrides.Length; i++)
            {
                if (_interactHintOverrides[i].ShouldApply(itemData))
                    return _interactHintOverrides[i].Hint != InteractHint.None;
            }

            return _interactHint != InteractHint.None;
        }
        /// <summary>
        /// Chooses the override the same way as CanInteract but skips the conversation check.
        /// Returns the chosen entry's hint with that entry's own custom text.
        /// </summary>
        public (InteractHint, string) GetInteractionHint(Inventory.ItemData itemData)
        {
            if (_interactHintOverrides.Length == 0)
                return (_interactHint, _customInteractHint.text);

            for (int i = 0; i < _interactHintOverrides.Length; i++)
            {
                if (_interactHintOverrides[i].ShouldApply(itemData))
                    return (_interactHintOverrides[i].Hint, _interactHintOverrides[i].CustomHint.text);
            }

            return (_interactHint, _customInteractHint.text);
        }

        /// <summary>
        /// Array order sets priority: entries after the first one that applies are not tested.
        /// </summary>
        public string GetDisplayName(Inventory.ItemData itemData)
        {
            if (_titleOverrides.Length == 0)
                return _displayName.text;

            for (int i = 0; i < _titleOverrides.Length; i++)
            {
                if (_titleOverrides[i].ShouldApply(itemData))
                    return _titleOverrides[i].Title.text;
            }

            return _displayName.text;
        }

        /// <summary>
        /// A code description replaces the asset text entirely. With no provider set through
        /// ItemDatabase.SetCustomDescriptions, the result is an empty string, not the base
        /// description.
        /// </summary>
        public string GetDescription(Inventory.ItemData itemData)
        {
            if (_useCodeDescription)
            {
                return ItemDatabase.customDescriptions != null ? ItemDatabase.customDescriptions.GetCustomDescription(itemData) : "";
            }
            else
                return GetDescriptionNoCode(itemData);
        }
        /// <summary>
        /// Reuses ItemTitleDefinition entries and returns the Title text of the first one that
        /// applies.
        /// </summary>
        public string GetDescriptionNoCode(Inventory.ItemData itemData)
        {
            if (_descriptionOverrides.Length == 0)
                return _description.text;

            for (int i = 0; i < _descriptionOverrides.Length; i++)
            {
                if (_descriptionOverrides[i].ShouldApply(itemData))
                    return _descriptionOverrides[i].Title.text;
            }

            return _description.text;
        }

        /// <summary>
        /// The icon and the large icon share _iconOverrides, so one entry chooses both. The look
        /// icon has its own array.
        /// </summary>
        public Sprite GetIcon(Inventory.ItemData itemData)
        {
            if (_iconOverrides.Length == 0)
                return m_icon;

            for (int i = 0; i < _iconOverrides.Length; i++)
            {
                if (_iconOverrides[i].ShouldApply(itemData))
                    return _iconOverrides[i].Icon;
            }

            return m_icon;
        }

        /// <summary>
        /// Picks the same entry GetIcon would pick and returns its LargeIcon, even when that sprite
        /// is unassigned.
        /// </summary>
        public Sprite GetLargeIcon(Inventory.ItemData itemData)
        {
            if (_iconOverrides.Length == 0)
                return _largeIcon;

            for (int i = 0; i < _iconOverrides.Length; i++)
            {
                if (_iconOverrides[i].ShouldApply(itemData))
                    return _iconOverrides[i].LargeIcon;
            }

            return _largeIcon;
        }

        public Sprite GetLookIcon(Inventory.ItemData itemData)
        {
            if (_lookIconOverrides.Length == 0)
                return _lookIcon;

            for (int i = 0; i < _lookIconOverrides.Length; i++)
            {
                if (_lookIconOverrides[i].ShouldApply(itemData))
                    return _lookIconOverrides[i].Icon;
            }

            return _lookIcon;
        }
        public void setID(int id)
        {
            m_itemID = id;
        }

        public bool HasRecipe(int itemA, int itemB, out ItemRecipe r)
        {
            r = null;

            return false;
        }

        /// <summary>
        /// Tests membership in the asset's tag list; ItemDescriptor.IsItemMatch uses it for tag
        /// matches.
        /// </summary>
        public bool HasTag(ItemTag t)
        {
            return _tags.Contains(t);
        }

    }

    /// <summary>
    /// Says which items count (one asset, a currency, or a tag) and how many are required. It can
    /// also name a variable to save an amount to.
    /// </summary>
    [System.Serializable]
    public struct ItemDescriptor
    {
        public ItemComparisonType ItemType;
        public Currency Currency;
        public ItemTag Tag;
        public InventoryItem Item;
        public ItemAmount AmountMode;
        public IntVariable AmountVariable;
        public int Amount;
        public IntVariable SaveAmountToVar;
        /// <summary>
        /// Unity's bool conversion uses the variable when one is assigned, and the fixed Amount
        /// otherwise.
        /// </summary>
        public int GetAmount()
        {
            return AmountVariable ? AmountVariable.intValue : Amount;
        }

        /// <summary>
        /// Compares the exact asset, the item's currency asset, or tag membership. Any other mode
        /// matches nothing.
        /// </summary>
        public bool IsItemMatch(InventoryItem other)
        {
            if (ItemType == ItemComparisonType.Item)
            {
                return Item == other;
            }
            else if (ItemType == ItemComparisonType.Currency)
            {
                return other.currencyType == Currency;
            }
            else if (ItemType == ItemComparisonType.Tag)
            {
                return other.HasTag(Tag);
            }
            return false;
        }
        /// <summary>
        /// Tests a held count a against GetAmount(), called N here. Minimum needs a to be at least
        /// N; Maximum needs a between 1 and N; Any needs at least 1; other modes always pass. With
        /// N = 3, Maximum fails for 0, passes for 2 and fails for 4.
        /// </summary>
        public bool CheckAmount(int a)
        {
            switch (AmountMode)
            {
                case ItemAmount.Has_Minimum_Amount:
                    return a >= GetAmount();
                case ItemAmount.Has_Maximum_Amount:
                    return (a > 0) && !(a > GetAmount());
                case ItemAmount.Has_Any_Amount:
                    return a > 0;
                default:
                    return true;
            }
        }
    }
    [System.Serializable]
    public class ItemTitleDefinition
    {
        /// <summary>
        /// Comma-separated key=value pairs such as "color=red,size=big". Whitespace is not trimmed,
        /// so "a=1, b=2" gives the key " b".
        /// </summary>
        public string ApplyToTags;
        [SerializeField]
        ConditionTree _conditions;
        public LocalizedTextObject Title;
        [NonSerialized]
        System.Collections.Generic.Dictionary<string, string> _tagOverrides = new System.Collections.Generic.Dictionary<string, string>();

        /// <summary>
        /// Splits each pair at '='. A pair with no '=' throws IndexOutOfRangeException, a repeated
        /// key makes Add throw, and any text after a second '=' is dropped.
        /// </summary>
        public void Init()
        {
            _conditions.Validate(null);
            if (_tagOverrides == null)
                _tagOverrides = new System.Collections.Generic.Dictionary<string, string>();
            if (!string.IsNullOrEmpty(ApplyToTags))
            {
                string[] tagOverrides = ApplyToTags.Split(',');
                for (int i = 0; i < tagOverrides.Length; i++)
                {
                    string[] tagOverride = tagOverrides[i].Split('=');
                    _tagOverrides.Add(tagOverride[0], tagOverride[1]);
                }
            }
        }

        /// <summary>
        /// When conditions exist they alone decide, and a tag match changes nothing. Without
        /// conditions, only a matching tag applies it, and one with no tags applies to every item.
        /// </summary>
        public bool ShouldApply(Inventory.ItemData d)
        {
            bool condResult = _conditions.Evaluate(d);
            if (_conditions.hasAny && !condResult)
            {
                return false;
            }
            // Each value is compared as a string with the item's stored value, and one matching
            // pair is enough. Example: "color=red,size=big" with no conditions applies to a red
            // item, but not to a blue item with no size value.
            foreach (var key in _tagOverrides.Keys)
            {
                if (d.GetData(key) == _tagOverrides[key])
                {
                    if (_conditions.hasAny)
                        return condResult;
                    return true;
                }
            }
            // Reached only when no pair matched. With conditions it returns true, since a false
            // result already returned above. With only tags it returns false. With neither it
            // returns whatever Evaluate gave.
            return (_conditions.hasAny || _tagOverrides.Count == 0) && condResult;
        }
    }
    /// <summary>
    /// Icon override that uses the same apply rule. GetIcon reads Icon and GetLargeIcon reads
    /// LargeIcon from the chosen entry.
    /// </summary>
    [System.Serializable]
    public class ItemIconDefinition
    {
        public string ApplyToTags;
        [SerializeField]
        ConditionTree _conditions;
        public Sprite Icon;
        public Sprite LargeIcon;

        System.Collections.Generic.Dictionary<string, string> _tagOverrides = new System.Collections.Generic.Dictionary<string, string>();

        public void Init()
        {
            _conditions.Validate(null);
            if (!string.IsNullOrEmpty(ApplyToTags))
            {
                string[] tagOverrides = ApplyToTags.Split(',');
                for (int i = 0; i < tagOverrides.Length; i++)
                {
                    string[] tagOverride = tagOverrides[i].Split('=');
                    _tagOverrides.Add(tagOverride[0], tagOverride[1]);
                }
            }
        }

        /// <summary>
        /// Same decision as ItemTitleDefinition.ShouldApply.
        /// </summary>
        public bool ShouldApply(Inventory.ItemData d)
        {
            bool condResult = _conditions.Evaluate(d);
            if (_conditions.hasAny && !condResult)
            {
                return false;
            }
            foreach (var key in _tagOverrides.Keys)
            {
                if (d.GetData(key) == _tagOverrides[key])
                {
                    if (_conditions.hasAny)
                        return condResult;
                    return true;
                }
            }
            return (_conditions.hasAny || _tagOverrides.Count == 0) && condResult;
        }
    }
    /// <summary>
    /// The chosen entry's Hint feeds CanInteract. Hint and CustomHint text together feed
    /// GetInteractionHint.
    /// </summary>
    [System.Serializable]
    public class ItemInteractHintDefinition
    {
        public string ApplyToTags;
        [SerializeField]
        ConditionTree _conditions;
        public InteractHint Hint;
        public LocalizedTextObject CustomHint;
        [NonSerialized]
        System.Collections.Generic.Dictionary<string, string> _tagOverrides = new System.Collections.Generic.Dictionary<string, string>();

        public void Init()
        {
            _conditions.Validate(null);
            if (_tagOverrides == null)
                _tagOverrides = new System.Collections.Generic.Dictionary<string, string>();
            if (!string.IsNullOrEmpty(ApplyToTags))
            {
                string[] tagOverrides = ApplyToTags.Split(',');
                for (int i = 0; i < tagOverrides.Length; i++)
                {
                    string[] tagOverride = tagOverrides[i].Split('=');
                    _tagOverrides.Add(tagOverride[0], tagOverride[1]);
                }
            }
        }

        /// <summary>
        /// Same rule as ItemTitleDefinition.ShouldApply, so an entry with both conditions and tags
        /// applies only when its conditions hold.
        /// </summary>
        public bool ShouldApply(Inventory.ItemData d)
        {
            bool condResult = _conditions.Evaluate(d);
            if (_conditions.hasAny && !condResult)
            {
                return false;
            }
            foreach (var key in _tagOverrides.Keys)
            {
                if (d.GetData(key) == _tagOverrides[key])
                {
                    if (_conditions.hasAny)
                        return condResult;
                    return true;
                }
            }
            return (_conditions.hasAny || _tagOverrides.Count == 0) && condResult;
        }
    }
}
