/*
 * Timed node that polls a condition tree on each update and starts a conversation once the result
 * matches the chosen comparison. OnNodeEntered keeps the controller only when it is a
 * ConversationController, and that reference is what the condition evaluation receives. The node
 * ends either on its first trigger or when sequence time reaches Duration. With Duration 0, the
 * first update checks the condition once and then finishes the node.
 */
using System;
using UnityEngine;
using static ObvoLin.DialogSystem.ConditionUtils;

namespace ObvoLin.DialogSystem
{
    [Serializable, DialogMenuItem("General/Conditional Start Conversation"), DialogNameItem("Conditional Start Conversation")]
    public class ConditionalStartConversation : NodeSequence
    {
        public ConditionTree Conditions;
        public Conversation Convo;
        public int EntryID;
        public int Priority;
        public string Branch;
        public Conversation.StartType Mode;
        /// <summary>
        /// Set when the conversation starts, so a later update in the same run cannot start it
        /// again. OnStart clears it at the beginning of each run.
        /// </summary>
        private bool _everTriggered;
        public ConditionUtils.BoolComparison Comparison;
        
        /// <summary>
        /// How long, in sequence time, the node keeps polling; it also serves as the node's length.
        /// Min(0) keeps the inspector value from going negative.
        /// </summary>
        [Min(0)] public float Duration = 0;

        private ConversationController _controller;
        
        public override string displayTitle => string.Format($"Conditional Start Conversation: ", Array.Empty<object>());

        public override string displayInfo =>  $"{((Convo) ? Convo.name : "unset")} - {EntryID}";
        public override float length => Duration;
        

        protected override void OnNodeEntered(ISequenceNode owner, ISequenceController controller)
        {
            if(controller is ConversationController) _controller = controller as ConversationController;
            else _controller = null;
        }

        protected override void OnStart(ISequenceController controller, float nodeLocalTime)
        {
            _everTriggered = false;
            // When a scrub lands at or past the end of the window, the node finishes without
            // evaluating anything, so no conversation starts.
            if (_nodeScrubbed && sequenceCurrentTime >= length)
            {
                isFinished = true;
            }
        }

        protected override void OnUpdate(float nodeLocalTime, float prevTime, ISequenceController controller)
        {
            if (isFinished) return;

            if (!_everTriggered)
            {
                // Comparison decides which result counts as a trigger; the check repeats each
                // update until it fires.
                bool result = Conditions.Evaluate(owner.nodeID, _controller);

                if (EvaluateBool(in result, Comparison))
                {
                    _everTriggered = true;
                    isFinished = true;
                    StartConvo(0);
                }
            }
            
            // Closes the polling window even if the condition never matched. For example, with
            // Duration 2, the node finishes here once sequence time reaches 2.0.
            if (sequenceCurrentTime >= length) isFinished = true;
        }

        private void StartConvo(float startTime)
        {
            // While scrubbing this frame, the conversation is timed from the sequence start;
            // otherwise it is timed from the dialog system's current time container. It always
            // starts at local offset 0 with the node's entry, mode, branch and priority.
            DialogSystemInternal.StartConversation(Convo, null, Mode,
                (_scrubbingThisFrame) ? sequenceStart : DialogSystemInternal.currentTimeContainer, startTime,
                      EntryID, default, false, Branch, Priority);
        }

        protected override void OnNodeSkipped(ISequenceNode owner, ISequenceController controller)
        {
        }

        protected override void OnNodeScrubbedPast(ISequenceNode owner, ISequenceController controller)
        {
        }

        /// <summary>
        /// Starts the conversation directly, without evaluating Conditions or checking
        /// _everTriggered.
        /// </summary>
        public override void TriggerInstant()
        {
            StartConvo(0.0f);
        }

        protected override void OnValidate()
        {
            base.OnValidate();
            Conditions.Validate(null);
        }

        protected override void OnCopyValues(NodeSequence copyFrom)
        {
            if (copyFrom is ConditionalStartConversation)
            {
                var csc = copyFrom as ConditionalStartConversation;
                Convo = csc.Convo;
                EntryID = csc.EntryID;
                Priority = csc.Priority;
                Branch = csc.Branch;
                Duration = csc.Duration;
                Comparison = csc.Comparison;
            }
        }
    }
}
