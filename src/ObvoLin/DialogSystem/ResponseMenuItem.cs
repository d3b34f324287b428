/*
 * A selectable list entry that shows one dialog choice's formatted text and reports that choice to
 * its ResponseMenu when it is submitted or clicked. Hovering with the cursor moves the group's
 * selection to it, and its select icon is enabled only while it is in the Selected state.
 */
using TMPro;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ObvoLin.DialogSystem
{
    public class ResponseMenuItem : MySelectable
    {
        [SerializeField] private TMP_Text m_Text = null;
        [SerializeField] private Image    _selectIcon = null;
        private DialogChoice m_choice;
        private ResponseMenu m_parent;

        private FormattedText _formattedText;

        public override int cursorType     => 0;

        public void Init(DialogChoice d, ResponseMenu parent)
        {
            m_choice = d;
            m_parent = parent;

            // The choice text goes through FormattedText, and the label shows the result.
            _formattedText = new FormattedText(d.dialogText);
            m_Text.text = _formattedText.formattedText;
        }

        protected override void DoStateTransition(SelectionState state, bool instant, bool discrete = false)
        {
            base.DoStateTransition(state, instant, discrete);

            if (_selectIcon)
            {
                _selectIcon.enabled = state == SelectionState.Selected;
            }
        }

        public override void OnSubmit(BaseEventData eventData)
        {
            m_parent.ResponseSelected(m_choice);
        }

        public override CursorClickData CursorClicked()
        {
            // A custom click handler, when one is set, replaces the default submit.
            if (m_cursorClickHandler != null)
                return m_cursorClickHandler.CursorClicked(this);
            else
            {
                // A default click acts like a submit, then reports the configured event type.
                OnSubmit(null);

                return new CursorClickData()
                {
                    interactionType = m_cursorEventType,
                };
            }
        }

        public override void CursorOver()
        {
            base.CursorOver();

            m_selectionGroup.SetCurrentSelected(this, false);
        }
    }
}
