/*
 * Serializable look event at a frame whose Copy duplicates all five fields; GetLabel builds
 * display text from StopLook and Type.
 */
using UnityEngine;

namespace ObvoLin.Lipsync
{
    [System.Serializable]
    public class TimeStampEyeDart
    {
        public int Frame;

        public int Length = 0;
        public LookType Type = LookType.Dart;
        public bool StopLook = false;
        public Vector2 Direction = new Vector2(0, 0);

        public string GetLabel()
        {
            // StopLook only changes the prefix: with Type Dart, true gives "Stop Look : Dart" and
            // false gives "Look : Dart".
            if (StopLook)
            {
                return string.Format("Stop Look : {0}", Type.ToString());
            }
            return string.Format("Look : {0}", Type.ToString());
        }

        public TimeStampEyeDart Copy() => new TimeStampEyeDart
        {
            Frame = Frame,
            Length = Length,
            Type = Type,
            StopLook = StopLook,
            Direction = Direction,
        };
    }
}
