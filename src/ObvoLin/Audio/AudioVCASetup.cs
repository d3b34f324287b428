using UnityEngine;

namespace ObvoLin.Audio
{
    /// <summary>
    /// One VCA of the audio settings: its FMOD path, the curve a volume setting goes through
    /// before it is applied, and the type it is set by.
    /// </summary>
    [System.Serializable]
    public class AudioVCASetup
    {
        public string VCAName;
        public AnimationCurve ScaleCurve = AnimationCurve.Linear(0, 0, 1, 1);
        public AudioVCAType Type;
    }
}
