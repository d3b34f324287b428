/*
 * Removes a participant from the conversation through the controller. This happens when the step
 * starts, when the node is scrubbed past with scrub triggering on, or when a fast-forward skip
 * lands before the step started. The participant is passed on as-is, whether or not it is set, and
 * the step finishes in the frame it starts.
 */
using System;
using UnityEngine;



namespace ObvoLin.DialogSystem
{
    [Serializable]
    [DialogMenuItem("General/Remove Participant")]
    [DialogNameItem("Remove Participant")]
    public class RemoveParticipant : NodeSequence
    {
        public DialogActor Participant;

        public override string displayTitle => "Remove Participant: ";

        public override string displayInfo
        {
            get
            {
                return $"{(Participant ? Participant.name : "Unset")}";
            }
        }
        public override float length
        {
            get
            {
                return 0;
            }
        }

        protected override void OnStart(ISequenceController controller, float nodeLocalTime)
        {
            controller.LeaveConversation(Participant);
            isFinished = true;
        }

        protected override void OnNodeSkipped(ISequenceNode owner, ISequenceController controller)
        {
            // Limited to unstarted steps so that a participant already removed by OnStart is not
            // removed again.
            if (!started && skipType == ObvoLin.Skipping.SkipTypeInternal.FastForward)
            {
                controller.LeaveConversation(Participant);
            }
        }

        /// <summary>
        /// The base only calls this when triggerOnScrubbed is set; it does not check started.
        /// </summary>
        protected override void OnNodeScrubbedPast(ISequenceNode owner, ISequenceController controller)
        {
            controller.LeaveConversation(Participant);
        }

        protected override void OnCopyValues(NodeSequence copyFrom)
        {
            if(copyFrom is RemoveParticipant)
            {
                var other = copyFrom as RemoveParticipant;
                Participant = other.Participant;
            }
        }
    }
}
