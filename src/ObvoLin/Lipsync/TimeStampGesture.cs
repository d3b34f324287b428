/*
 * Serializable gesture event at a frame; Copy returns a new instance with all four fields, so
 * edits to the copy leave the source unchanged.
 */
using UnityEngine;

namespace ObvoLin.Lipsync
{
    [System.Serializable]
    public class TimeStampGesture
    {
        public int Frame;

        public int GestureID = 0;
        public int Length = 0;
        public float MixDuration = 0;
        
        public TimeStampGesture Copy() => new TimeStampGesture
        {
            Frame = Frame,
            Length = Length,
            GestureID = GestureID,
            MixDuration = MixDuration,
        };
    }
}
