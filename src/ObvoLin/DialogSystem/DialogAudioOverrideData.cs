using System;
using ObvoLin.Audio;
using UnityEngine;

namespace ObvoLin.DialogSystem
{
    [Serializable]
    public struct DialogAudioOverrideData
    {
        public SpeakerType      SpeakerOverride;
        public float            VolumeOverride;

        /// <summary>
        /// Defaults give no speaker override and a volume factor of 1, the same as defaultData.
        /// </summary>
        public DialogAudioOverrideData(SpeakerType s = null, float v = 1f)
        {
            SpeakerOverride = s;
            VolumeOverride = v;
        }

        /// <summary>
        /// Returns a new value on each read, so callers cannot alter a shared default.
        /// </summary>
        public static DialogAudioOverrideData defaultData
        {
            get {return new DialogAudioOverrideData(null, 1f);}
        }
    }
}
