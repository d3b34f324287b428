/*
 * Drives an actor's lip animation from lipsync data for the data's length. OnStart records the
 * duration and starts the lipsync. Each update samples the animation at the time since the step's
 * start. At or past the duration it samples the last frame and finishes, and a skip of the running
 * step also jumps to the last frame.
 */
using System;
using ObvoLin.Lipsync;
using UnityEngine;

namespace ObvoLin.DialogSystem
{
    [Serializable]
    [DialogMenuItem("Audio/Play Lipsync")]
    [DialogNameItem("Play Lipsync")]
    public class PlayLipsync : NodeSequence
    {
        public DialogActor Actor;
        public LipsyncedAudio Data;
        /// <summary>
        /// Captured in OnStart from length, so it holds the duration the data had when playback
        /// began.
        /// </summary>
        private float _duration;

        public override string displayTitle => "Play Lipsync: ";

        public override string displayInfo
        {
            get
            {
                return $"{(Data != null ?  Data.name : "Unset")} {(Data != null ? Data.length : 0)}";
            }
        }
        public override float length
        {
            get
            {
                if (Data)
                    return Data.length;
                return 0;
            }
        }

        protected override void OnStart(ISequenceController controller, float nodeLocalTime)
        {
            if (!Actor || !Data)
            {
                isFinished = true;
                return;
            }

            _duration = length;
            Actor.StartLipsync(Data);
        }

        protected override void OnSequenceSkipped(ISequenceNode owner, ISequenceController controller)
        {
            // Runs only for an active step, and OnStart leaves a step active only when both actor
            // and data are set.
            Actor.SampleLastFrame(Data);
        }

        protected override void OnUpdate(float nodeLocalTime,float prevTime, ISequenceController controller)
        {
            // Also called right after an OnStart that finished the step for want of an actor or data.
            if (isFinished) return;

            // Measured from the step's start. For example, a start of 2 and a node time of 3.2
            // sample at 1.2.
            float time = nodeLocalTime - _sequenceStartTime;

            Actor.SampleLipsync(Data, time);

            if (time >= _duration)
            {
                Actor.SampleLastFrame(Data);
                isFinished = true;
            }
        }

        protected override void OnCopyValues(NodeSequence copyFrom)
        {
            if(copyFrom is PlayLipsync)
            {
                var other = copyFrom as PlayLipsync;
                Actor = other.Actor;
                Data = other.Data;
            }
        }
    }
}
