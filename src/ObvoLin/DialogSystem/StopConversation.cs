/*
 * Zero-length node that stops one conversation by looking up its controller and calling Stop with
 * the Instant flag. Every path reaches StopConvo: start, scrubbing past, a fast-forward skip
 * before start and TriggerInstant.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace ObvoLin.DialogSystem
{
    [Serializable, DialogMenuItem("General/Stop Conversation"), DialogNameItem("Stop Conversation")]
    public class StopConversation : NodeSequence
    {
        public Conversation Convo;
        public bool Instant;
        public override string displayTitle => "Stop Conversation: ";

        public override string displayInfo =>  $"{((Convo) ? Convo.name : "unset")} - Instant: {Instant}";
        public override float length => 0;
        

        protected override void OnStart(ISequenceController controller, float nodeLocalTime)
        {
            StopConvo();
            isFinished = true;
        }

        private void StopConvo()
        {
            ConversationController controller = DialogSystemInternal.GetConversationController(Convo);
            
            // With no controller, or one that has already finished, nothing is stopped, so a
            // second call has no further effect.
            if (controller != null)
            {
                if(!controller.IsFinished)
                    controller.Stop(Instant);
            }
        }

        protected override void OnNodeSkipped(ISequenceNode owner, ISequenceController controller)
        {
            if (!started && skipType == SkipTypeInternal.FastForward)
            {
                StopConvo();
            }
        }

        protected override void OnNodeScrubbedPast(ISequenceNode owner, ISequenceController controller)
        {
            StopConvo();
            isFinished = true;
        }

        public override void TriggerInstant()
        {
            StopConvo();
        }

        protected override void OnCopyValues(NodeSequence copyFrom)
        {

            if (copyFrom is StopConversation)
            {
                var other = copyFrom as StopConversation;
                Convo = other.Convo;
                Instant = other.Instant;
            }
        }
    }
}
