namespace UnityEngine.UI
{
    /// <summary>
    /// An entry the cursor of a UISelectionGroup can hover and click: the graphic it is hit on, the masks it
    /// belongs to, whether it wins over nearer entries, and what hovering and clicking it do.
    /// </summary>
    public interface ICursorSelectable
    {
        /// <summary>The entry as a MySelectable, or null when it is none.</summary>
        MySelectable selectable { get; }

        /// <summary>The entry as a MySelectableSprite, or null when it is none.</summary>
        MySelectableSprite selectableSprite { get; }

        SelectionMask selectionMask { get; }
        Graphic targetSelectionGraphic { get; }
        int cursorType { get; }
        bool alwaysOnTop { get; }

        CursorClickData CursorClicked();
        void CursorOver();
        void CursorOut();
    }
}
