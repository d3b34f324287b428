namespace UnityEngine.UI
{
    /// <summary>
    /// Takes over a cursor click on a selectable it was given, in place of the selectable's own submit.
    /// </summary>
    public interface ICursorClickHandler
    {
        CursorClickData CursorClicked(MySelectable selectable);
        CursorClickData CursorClicked(MySelectableSprite selectable);
    }
}
