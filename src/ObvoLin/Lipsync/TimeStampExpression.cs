/*
 * Serializable record of an expression event at a frame, holding mood, mouth set, pupil size and
 * blend settings; Copy returns a new instance with every field duplicated.
 */
using UnityEngine;

namespace ObvoLin.Lipsync
{
    [System.Serializable]
    public class TimeStampExpression
    {
        public int Frame;

        [MoodDefinition]
        public int ExpressionID = 0;  
        public int Length = 0;
        public bool SetInstant = true;
        public float PupilSize = 1.0f;
        public float MixDuration = 0.0f;
        [MouthDefinition]
        public int MouthSet = 0;
        public bool BlockBlinking = false;

        /// <summary>
        /// Each field is listed by hand here, so a field added later but left out would revert to
        /// its default in copies.
        /// </summary>
        public TimeStampExpression Copy() => new TimeStampExpression
        {
            ExpressionID = ExpressionID,
            Frame = Frame,
            Length = Length,
            SetInstant = SetInstant,
            PupilSize = PupilSize,
            MixDuration = MixDuration,
            MouthSet = MouthSet,
            BlockBlinking = BlockBlinking,
        };
    }
}
