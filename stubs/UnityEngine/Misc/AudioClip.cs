// Stand-in for UnityEngine.AudioClip: the type only (src returns null for it; audio runs through FMOD).
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
    }
}
