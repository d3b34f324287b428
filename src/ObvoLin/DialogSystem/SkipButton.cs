/*
 * A selectable whose only output is click data carrying its SkipType; submitting it has no effect,
 * and its cursor hooks just call the base behaviour.
 */
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ObvoLin.DialogSystem
{
    public class SkipButton : MySelectable
    {
        public SkipType SkipType;

        public override void CursorOver()
        {
            base.CursorOver();
        }

        public override void CursorOut()
        {
            base.CursorOut();
        }

        public override CursorClickData CursorClicked()
        {
            return new CursorClickData()
            {
                interactionType = m_cursorEventType,
                data = SkipType
            };
        }

        public override void OnSubmit(BaseEventData eventData)
        {
            return;
        }
    }
}
