/*
 * Dialog condition that passes when the AnimationTree's check for State matches InState, so
 * InState false passes while the tree is outside that state.
 */
using ObvoLin.Animation;
using UnityEngine;

namespace ObvoLin.DialogSystem
{
    [DialogMenuItem("Animation/AnimationTree In State")]
    [DialogNameItem("AnimationTree In State")]
    public class AnimationTreeState : Condition
    {
        public AnimationTree Tree;
        
        [TreeStateProperty("Tree")]
        public int State;

        public bool InState;
        
        public override bool Evaluate(int nodeID, in ConditionEvaluationData data)
        {
            return Tree.IsInState(State) == InState;
        }

        public override string GetConditionDescription()
        {
            // Tree is checked before the state is named, so a missing tree shows "unset" for both
            // parts instead of reading through a null tree.
            return string.Format("AnimationTree {0} is {1} in {2}.", Tree?Tree.name:"unset", InState ? "in" : "not in", Tree?Tree.GetStateName(State):"unset");
        }
        
        protected override void OnCopyValues(Condition copyFrom)
        {
            if (copyFrom is AnimationTreeState)
            {
                var c = copyFrom as AnimationTreeState;
                Tree = c.Tree;
                State = c.State;
                InState = c.InState;
            }
        }
    }
}
