/*
 * Zero-length node that stops running conversations through the dialog system, optionally sparing
 * one and optionally doing it silently. Starting, scrubbing past, fast-forward skips before start
 * and TriggerInstant all call StopConvo.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace ObvoLin.DialogSystem
{
    [Serializable, DialogMenuItem("General/Stop All Conversations"), DialogNameItem("Stop All Conversations")]
    public class StopAllConversations : NodeSequence
    {
        public Conversation ExeptionConvo;
        public bool Silently = false;

        public override string displayInfo =>  $"Except: {((ExeptionConvo) ? ExeptionConvo.name : "unset")} - Silently: {Silently}";
        public override float length => 0;
        

        protected override void OnStart(ISequenceController controller, float nodeLocalTime)
        {
            StopConvo();
            isFinished = true;
        }

        private void StopConvo()
        {
            // With no exception set, the plain stop-all call is used; otherwise the except variant
            // keeps ExeptionConvo running.
            if (ExeptionConvo == null) DialogSystemInternal.StopAllConversations(Silently);
            else DialogSystemInternal.StopAllConversationsExcept(ExeptionConvo, Silently);
        }

        protected override void OnNodeSkipped(ISequenceNode owner, ISequenceController controller)
        {
            if (!started && skipType == SkipTypeInternal.FastForward)
            {
                StopConvo();
            }
        }

        /// <summary>
        /// Scrubbing past also stops the conversations, so their state matches a timeline moved
        /// beyond this node.
        /// </summary>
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

            if (copyFrom is StopAllConversations)
            {
                var other = copyFrom as StopAllConversations;
                ExeptionConvo = other.ExeptionConvo;
                Silently = other.Silently;
            }
        }
    }
}
