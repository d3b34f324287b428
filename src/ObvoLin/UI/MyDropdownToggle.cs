/*
 * Colors a checkmark image and a text label together with one color from the toggle's color block,
 * instead of the usual selectable transition.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ObvoLin.UI
{
    public class MyDropdownToggle : MyToggle
    {
        public TMP_Text Text;
        public Image Checkmark;


        protected override void DoStateTransition(SelectionState state, bool instant, bool discrete = false)
        {
            if (!gameObject.activeInHierarchy)
                return;

            // A Selected state always gets the highlighted color; the two branches differ only in
            // the fallback, which is disabled or normal.
            if (!interactable || forceDisabled)
            {
                Checkmark.color = Text.color = state == SelectionState.Selected ? m_Colors.highlightedColor : m_Colors.disabledColor;
            }
            else
            {
                Checkmark.color = Text.color = state == SelectionState.Selected ? m_Colors.highlightedColor : m_Colors.normalColor;
            }
        }
    }
}
