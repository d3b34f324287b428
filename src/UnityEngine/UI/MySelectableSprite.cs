namespace UnityEngine.UI
{
    /// <summary>
    /// The sprite counterpart of MySelectable, driven by a UISelectionGroupSprite: the same selection, submit,
    /// cancel, moves and cursor calls (see MySelectableBase), with the state colours tweened on a SpriteGraphic.
    /// It joins its group's selectables while enabled.
    /// </summary>
    public class MySelectableSprite : MySelectableBase<MySelectableSprite>
    {
        [SerializeField] protected UISelectionGroupSprite m_selectionGroup;
        [SerializeField] protected SpriteGraphic m_targetSprite;

        /// <summary>The colours go to the SpriteGraphic on this object unless another is assigned.</summary>
        protected override void Awake()
        {
            base.Awake();
            if (m_targetSprite == null)
                m_targetSprite = GetComponent<SpriteGraphic>();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_selectionGroup)
                m_selectionGroup.AddSelectable(this);
        }

        /// <summary>Leaves its group, then drops selection and hover.</summary>
        protected override void OnDisable()
        {
            if (m_selectionGroup)
                m_selectionGroup.RemoveSelectable(this);
            base.OnDisable();
        }

        protected override void TellSelected(IMySelectHandler handler, bool discrete, bool navigated)
        {
            handler.OnMySelected(this, discrete, navigated);
        }

        protected override void SelectInGroup(MySelectableSprite next)
        {
            m_selectionGroup.SetCurrentSelected(next, false, true);
        }

        protected override CursorClickData HandOverClick(ICursorClickHandler handler)
        {
            return handler.CursorClicked(this);
        }

        /// <summary>
        /// Fades the sprite to the state's colour from the colour block over the block's fade time, or
        /// sets it at once.
        /// </summary>
        protected override void DoStateTransition(SelectionState state, bool instant, bool discrete = false)
        {
            if (!gameObject.activeInHierarchy || m_targetSprite == null)
                return;

            Color tint;
            switch (state)
            {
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
                    tint = m_Colors.normalColor;
                    break;
            }
            m_targetSprite.CrossFadeColor(tint * m_Colors.colorMultiplier, instant ? 0f : m_Colors.fadeDuration, true, true);
        }
    }
}
