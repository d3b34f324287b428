/*
 * Waits a fixed or random number of seconds and then finishes. The wait is chosen each time the
 * node is entered, and each update adds the frame's elapsed node time until that wait is reached.
 * A skip jumps straight to the end.
 */
using System;
using UnityEngine;

namespace ObvoLin.DialogSystem
{
    [Serializable]
    [DialogMenuItem("General/Delay")]
    [DialogNameItem("Delay")]
    public class General_DelaySequence : NodeSequence
    {
        public enum Mode
        {
            Normal,
            Random
        }

        public Mode DelayMode = Mode.Normal;
        [Min(0)]
        public float Delay = 0;
        [Min(0)]
        public float DelayMax = 0;

        [NonSerialized]
        float _delay;

        public override string displayTitle => "Delay: ";

        public override string displayInfo
        {
            get
            {
                if (DelayMode == Mode.Normal)
                    return $"{Delay} seconds";

                return $"Between {Delay} and {DelayMax} seconds";
            }
        }
        public override float length
        {
            get
            {
                // In random mode the timeline length is the upper bound DelayMax, the longest
                // possible wait.
                return DelayMode == Mode.Normal ? Delay : DelayMax;
            }
        }

        float m_time = 0;
        protected override void OnNodeEntered(ISequenceNode owner, ISequenceController controller)
        {
            m_time = 0;
            if (DelayMode == Mode.Random)
            {
                _delay = UnityEngine.Random.Range(Delay, DelayMax);
            }
            else
            {
                _delay = Delay;
            }
        }

        protected override void OnStart(ISequenceController controller, float nodeLocalTime)
        {
            
        }

        protected override void OnUpdate(float nodeLocalTime,float prevTime, ISequenceController controller)
        {
            // Accumulates node-local time differences. For example, a previous time of 1.0 and a
            // current time of 1.25 adds 0.25.
            m_time += nodeLocalTime - prevTime;

            // A delay of 0 finishes on the first OnUpdate, which the base Start calls right after
            // OnStart.
            if (m_time >= _delay)
            {
                isFinished = true;
            }
        }

        protected override void OnNodeSkipped(ISequenceNode owner, ISequenceController controller)
        {
            // Jumps the counter to the chosen delay so the step counts as fully waited.
            m_time = _delay;
            isFinished = true;
        }

        protected override void OnCopyValues(NodeSequence copyFrom)
        {
            if (copyFrom is General_DelaySequence)
            {
                var other = copyFrom as General_DelaySequence;
                Delay = other.Delay;
                DelayMax = other.DelayMax;
                DelayMode = other.DelayMode;
            }
        }
    }
}
