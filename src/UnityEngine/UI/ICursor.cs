namespace UnityEngine.UI
{
    /// <summary>
    /// A cursor that selection groups hover with: its world position, its screen and viewport positions, and
    /// the camera its screen position belongs to.
    /// </summary>
    public interface ICursor
    {
        Vector3 position { get; }
        Vector2 screenPosition { get; }
        Vector2 viewportPosition { get; }
        Camera eventCamera { get; }
    }
}
