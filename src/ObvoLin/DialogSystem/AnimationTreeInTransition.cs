/*
 * Dialog condition that passes when an AnimationTree's transition status matches the InTransition
 * flag, optionally narrowed to particular states.
 */
using ObvoLin.Animation;
using UnityEngine;

namespace ObvoLin.DialogSystem
{
    [DialogMenuItem("Animation/AnimationTree In Transition")]
    [DialogNameItem("AnimationTree In Transition")]
    public class AnimationTreeInTransition : Condition
    {
        public AnimationTree Tree;

        [TreeStateProperty("Tree")]
        public int FromState;

        [TreeStateProperty("Tree")]
        public int ToState;

        public bool InTransition;

        public override bool Evaluate(int nodeID, in ConditionEvaluationData data)
        {
            // A negative state index means no state is set, so the most specific query is chosen.
            // Both states set checks that pair, only ToState checks transitions into it, and
            // neither checks any transition. With FromState -1 and ToState 3 it asks
            // IsInTransition(3), and InTransition false inverts the answer.
            if (FromState >= 0)
                return Tree.IsInTransition(FromState, ToState) == InTransition;
            else if (ToState >= 0)
                return Tree.IsInTransition(ToState) == InTransition;
            else
                return Tree.IsInTransition() == InTransition;
        }

        public override string GetConditionDescription()
        {
            return string.Format("AnimationTree {0} is {1} transition.", Tree?Tree.name:"unset", InTransition?"in":"not in");
        }
        
        /// <summary>
        /// Copies only from another AnimationTreeInTransition; any other source leaves these fields
        /// as they are.
        /// </summary>
        protected override void OnCopyValues(Condition copyFrom)
        {
            if (copyFrom is AnimationTreeInTransition)
            {
                var c = copyFrom as AnimationTreeInTransition;
                Tree = c.Tree;
                FromState = c.FromState;
                ToState = c.ToState;
                InTransition = c.InTransition;
            }
        }
    }
}
