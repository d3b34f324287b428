/*
 * Dialog condition asking the actor's animation tree whether a piece of clothing is worn, and
 * comparing the answer with IsWearing.
 */
using UnityEngine;

namespace ObvoLin.DialogSystem
{
    [DialogMenuItem("Inventory/Is Wearing Clothing")]
    [DialogNameItem("Is Wearing Clothing")]
    public class IsWearingClothing : Condition
    {
        public DialogActor Actor = null;
        public bool IsWearing = true;
        public Clothing Item = null;

        override public bool Evaluate(int nodeID, in ConditionEvaluationData data)
        {
            // A missing actor, clothing item or animation tree fails even when IsWearing is false,
            // so "not wearing" cannot pass without them.
            if (!Actor || !Item) return false;
            if (!Actor.animationTree) return false;

            // For example, not wearing the item with IsWearing false gives false == false, which
            // passes.
            return Actor.animationTree.IsWearingClothing(Item) == IsWearing;
        }

        public override string GetConditionDescription()
        {
            if (!Actor || !Item) return "Invalid";
            return string.Format(IsWearing ? "{0} is wearing {1}" : "{0} is not wearing {1}", Actor ? Actor.name : "unset", Item ? Item.name : "unset");
        }

        protected override void OnCopyValues(Condition copyFrom)
        {
            if (copyFrom is IsWearingClothing)
            {
                var other = copyFrom as IsWearingClothing;
                Actor = other.Actor;
                Item = other.Item;
                IsWearing = other.IsWearing;
            }
        }
    }
}
