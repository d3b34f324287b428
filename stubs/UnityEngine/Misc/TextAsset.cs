// Stand-in for UnityEngine.TextAsset: the type only (src keeps a field of it and never reads it).
namespace UnityEngine
{
    public class TextAsset : Object
    {
    }
}
