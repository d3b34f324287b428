/*
 * Holds four FMOD event references for one kind of speaker, split between 2D and 3D and between
 * time-dependent and time-independent playback.
 */
using UnityEngine;
using FMODUnity;

namespace ObvoLin.Audio
{
    [CreateAssetMenu(menuName = "ObvoLin/Audio/SpeakerType")]
    public class SpeakerType : ScriptableObject
    {
        [SerializeField] private EventReference _2dEventName;
        [SerializeField] private EventReference _3dEventName;
        [SerializeField] private EventReference _2dEventNameTimeIndepentant;
        [SerializeField] private EventReference _3dEventNameTimeIndepentant;
        public EventReference eventName2D => _2dEventName;
        public EventReference eventName3D => _3dEventName;
        public EventReference eventName2DTimeIndepentant => _2dEventNameTimeIndepentant;
        public EventReference eventName3DTimeIndepentant => _3dEventNameTimeIndepentant;
        /// <summary>
        /// The timeIndependant flag chooses the pair first, then is2D chooses within it; for
        /// example, false and true give the 3D time-independent event.
        /// </summary>
        public EventReference GetEvent(bool is2D, bool timeIndependant)
        {
            if (timeIndependant)
                return is2D? _2dEventNameTimeIndepentant : _3dEventNameTimeIndepentant;
            else
                return is2D ? _2dEventName : _3dEventName;
        }
    }
}
