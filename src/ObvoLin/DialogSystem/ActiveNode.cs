using System.Collections.Generic;
using ObvoLin.Audio;
using ObvoLin.TimeManagement;
using UnityEngine;

namespace ObvoLin.DialogSystem
{
    /// <summary>
    /// Runs one node of a branch in node-local time: its steps at their start times, its line and
    /// text while the conversation lets the actor be heard, and its choices at their display time.
    /// A new one is made each time a branch enters a node.
    /// </summary>
    public class ActiveNode : INodeController
    {
        private readonly ConversationController _controller;
        private readonly NodeBranch _branch;

        public ConversationNode node { get; private set; }
        public float nodeLocalTime { get; private set; }

        public bool waitingForChoices { get; private set; }
        public bool textDisplayStarted { get; private set; }
        public bool textFinished { get; private set; }
        public bool sequencesFinished { get; private set; }
        /// <summary>
        /// Whether this node put its choices on display.
        /// </summary>
        public bool choicesDisplayed { get; private set; }
        /// <summary>
        /// Set once the branch starts leaving the node; nothing of the node runs after that.
        /// </summary>
        public bool nodeLeft { get; private set; }

        /// <summary>
        /// The node's time has run out and its text and steps are done, so the branch may move on.
        /// </summary>
        public bool timelineFinished => nodeLocalTime >= _totalTime && textFinished && sequencesFinished;

        private float _totalTime;
        private float _startTime;
        private DialogSkipData _skipData;
        private bool _displayedSet;
        private bool _choicesAdded;
        private bool _choicesRemoved;
        private bool _disabled;

        private AudioManagerInternal.DialogAudioReference _audio;
        private bool _subtitleShown;
        private int _subtitleID;

        /// <summary>
        /// With the text shown for the whole node it ends with the node; a node with neither text
        /// nor line has its dialog over at zero.
        /// </summary>
        private float textEndTime
        {
            get
            {
                if (!node.hasText && !node.hasDialogReference)
                    return 0;

                return node.textDisplayForDurationOfNode ? _totalTime : node.textEndTime;
            }
        }

        public ActiveNode(ConversationController controller, NodeBranch branch, ConversationNode n)
        {
            _controller = controller;
            _branch = branch;
            node = n;
        }

        /// <summary>
        /// Readies the node's steps to start at localStartTime; a start past zero is a scrub.
        /// StartTimeline then runs the node up to that time.
        /// </summary>
        public void EnterNode(GameTimeContainer currentTime, float localStartTime, DialogSkipData skip)
        {
            _skipData = skip;
            _totalTime = node.CalculateNodeTotalTime();
            _startTime = localStartTime;
            nodeLocalTime = 0;

            // A node with neither text nor line has no text to wait for.
            textFinished = !node.hasText && !node.hasDialogReference;

            for (int i = 0; i < node.numSequences; i++)
            {
                node.Sequences[i].NodeEntered(node, this, _controller, localStartTime > 0, in currentTime);
            }

            ConversationEditorInterface.DisplayingNode(node.conversation, node.NodeID, true);
        }

        /// <summary>
        /// Runs the node from zero to its start time, so steps, text and choices due then start on
        /// the frame the node is entered; a start past zero scrubs to it.
        /// </summary>
        public void StartTimeline()
        {
            Advance(_startTime, _startTime > 0);
        }

        public void Update(float delta)
        {
            Advance(delta, false);
        }

        /// <summary>
        /// Moves the node forward to localTime as a scrub; an earlier time leaves it where it is.
        /// </summary>
        public void ScrubTo(float localTime)
        {
            if (localTime > nodeLocalTime)
            {
                Advance(localTime - nodeLocalTime, true);
            }
        }

        private void Advance(float delta, bool scrubbing)
        {
            float prevTime = nodeLocalTime;
            nodeLocalTime += delta;

            if (!_displayedSet && _controller.ShouldSetNodeDisplayed(node.Actor))
            {
                node.SetNodeDisplayed();
                _displayedSet = true;
            }

            UpdateText();
            UpdateChoices();

            bool allFinished = true;

            for (int i = 0; i < node.numSequences; i++)
            {
                // A step may move the branch to another node (SkipToNode), which ends this one.
                if (nodeLeft)
                    return;

                NodeSequence s = node.Sequences[i];
                s.Update(nodeLocalTime, prevTime, delta, scrubbing, _controller);
                allFinished &= s.isFinished;
            }

            sequencesFinished = allFinished;
        }

        private void UpdateText()
        {
            if (textFinished || nodeLeft)
                return;

            if (!textDisplayStarted)
            {
                if (nodeLocalTime < node.textStartTime)
                    return;

                // Entered past the end of the line: it is not played at all.
                if (nodeLocalTime >= textEndTime)
                {
                    textFinished = true;
                    return;
                }

                StartText(nodeLocalTime - node.textStartTime);
            }

            if (nodeLocalTime >= textEndTime)
            {
                FinishText(false);
            }
        }

        /// <summary>
        /// Plays the node's line from offset seconds into it, then shows or mutes it as the
        /// conversation says.
        /// </summary>
        private void StartText(float offset)
        {
            textDisplayStarted = true;

            DialogActor actor = node.Actor;

            if (node.hasDialogReference && actor)
            {
                DialogAudioOverrideData audioOverride = _controller.GetAudioOverrideData(actor);

                _audio = actor.PlayDialog(new AudioManagerInternal.DialogPlayData()
                {
                    Reference = node.DialogReference,
                    SpeakerType = audioOverride.SpeakerOverride,
                    SpeakerTypeInt = -1,
                    is2d = node.is2D,
                    Volume = audioOverride.VolumeOverride,
                    TimeIndependant = node.alwaysUpdate,
                    StartTime = offset
                });
            }

            RefreshAudible();
        }

        private void FinishText(bool skipped)
        {
            textFinished = true;

            HideSubtitle(skipped);

            if (skipped && _audio != null)
            {
                _audio.StopDialog();
            }

            _audio = null;
        }

        /// <summary>
        /// While its line plays, the actor is heard and its text shown only when the conversation
        /// says its subtitle should show and the node's dialogue is not disabled.
        /// </summary>
        public void RefreshAudible()
        {
            if (!textDisplayStarted || textFinished)
                return;

            bool audible = !_disabled && _controller.ShouldDisplaySubtitle(node.Actor);

            if (_audio != null)
            {
                _audio.Mute(!audible);
            }

            if (audible && !_subtitleShown && node.hasText)
            {
                ShowSubtitle();
            }
            else if (!audible && _subtitleShown)
            {
                HideSubtitle(false);
            }
        }

        private void ShowSubtitle()
        {
            DialogActor actor = node.Actor;

            _subtitleID = DialogSystemInternal.DisplaySubtitle(new Subtitle()
            {
                SubtitleType = node.subtitleType,
                Localized = false,
                Text = node.dialogText,
                AudioReference = _audio,
                Priority = actor.subtitlePriority,
                DisplayDuration = textEndTime - node.textStartTime,
                Actor = actor,
                ClampToScreen = node.conversation.playerInConversation || actor.isPlayer,
                OverrideColors = node.overrideSubtitleColors,
                Controller = _controller,
                SkipData = _skipData
            });

            _subtitleShown = true;
        }

        private void HideSubtitle(bool skipped)
        {
            if (!_subtitleShown)
                return;

            DialogSystemInternal.HideSubtitle(_subtitleID, skipped);
            _subtitleShown = false;
        }

        public void DisableAllSubtitlesAndDialogue()
        {
            _disabled = true;
            RefreshAudible();
        }

        public void RebindAllSubtitlesAndDialogue()
        {
            _disabled = false;
            RefreshAudible();
        }

        /// <summary>
        /// Adds and removes choices when their times come. When both come in the same frame they
        /// happen in the order of their times, so a removal set before the display clears older
        /// choices first.
        /// </summary>
        private void UpdateChoices()
        {
            if (nodeLeft)
                return;

            float addTime = GetChoiceTime(node.choiceDisplayStyle, node.choiceDisplayStartTime);
            float removeTime = GetChoiceTime(node.choiceRemoveStyle, node.removeChoiceTime);

            bool addDue = node.hasChoices && !_choicesAdded && nodeLocalTime >= addTime;
            bool removeDue = node.removeChoices && !_choicesRemoved && nodeLocalTime >= removeTime;

            if (addDue && removeDue && removeTime < addTime)
            {
                RemoveChoices();
                AddChoices();
                return;
            }

            if (addDue)
                AddChoices();

            if (removeDue)
                RemoveChoices();
        }

        /// <summary>
        /// Node_End is the node's end; After_Dialog is time seconds after its text ends; Node_Start
        /// is time seconds after it starts. No time is later than the node's end.
        /// </summary>
        private float GetChoiceTime(ChoiceDisplayStyle style, float time)
        {
            float t;

            if (style == ChoiceDisplayStyle.After_Dialog)
                t = textEndTime + time;
            else if (style == ChoiceDisplayStyle.Node_Start)
                t = time;
            else
                t = _totalTime;

            return Mathf.Min(t, _totalTime);
        }

        /// <summary>
        /// Offers the node's choices as the controller's GetChoices finds them. A node without a
        /// valid preset shows none; an empty list is only shown when the node forces its choices.
        /// </summary>
        private void AddChoices()
        {
            _choicesAdded = true;

            if (!node.conversation.IsChoiceSettingPresetValid(node.choicePreset))
                return;

            List<RuntimeDialogChoice> choices = _controller.GetChoices(node);

            if (choices.Count == 0 && !node.forceChoiceDisplay)
                return;

            _controller.SetChoicesToDisplay(choices, node.choiceSelectionBehaviour == ChoiceSelectionBehaviour.To_Point, node.choicePreset);
            _controller.DisplayChoices(node.NodeID, _branch.branchID);
            choicesDisplayed = true;
        }

        private void RemoveChoices()
        {
            _choicesRemoved = true;
            _controller.HideChoices(true);
        }

        public void WaitForChoices()
        {
            waitingForChoices = true;
        }

        public void StopWaitingForChoices()
        {
            waitingForChoices = false;
        }

        /// <summary>
        /// Skips the node's steps (see NodeSequence.NodeSkipped) and cuts its line. Marks the node
        /// left first, so a step that moves the branch during the skip is not undone.
        /// </summary>
        public void Skip(SkipTypeInternal t)
        {
            nodeLeft = true;

            for (int i = 0; i < node.numSequences; i++)
            {
                node.Sequences[i].NodeSkipped(node, _controller, t);
            }

            if (!textFinished)
            {
                FinishText(true);
            }
        }

        /// <summary>
        /// Called by the controller when the branch leaves the node; a line still playing is cut.
        /// </summary>
        public void FinishNode()
        {
            nodeLeft = true;
            waitingForChoices = false;

            if (!textFinished)
            {
                FinishText(true);
            }

            ConversationEditorInterface.DisplayingNode(node.conversation, node.NodeID, false);
        }
    }
}
