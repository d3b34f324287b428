/*
 * Dialog condition comparing whether an actor is present, as reported by the evaluating
 * conversation's controller, with the expected IsPresent value.
 */
using UnityEngine;

namespace ObvoLin.DialogSystem
{
    [DialogMenuItem("General/IsActorPresent")]
    [DialogNameItem("Is Actor Present")]
    public class IsActorPresent : Condition
    {
        public DialogActor Actor = null;
        public bool IsPresent;

        public override bool Evaluate(int nodeID, in ConditionEvaluationData data)
        {
            // An unset actor makes the condition pass whichever value IsPresent has.
            if (!Actor) return true;
            // Comparing with IsPresent covers both directions: present with IsPresent false fails,
            // and absent with IsPresent false passes.
            return data.controller.IsActorPresent(Actor) == IsPresent;
        }

        public override string GetConditionDescription()
        {
            if (IsPresent)
            {
                return string.Format("Actor {0} is present ", Actor ? Actor.name : "unset");
            }

            return string.Format("Actor {0} is not present ", Actor ? Actor.name : "unset");
        }

        protected override void OnCopyValues(Condition copyFrom)
        {
            if (copyFrom is IsActorPresent)
            {
                var isActorPresentCondition = copyFrom as IsActorPresent;
                this.Actor = isActorPresentCondition.Actor;
                this.IsPresent = isActorPresentCondition.IsPresent;
            }
        }
    }
}
