// Stand-in for FMOD Studio's small enums (FMOD for Unity): playback state, stop mode and event properties.
namespace FMOD.Studio
{
    public enum PLAYBACK_STATE
    {
        PLAYING = 0,
        STOPPED = 2,
        STARTING = 3,
        STOPPING = 4,
    }

    public enum STOP_MODE
    {
        ALLOWFADEOUT,
        IMMEDIATE,
    }

    public enum EVENT_PROPERTY
    {
        MINIMUM_DISTANCE = 3,
        MAXIMUM_DISTANCE = 4,
    }
}
