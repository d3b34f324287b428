/*
 * Serializable pairing of a frame with a byte-sized lip ID.
 */
using UnityEngine;

namespace ObvoLin.Lipsync
{
    [System.Serializable]
    public class TimeStampLips
    {
        public int Frame;
        public byte LipID = 0;
    }
}
