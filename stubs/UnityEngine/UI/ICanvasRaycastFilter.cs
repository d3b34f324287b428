// Stand-in for UnityEngine.ICanvasRaycastFilter: a component that can refuse a raycast at a screen point.
namespace UnityEngine
{
    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }
}
