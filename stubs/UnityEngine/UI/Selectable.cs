// Stand-in for Unity UI's Selectable: interactable flag, the Normal or Disabled state it gives, and the colour-tint transition of its target graphic.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// m_Colors is protected here (private in Unity) because src's selectables read it directly. No pointer
    /// or selection events reach a selectable in this stand-in, so the Highlighted, Pressed and Selected states
    /// are only entered by subclasses.
    /// </summary>
    public class Selectable : UIBehaviour
    {
        protected enum SelectionState
        {
            Normal,
            Highlighted,
            Pressed,
            Selected,
            Disabled
        }

        [SerializeField] protected ColorBlock m_Colors = ColorBlock.defaultColorBlock;
        [SerializeField] private Graphic m_TargetGraphic;
        [SerializeField] private bool m_Interactable = true;

        protected Selectable()
        {
        }

        /// <summary>A change moves the selectable to its new state with a fade.</summary>
        public bool interactable
        {
            get { return m_Interactable; }
            set
            {
                if (m_Interactable == value)
                    return;
                m_Interactable = value;
                DoStateTransition(currentSelectionState, false);
            }
        }

        public virtual bool IsInteractable()
        {
            return m_Interactable;
        }

        /// <summary>Disabled when not interactable, else Normal.</summary>
        protected SelectionState currentSelectionState
        {
            get
            {
                if (!IsInteractable())
                    return SelectionState.Disabled;
                return SelectionState.Normal;
            }
        }

        /// <summary>The target graphic defaults to a Graphic on the same object.</summary>
        protected override void Awake()
        {
            if (m_TargetGraphic == null)
                m_TargetGraphic = GetComponent<Graphic>();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            DoStateTransition(currentSelectionState, true);
        }

        protected override void OnDisable()
        {
            DoStateTransition(currentSelectionState, true);
            base.OnDisable();
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
            DoStateTransition(currentSelectionState, false);
        }

        /// <summary>
        /// Fades the target graphic to the state's colour times the multiplier, over fadeDuration (at once when
        /// instant). Does nothing while the object is inactive.
        /// </summary>
        protected virtual void DoStateTransition(SelectionState state, bool instant)
        {
            if (!gameObject.activeInHierarchy || m_TargetGraphic == null)
                return;

            Color tint;
            switch (state)
            {
                case SelectionState.Normal:
                    tint = m_Colors.normalColor;
                    break;
                case SelectionState.Highlighted:
                    tint = m_Colors.highlightedColor;
                    break;
                case SelectionState.Pressed:
                    tint = m_Colors.pressedColor;
                    break;
                case SelectionState.Selected:
                    tint = m_Colors.selectedColor;
                    break;
                case SelectionState.Disabled:
                    tint = m_Colors.disabledColor;
                    break;
                default:
                    tint = Color.black;
                    break;
            }
            m_TargetGraphic.CrossFadeColor(tint * m_Colors.colorMultiplier, instant ? 0f : m_Colors.fadeDuration, true, true);
        }
    }
}
