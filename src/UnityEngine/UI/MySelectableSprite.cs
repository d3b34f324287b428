using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// The sprite counterpart of MySelectable, driven by a UISelectionGroupSprite: the same selection, submit,
    /// cancel, moves and cursor calls, with the state colours tweened on a SpriteGraphic. It joins its group's
    /// selectables while enabled.
    /// </summary>
    public class MySelectableSprite : Selectable, ICursorSelectable
    {
        [SerializeField] protected UISelectionGroupSprite m_selectionGroup;
        [SerializeField] protected SpriteGraphic m_targetSprite;
        [SerializeField] protected int m_cursorEventType;
        [SerializeField] private int m_cursorType;
        [SerializeField] private SelectionMask m_selectionMask = SelectionMask.Mask_1;
        [SerializeField] private Graphic m_targetSelectionGraphic;
        [SerializeField] private bool m_alwaysOnTop;

        /// <summary>Neighbours for up and down moves; a selectable with either set moves only along them.</summary>
        [SerializeField] private MySelectableSprite m_selectOnUp;
        [SerializeField] private MySelectableSprite m_selectOnDown;

        protected ICursorClickHandler m_cursorClickHandler;

        private bool m_hasSelection;
        private bool m_isHovered;

        /// <summary>Null when the sprite sits on a plain Transform.</summary>
        public RectTransform rectTransform => transform as RectTransform;

        public bool hasSelection => m_hasSelection;

        public IMySelectHandler selectHandler { get; set; }

        /// <summary>When set, a cursor click goes to the handler instead of submitting.</summary>
        public ICursorClickHandler cursorClickHandler
        {
            set { m_cursorClickHandler = value; }
        }

        public virtual int cursorType => m_cursorType;

        MySelectable ICursorSelectable.selectable => null;
        MySelectableSprite ICursorSelectable.selectableSprite => this;
        SelectionMask ICursorSelectable.selectionMask => m_selectionMask;
        Graphic ICursorSelectable.targetSelectionGraphic => m_targetSelectionGraphic;
        bool ICursorSelectable.alwaysOnTop => m_alwaysOnTop;

        /// <summary>
        /// Disabled when not interactable, else Selected while selected, Highlighted while the cursor is over
        /// it, else Normal.
        /// </summary>
        protected new SelectionState currentSelectionState
        {
            get
            {
                if (!IsInteractable())
                    return SelectionState.Disabled;
                if (m_hasSelection)
                    return SelectionState.Selected;
                if (m_isHovered)
                    return SelectionState.Highlighted;
                return SelectionState.Normal;
            }
        }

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

        /// <summary>Leaves its group and drops selection and hover, as Unity clears a disabled selectable.</summary>
        protected override void OnDisable()
        {
            if (m_selectionGroup)
                m_selectionGroup.RemoveSelectable(this);
            m_hasSelection = false;
            m_isHovered = false;
            base.OnDisable();
        }

        public void SetSelectableUp(MySelectableSprite s)
        {
            m_selectOnUp = s;
        }

        public void SetSelectableDown(MySelectableSprite s)
        {
            m_selectOnDown = s;
        }

        /// <summary>
        /// Selected by the group. A discrete selection sets the colours at once; the select handler is told
        /// after the state has changed.
        /// </summary>
        public virtual void OnSelect(BaseEventData eventData, bool discrete, bool navigated)
        {
            m_hasSelection = true;
            DoStateTransition(currentSelectionState, discrete, discrete);
            if (selectHandler != null)
                selectHandler.OnMySelected(this, discrete, navigated);
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            m_hasSelection = false;
            DoStateTransition(currentSelectionState, false);
        }

        /// <summary>Shows the Pressed colours for one fade, then the current state again.</summary>
        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (!IsActive() || !IsInteractable())
                return;
            DoStateTransition(SelectionState.Pressed, false);
            StartCoroutine(FinishSubmit());
        }

        private IEnumerator FinishSubmit()
        {
            float elapsed = 0f;
            while (elapsed < m_Colors.fadeDuration)
            {
                elapsed += Time.unscaledDeltaTime;
                yield return null;
            }
            DoStateTransition(currentSelectionState, false);
        }

        /// <summary>A plain selectable does not use cancel: false leaves it to the group's owner.</summary>
        public virtual bool OnCancel(BaseEventData eventData)
        {
            return false;
        }

        /// <summary>
        /// Selects the neighbour in the move's direction through the group, as a navigated selection. True when
        /// the selection moved.
        /// </summary>
        public virtual bool OnMove(AxisEventData eventData, List<MySelectableSprite> selectables)
        {
            MySelectableSprite next = m_selectOnUp || m_selectOnDown ? FindLinked(eventData.moveDir) : FindNearest(eventData.moveDir, selectables);
            if (next == null)
                return false;
            m_selectionGroup.SetCurrentSelected(next, false, true);
            return true;
        }

        /// <summary>
        /// Follows the links in the direction past the selectables that cannot be selected; null when the links
        /// end or come back around.
        /// </summary>
        private MySelectableSprite FindLinked(MoveDirection dir)
        {
            var visited = new HashSet<MySelectableSprite>();
            MySelectableSprite next = GetLink(dir);
            while (next != null && next != this && visited.Add(next))
            {
                if (next.IsActive() && next.IsInteractable())
                    return next;
                next = next.GetLink(dir);
            }
            return null;
        }

        private MySelectableSprite GetLink(MoveDirection dir)
        {
            if (dir == MoveDirection.Up)
                return m_selectOnUp;
            if (dir == MoveDirection.Down)
                return m_selectOnDown;
            return null;
        }

        /// <summary>The selectable ahead in the direction that is nearest and most in line (see MySelectable).</summary>
        private MySelectableSprite FindNearest(MoveDirection dir, List<MySelectableSprite> selectables)
        {
            Vector2 dirVector = MySelectable.DirectionVector(dir);
            MySelectableSprite best = null;
            float bestScore = 0f;
            for (int i = 0; i < selectables.Count; i++)
            {
                MySelectableSprite s = selectables[i];
                if (s == this || !s.IsActive() || !s.IsInteractable())
                    continue;
                Vector2 offset = s.transform.position - transform.position;
                float ahead = Vector2.Dot(dirVector, offset);
                if (ahead <= 0f)
                    continue;
                float score = ahead / offset.sqrMagnitude;
                if (score > bestScore)
                {
                    bestScore = score;
                    best = s;
                }
            }
            return best;
        }

        public virtual void CursorOver()
        {
            m_isHovered = true;
            DoStateTransition(currentSelectionState, false);
        }

        public virtual void CursorOut()
        {
            m_isHovered = false;
            DoStateTransition(currentSelectionState, false);
        }

        /// <summary>The click handler takes the click when there is one; otherwise the click submits.</summary>
        public virtual CursorClickData CursorClicked()
        {
            if (m_cursorClickHandler != null)
                return m_cursorClickHandler.CursorClicked(this);
            OnSubmit(null);
            return new CursorClickData
            {
                interactionType = m_cursorEventType
            };
        }

        /// <summary>Selectable's own calls carry its state, which knows nothing of this selection and hover.</summary>
        protected sealed override void DoStateTransition(SelectionState state, bool instant)
        {
            DoStateTransition(currentSelectionState, instant, false);
        }

        /// <summary>Tweens the sprite to the state's colour from the colour block.</summary>
        protected virtual void DoStateTransition(SelectionState state, bool instant, bool discrete = false)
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
            StartColorTween(m_targetSprite, tint * m_Colors.colorMultiplier, instant);
        }

        /// <summary>Fades the sprite to the colour over the block's fade time, or sets it at once.</summary>
        protected void StartColorTween(SpriteGraphic sprite, Color targetColor, bool instant)
        {
            sprite.CrossFadeColor(targetColor, instant ? 0f : m_Colors.fadeDuration, true, true);
        }
    }
}
