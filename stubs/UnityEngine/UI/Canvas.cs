// Stand-in for UnityEngine.Canvas: the component under which UI graphics are drawn (a plain holder, draws nothing).
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
    }
}
