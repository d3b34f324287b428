/*
 * The contract through which a tree reports entered states, and clothing changes are reported, to
 * a binding.
 */
using UnityEngine;

namespace ObvoLin.Animation
{
    public interface IAnimationTreeBinding
    {
        void StateEntered(AnimationState state, TransitionData transition, bool instant);
        void ClothingWasApplied(DialogSystem.InventoryClothingSlot slot, DialogSystem.Clothing d, DialogSystem.ClothingSlotAction action);
    }
}
