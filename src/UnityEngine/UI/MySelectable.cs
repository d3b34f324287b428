using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// A selectable driven by its UISelectionGroup instead of the EventSystem (see MySelectableBase), with the
    /// state colours tweened on its target graphic. It joins its group's selectables and cursor entries while
    /// enabled.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class MySelectable : MySelectableBase<MySelectable>
    {
        [SerializeField] protected UISelectionGroup m_selectionGroup;

        /// <summary>The cursor is hit on the graphic on this object unless another is assigned.</summary>
        protected override void Awake()
        {
            base.Awake();
            if (m_targetSelectionGraphic == null)
                m_targetSelectionGraphic = GetComponent<Graphic>();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_selectionGroup)
            {
                m_selectionGroup.AddSelectable(this);
                m_selectionGroup.AddCursorSelectable(this);
            }
        }

        /// <summary>Leaves its group, then drops selection and hover.</summary>
        protected override void OnDisable()
        {
            if (m_selectionGroup)
            {
                m_selectionGroup.RemoveSelectable(this);
                m_selectionGroup.RemoveCursorSelectable(this);
            }
            base.OnDisable();
        }

        protected override void TellSelected(IMySelectHandler handler, bool discrete, bool navigated)
        {
            handler.OnMySelected(this, discrete, navigated);
        }

        protected override void SelectInGroup(MySelectable next)
        {
            m_selectionGroup.SetCurrentSelected(next, false, true);
        }

        protected override CursorClickData HandOverClick(ICursorClickHandler handler)
        {
            return handler.CursorClicked(this);
        }

        /// <summary>Fades the graphic to the colour over the block's fade time, or sets it at once.</summary>
        protected void StartColorTween(Graphic graphic, Color targetColor, bool instant)
        {
            graphic.CrossFadeColor(targetColor, instant ? 0f : m_Colors.fadeDuration, true, true);
        }
    }
}
