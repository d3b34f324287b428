/*
 * Plays an actor's voiced dialog clip and can show a subtitle with it. OnStart asks the actor to
 * play the clip, resuming partway if the node was entered by scrubbing, and then shows a subtitle
 * tied to the returned audio handle. OnUpdate finishes the step once that handle is gone or
 * reports finished, and OnFinished hides the subtitle. Skipping a running step stops the audio and
 * hides the subtitle. The step's length comes from the dialog reference, so timelines and chained
 * steps use the clip's duration.
 */
using System;
using ObvoLin.Audio;
using ObvoLin.Localization;
using UnityEngine;

namespace ObvoLin.DialogSystem
{
    [Serializable]
    [DialogMenuItem("Audio/Play Dialog")]
    [DialogNameItem("Play Dialog")]
    public class PlayDialog : NodeSequence
    {
        [NonSerialized]
        private AudioManagerInternal.DialogAudioReference m_audio;
        public DialogActor Actor;
        public DialogReference Dialog;
        public bool ForceSubtitleFromDialogReference = false;
        public SubtitleType SubtitleType = SubtitleType.ActorSubtitle;
        public LocalizedTextObject Text;

        public override string displayTitle => "Play Dialog: ";

        public override string displayInfo
        {
            get
            {
                return $"{(Dialog != null ? Dialog.name : "Unset")}";
            }
        }

        public override float length
        {
            get
            {
                return Dialog != null ? Dialog.length : 0;
            }
        }
        public override bool hasAudioClip => true;
        public override string audioPath => Dialog ? Dialog.GetAudioClipPath() : "";

        public override bool IsUsingDialogReference(DialogReference d)
        {
            return Dialog == d;
        }

        [NonSerialized]
        private int _subtitleID;
        protected override void OnStart(ISequenceController controller, float nodeLocalTime)
        {
            // With no actor or dialog the step ends without playing. The OnUpdate that follows
            // also sees no audio handle.
            if (!Actor || !Dialog)
            {
                isFinished = true;
                return;
            }

            float time = 0;

            // Only a node entered by scrubbing can start partway. For example, with a start of 1
            // and a length of 3, a node time of 2.5 plays from 1.5, while a node time of 4 plays
            // nothing.
            if (_nodeScrubbed)
            {
                if (nodeLocalTime >= startTime + length)
                {
                    isFinished = true;
                    return;
                }

                if (nodeLocalTime > startTime)
                    time = sequenceCurrentTime;
            }

            m_audio = Actor.PlayDialog(new AudioManagerInternal.DialogPlayData()
            {
                Reference = this.Dialog,
                SpeakerType = null,
                SpeakerTypeInt = -1,
                is2d = true,
                Volume = 1,
                TimeIndependant = owner.alwaysUpdate,
                StartTime = time
            });
            // No subtitle is shown when the text it would show is empty; _subtitleID then keeps its
            // previous value.
            if (ForceSubtitleFromDialogReference ? Dialog.hasSubtitle : Text.hasText)
            {
                _subtitleID = DialogSystemInternal.DisplaySubtitle(new Subtitle()
                {
                    SubtitleType = SubtitleType,
                    Localized = false,
                    Text = ForceSubtitleFromDialogReference ? Dialog.Subtitle.text : Text.text,
                    AudioReference = m_audio,
                    Priority = Actor ? Actor.subtitlePriority : 0,
                    DisplayDuration = length,
                    Actor = Actor,
                    ClampToScreen = owner.conversation ? owner.conversation.playerInConversation || Actor.isPlayer : true,
                });
            }
        }

        protected override void OnSequenceSkipped(ISequenceNode owner, ISequenceController controller)
        {
            // The subtitle is hidden only inside this check, so it is hidden only when an audio
            // handle exists.
            if (m_audio != null)
            {
                m_audio.StopDialog();
                m_audio = null;
                if (_subtitleID > 0)
                {
                    DialogSystemInternal.HideSubtitle(_subtitleID, false);
                }
            }
        }
        protected override void OnUpdate(float nodeLocalTime,float prevTime, ISequenceController controller)
        {
            // Setting isFinished here makes the base Update call OnFinished, which hides the
            // subtitle.
            if (m_audio == null || m_audio.isFinished)
            {
                isFinished = true;
                m_audio = null;
            }
        }

        protected override void OnFinished(ISequenceController controller)
        {
            if(_subtitleID > 0)
            {
                DialogSystemInternal.HideSubtitle(_subtitleID, false);
            }
        }

        /// <summary>
        /// MissingAudio means no dialog is set and MissingLoc means the text has no localized text.
        /// Any other error type reports true.
        /// </summary>
        public override bool SequenceHasError(NodeErrorType e)
        {
            if (e == NodeErrorType.MissingAudio)
            {
                return Dialog == null;
            }else if( e == NodeErrorType.MissingLoc)
            {
                return !Text.hasLocalizedText;
            }

            return true;
        }

        protected override void OnCopyValues(NodeSequence copyFrom)
        {
            if(copyFrom is PlayDialog)
            {
                var other = copyFrom as PlayDialog;
                Actor = other.Actor;
                Dialog = other.Dialog;
                ForceSubtitleFromDialogReference = other.ForceSubtitleFromDialogReference;
                SubtitleType = other.SubtitleType;
                // Text goes through its Copy method; the other fields are assigned directly.
                Text = other.Text.Copy();
            }
        }
    }
}
