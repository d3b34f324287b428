/*
 * Zero-length node that either adds a conversation, with an entry ID and priority, to the dialog
 * system's queue or removes it, depending on the Queue flag. Starting, scrubbing past,
 * fast-forward skipping before start and TriggerInstant all call StartConvo. As a result, the
 * queue ends in the same state however playback reaches or passes the node.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace ObvoLin.DialogSystem
{
    [Serializable, DialogMenuItem("General/Queue Conversation"), DialogNameItem("Queue Conversation")]
    public class QueueConversation : NodeSequence
    {
        public Conversation Convo;
        public int EntryID;
        public int ConversationPriority;
        /// <summary>
        /// True queues Convo; false unqueues it, and EntryID and ConversationPriority then play no
        /// part.
        /// </summary>
        public bool Queue;

        public override string displayInfo =>  $"{((Queue) ? "Queue" : "Unqueue")} {((Convo) ? Convo.name : "unset")} - {EntryID}";
        public override float length => 0;
        
        

        protected override void OnStart(ISequenceController controller, float nodeLocalTime)
        {
            StartConvo((_nodeScrubbed) ? sequenceCurrentTime : 0);
            isFinished = true;
        }
        
        private void StartConvo(float startTime)
        {
            // Queuing builds a QueuedConversationData from the node's fields; unqueuing needs only
            // the conversation.
            if (Queue) DialogSystemInternal.QueueConversation(new QueuedConversationData() { Conversation = Convo, Entry = EntryID, Priority = ConversationPriority});
            else DialogSystemInternal.UnqueueConversation(Convo);
        }

        protected override void OnNodeSkipped(ISequenceNode owner, ISequenceController controller)
        {
            if (!started && skipType == SkipTypeInternal.FastForward)
            {
                StartConvo(0.0f);
            }
        }

        /// <summary>
        /// Scrubbing past also applies the queue change, so the queue matches a timeline scrubbed
        /// beyond this node.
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

            if (copyFrom is QueueConversation)
            {
                var other = copyFrom as QueueConversation;
                Convo = other.Convo;
                EntryID = other.EntryID;
                Queue = other.Queue;
                ConversationPriority = other.ConversationPriority;
            }
        }
    }
}
