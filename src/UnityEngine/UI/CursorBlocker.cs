/*
 * Registers itself with a selection group whenever it is enabled and answers every cursor query as
 * an inert blocker: no selectable or sprite, cursor type -1, click interaction type -1, and always
 * on top, with its own Graphic as the selection target.
 */
using UnityEngine;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Graphic))]
    public class CursorBlocker : MonoBehaviour, ICursorSelectable
    {
        [SerializeField] private UISelectionGroup m_selectionGroup;
        [SerializeField] private Graphic m_graphic;
        [SerializeField] private SelectionMask _selectionMask;

        MySelectable ICursorSelectable.selectable => null;
        MySelectableSprite ICursorSelectable.selectableSprite => null;
        SelectionMask ICursorSelectable.selectionMask => _selectionMask;

        private void Reset()
        {
            // Reset runs when the component is added or reset in the editor, so the required
            // Graphic fills this field.
            m_graphic = GetComponent<Graphic>();
        }

        private void OnEnable()
        {
            // Without an assigned group nothing registers; each enable calls AddCursorSelectable
            // again.
            if (m_selectionGroup) m_selectionGroup.AddCursorSelectable(this);
        }

        Graphic ICursorSelectable.targetSelectionGraphic => m_graphic;

        int ICursorSelectable.cursorType => -1;

        bool ICursorSelectable.alwaysOnTop => true;

        CursorClickData ICursorSelectable.CursorClicked()
        {
            return new CursorClickData()
            {
                interactionType = -1
            };
        }

        void ICursorSelectable.CursorOver() { }

        void ICursorSelectable.CursorOut() { }
    }
}
