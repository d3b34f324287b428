/*
 * Shared comparison helpers that the dialog conditions call to turn a measured value, an operand
 * and a mode into pass or fail. The enums name the modes that conditions expose, and each Evaluate
 * method switches on one of them. Most return true for a mode value they do not handle, while the
 * two conversation-state checks return false. The ItemData overloads map an inventory entry to its
 * item definition (null stays null), then defer to the InventoryItem overload so both follow one
 * set of rules.
 */
using UnityEngine;

namespace ObvoLin.DialogSystem
{
    public static class ConditionUtils
    {
        /// <summary>
        /// Modes for asking whether an actor or the player is in a given conversation or in any
        /// conversation; read by the two conversation-state helpers.
        /// </summary>
        public enum ActorConversationComparison
        {
            In_Conversation = 0,
            Not_In_Conversation = 1,
            In_Any_Conversation = 2,
            Not_In_Any_Conversation = 3
        }

        public enum BoolComparison
        {
            IsTrue = 0,
            IsFalse = 1
        }

        public enum FlagsComparison
        {
            Has_Flags = 0,
            Does_Not_Have_Flags = 1,
            Has_Any_Flags = 2,
            Does_Not_Have_Any_Flags = 3
        }

        /// <summary>
        /// Modes for the interacted-item checks: match a specific target, any item, or nothing at
        /// all.
        /// </summary>
        public enum ItemComparison
        {
            Interacted_With = 0,
            Interacted_Any_Item = 1,
            Interacted_Nothing = 2
        }

        public enum NumberComparison
        {
            Equals = 0,
            More_Than = 1,
            More_Than_Or_Equals = 2,
            Less_Than = 3,
            Less_Than_Or_Equals = 4,
            Not_Equal = 5
        }

        /// <summary>
        /// Substring_Equals and Substring_Not_Equal also use a start index and length; the other
        /// modes compare whole strings.
        /// </summary>
        public enum TextComparison
        {
            Equals = 0,
            Not_Equal = 1,
            Contains = 2,
            Not_Contains = 3,
            Starts_With = 4,
            Substring_Equals = 5,
            Substring_Not_Equal = 6,
            Ends_With = 7
        }

        public static bool EvaluateFlags(FlagsVariable flags, int toCompare, FlagsComparison comparison)
        {
            // A missing flags variable fails every mode, including the negative ones.
            if(flags == null) return false;
            switch (comparison)
            {
                case FlagsComparison.Has_Flags:
                    return flags.HasFlags(toCompare);
                case FlagsComparison.Does_Not_Have_Flags:
                    return !flags.HasAnyFlag(toCompare);
                case FlagsComparison.Has_Any_Flags:
                    // A zero mask here means "any flag set", so for example flagValue 4 with mask
                    // 0 passes.
                    if(toCompare == 0)
                    {
                        return flags.flagValue != 0;
                    }
                    return flags.HasAnyFlag(toCompare);
                case FlagsComparison.Does_Not_Have_Any_Flags:
                    // Ignores toCompare and passes only when no flag at all is set.
                    return flags.flagValue == 0;
                default:
                    break;
            }
            return true;
        }

        /// <summary>
        /// Same rules as the FlagsVariable overload but on a raw int, so there is no null case; for
        /// example, mask 0 with Has_Any_Flags passes for any nonzero flags.
        /// </summary>
        public static bool EvaluateFlags(int flags, int toCompare, FlagsComparison comparison)
        {
            switch (comparison)
            {
                case FlagsComparison.Has_Flags:
                    return FlagsVariable.ContainsFlags(flags, toCompare);
                case FlagsComparison.Does_Not_Have_Flags:
                    return !FlagsVariable.ContainsAnyFlags(flags, toCompare);
                case FlagsComparison.Has_Any_Flags:
                    if (toCompare == 0)
                    {
                        return flags != 0;
                    }
                    return FlagsVariable.ContainsAnyFlags(flags, toCompare);
                case FlagsComparison.Does_Not_Have_Any_Flags:
                    return flags == 0;
                default:
                    break;
            }
            return true;
        }

        /// <summary>
        /// a is the measured value and b the threshold. For example, a=3 and b=5 give false for
        /// More_Than and true for Less_Than_Or_Equals.
        /// </summary>
        public static bool EvaluateNumber(int a, int b, NumberComparison comparison)
        {
            switch (comparison)
            {
                case NumberComparison.Equals:
                    return (a == b);
                case NumberComparison.More_Than:
                    return (a > b);
                case NumberComparison.More_Than_Or_Equals:
                    return (a >= b);
                case NumberComparison.Less_Than:
                    return (a < b);
                case NumberComparison.Less_Than_Or_Equals:
                    return (a <= b);
                case NumberComparison.Not_Equal:
                    return (!(a == b));
                default:
                    break;
            }
            return true;
        }

        /// <summary>
        /// Equals and Not_Equal use exact float equality, so values that differ only by rounding
        /// count as unequal.
        /// </summary>
        public static bool EvaluateNumber(float a, float b, NumberComparison comparison)
        {
            switch (comparison)
            {
                case NumberComparison.Equals:
                    return (a == b);
                case NumberComparison.More_Than:
                    return (a > b);
                case NumberComparison.More_Than_Or_Equals:
                    return (a >= b);
                case NumberComparison.Less_Than:
                    return (a < b);
                case NumberComparison.Less_Than_Or_Equals:
                    return (a <= b);
                case NumberComparison.Not_Equal:
                    return (!(a == b));
                default:
                    break;
            }
            return true;
        }

        /// <summary>
        /// a is the measured text and b the expected text; b is taken by ref but is only read here.
        /// </summary>
        public static bool EvaluateText(in string a, ref string b, in int start, in int length, TextComparison comparison)
        {

            switch (comparison)
            {
                case TextComparison.Equals:
                    return (a == b);
                case TextComparison.Contains:
                    return a.Contains(b);
                case TextComparison.Not_Contains:
                    return (!a.Contains(b));
                case TextComparison.Starts_With:
                    return a.StartsWith(b);
                case TextComparison.Substring_Equals:
                    // The length guard makes a too-short string fail instead of throwing. For
                    // example, a="abc" with start 1 and length 3 needs 4 characters, so it returns
                    // false.
                    return ((a.Length >= start + length) && (a.Substring(start, length) == b));
                case TextComparison.Ends_With:
                    return a.EndsWith(b);
                case TextComparison.Not_Equal:
                    return (a != b);
                case TextComparison.Substring_Not_Equal:
                    // The same length guard applies, so a string too short for the range fails
                    // this mode as well.
                    return ((a.Length >= start + length) && a.Substring(start, length) != b);
                default:
                    break;
            }
            return true;

        }

        public static bool EvaluateBool(in bool a, BoolComparison comparison)
        {
            switch (comparison)
            {
                case BoolComparison.IsTrue:
                    return a;
                case BoolComparison.IsFalse:
                    return !a;
                default:
                    break;
            }
            return true;
        }

        /// <summary>
        /// Interacted_With compares the item with the target directly, while the other two modes
        /// ignore compareWith.
        /// </summary>
        public static bool EvaluateItem(in InventoryItem item, in InventoryItem compareWith, ItemComparison comparison)
        {

            switch (comparison)
            {
                case ItemComparison.Interacted_Any_Item:
                    return item != null;
                case ItemComparison.Interacted_With:
                    return item == compareWith;
                case ItemComparison.Interacted_Nothing:
                    return item == null;
            }

            return true;
        }

        public static bool EvaluateItem(in Inventory.ItemData item, in InventoryItem compareWith, ItemComparison comparison)
        {

            // A missing inventory entry becomes a null definition, which the InventoryItem
            // overload treats as "interacted with nothing".
            var innerItem = item != null ? item.GetDefinition() : null;

            return ConditionUtils.EvaluateItem(in innerItem, in compareWith, comparison);
        }

        public static bool EvaluateCurrency(in Inventory.ItemData item, in Currency compareWith, ItemComparison comparison)
        {
            var innerItem = item != null ? item.GetDefinition() : null;
            return ConditionUtils.EvaluateCurrency(in innerItem, in compareWith, comparison);
        }

        public static bool EvaluateCurrency(in InventoryItem item, in Currency compareWith, ItemComparison comparison)
        {

            switch (comparison)
            {
                case ItemComparison.Interacted_Any_Item:
                    // Any item counts here only if its definition has a currency type.
                    return item != null && item.currencyType != null;
                case ItemComparison.Interacted_With:
                    // Matches on the item's currency type rather than the item itself, so
                    // different items of the same currency all pass.
                    return item != null && item.currencyType == compareWith;
                case ItemComparison.Interacted_Nothing:
                    return item == null;
            }

            return true;
        }

        public static bool EvaluateTag(in Inventory.ItemData item, in ItemTag compareWith, ItemComparison comparison)
        {

            var innerItem = item != null ? item.GetDefinition() : null;

            return ConditionUtils.EvaluateTag(in innerItem, in compareWith, comparison);
        }

        public static bool EvaluateTag(in InventoryItem item, in ItemTag compareWith, ItemComparison comparison)
        {

            switch (comparison)
            {
                case ItemComparison.Interacted_Any_Item:
                    return item != null;
                case ItemComparison.Interacted_With:
                    // Passes when HasTag reports the tag; Interacted_Any_Item above ignores the
                    // tag entirely.
                    return item != null && item.HasTag(compareWith);
                case ItemComparison.Interacted_Nothing:
                    return item == null;
            }

            return true;
        }

        /// <summary>
        /// In_Conversation and Not_In_Conversation check the given conversation; the Any modes
        /// ignore it and ask the dialog system about all conversations.
        /// </summary>
        public static bool EvaluateConversationState(in DialogActor actor, in Conversation conversation, ActorConversationComparison comparison)
        {

            switch (comparison)
            {
                case ActorConversationComparison.In_Any_Conversation:
                    return DialogSystemInternal.IsActorInConversation(actor);
                case ActorConversationComparison.Not_In_Any_Conversation:
                    return !DialogSystemInternal.IsActorInConversation(actor);
                case ActorConversationComparison.In_Conversation:
                    return DialogSystemInternal.IsActorInConversation(conversation, actor);
                case ActorConversationComparison.Not_In_Conversation:
                    return !DialogSystemInternal.IsActorInConversation(conversation, actor);
                default:
                    break;
            }

            // Unlike the other helpers, an unhandled mode fails here.
            return false;
        }

        public static bool EvaluatePlayerConversationState(in Conversation conversation, ActorConversationComparison comparison)
        {

            switch (comparison)
            {
                case ActorConversationComparison.In_Any_Conversation:
                    return DialogSystemInternal.IsPlayerInConversation();
                case ActorConversationComparison.Not_In_Any_Conversation:
                    return !DialogSystemInternal.IsPlayerInConversation();
                case ActorConversationComparison.In_Conversation:
                    // For a specific conversation, the answer comes from that conversation's own
                    // playerInConversation field instead of the dialog system lookup.
                    return conversation.playerInConversation;
                case ActorConversationComparison.Not_In_Conversation:
                    return !conversation.playerInConversation;
                default:
                    break;
            }

            return false;
        }
    }
}
