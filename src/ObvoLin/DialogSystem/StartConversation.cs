/*
 * Zero-length node that starts a conversation through the dialog system with a given entry, start
 * mode, branch and priority. OnStart, scrubbing past, fast-forward skipping before start and
 * TriggerInstant all call StartConvo. The conversation therefore starts however playback reaches
 * or passes this node.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace ObvoLin.DialogSystem
{
    [Serializable, DialogMenuItem("General/Start Conversation"), DialogNameItem("Start Conversation")]
    public class StartConversation : NodeSequence
    {
        public Conversation Convo;
        public int EntryID;
        public int Priority;
        public string Branch;
        public Conversation.StartType Mode;

        public override string displayTitle => "Start Conversation: ";

        public override string displayInfo =>  $"{((Convo) ? Convo.name : "unset")} - {EntryID}";
        public override float length => 0;
        

        protected override void OnStart(ISequenceController controller, float nodeLocalTime)
        {
            // When the start is reached by a scrub, sequence time is passed as the start offset;
            // otherwise the offset is 0.
            StartConvo((_nodeScrubbed) ? sequenceCurrentTime : 0);
            isFinished = true;
        }

        private void StartConvo(float startTime)
        {
            // While scrubbing this frame, timing comes from the sequence start; otherwise it comes
            // from the dialog system's current time container.
            DialogSystemInternal.StartConversation(Convo, null, Mode, 
                    (_scrubbingThisFrame) ? sequenceStart : DialogSystemInternal.currentTimeContainer, startTime, 
                    EntryID, default, false, Branch, Priority);
        }

        protected override void OnNodeSkipped(ISequenceNode owner, ISequenceController controller)
        {
            if (!started && skipType == SkipTypeInternal.FastForward)
            {
                StartConvo(0.0f);
            }
        }

        /// <summary>
        /// Scrubbing past still starts the conversation, from offset 0.
        /// </summary>
        protected override void OnNodeScrubbedPast(ISequenceNode owner, ISequenceController controller)
        {
            StartConvo(0);
            isFinished = true;
        }

        public override void TriggerInstant()
        {
            StartConvo(0);
        }

        protected override void OnCopyValues(NodeSequence copyFrom)
        {

            if (copyFrom is StartConversation)
            {
                var other = copyFrom as StartConversation;
                Convo = other.Convo;
                EntryID = other.EntryID;
                Priority = other.Priority;
                Branch = other.Branch;
            }
        }
    }
}
