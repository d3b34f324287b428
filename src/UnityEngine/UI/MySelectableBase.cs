using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// What MySelectable and MySelectableSprite share: driven by their selection group instead of the
    /// EventSystem, selected and deselected by it, handed submit, cancel and moves, hovered and clicked with its
    /// cursor; each change of state tweens the colours. T is the selectable itself; the group, the colour target
    /// and whom a selection or a click is told to are its own.
    /// </summary>
    public abstract class MySelectableBase<T> : Selectable, ICursorSelectable where T : MySelectableBase<T>
    {
        [SerializeField] protected int m_cursorEventType;
        [SerializeField] private int m_cursorType;
        [SerializeField] private SelectionMask m_selectionMask = SelectionMask.Mask_1;
        [SerializeField] protected Graphic m_targetSelectionGraphic;
        [SerializeField] private bool m_alwaysOnTop;

        /// <summary>Neighbours for up and down moves; a selectable with either set moves only along them.</summary>
        [SerializeField] private T m_selectOnUp;
        [SerializeField] private T m_selectOnDown;

        protected ICursorClickHandler m_cursorClickHandler;

        private bool m_hasSelection;
        private bool m_isHovered;

        /// <summary>Null when a sprite selectable sits on a plain Transform.</summary>
        public RectTransform rectTransform => transform as RectTransform;

        public bool hasSelection => m_hasSelection;

        public IMySelectHandler selectHandler { get; set; }

        /// <summary>When set, a cursor click goes to the handler instead of submitting.</summary>
        public ICursorClickHandler cursorClickHandler
        {
            set { m_cursorClickHandler = value; }
        }

        public virtual int cursorType => m_cursorType;

        MySelectable ICursorSelectable.selectable => this as MySelectable;
        MySelectableSprite ICursorSelectable.selectableSprite => this as MySelectableSprite;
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

        /// <summary>Drops selection and hover, as Unity clears a disabled selectable.</summary>
        protected override void OnDisable()
        {
            m_hasSelection = false;
            m_isHovered = false;
            base.OnDisable();
        }

        public void SetSelectableUp(T s)
        {
            m_selectOnUp = s;
        }

        public void SetSelectableDown(T s)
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
                TellSelected(selectHandler, discrete, navigated);
        }

        /// <summary>Calls the handler's OnMySelected for this selectable's type.</summary>
        protected abstract void TellSelected(IMySelectHandler handler, bool discrete, bool navigated);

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
        public virtual bool OnMove(AxisEventData eventData, List<T> selectables)
        {
            T next = m_selectOnUp || m_selectOnDown ? FindLinked(eventData.moveDir) : FindNearest(eventData.moveDir, selectables);
            if (next == null)
                return false;
            SelectInGroup(next);
            return true;
        }

        /// <summary>Makes the selectable its group's current one, as a navigated, non-discrete selection.</summary>
        protected abstract void SelectInGroup(T next);

        /// <summary>
        /// Follows the links in the direction past the selectables that cannot be selected (disabled, inactive
        /// or not interactable); null when the links end or come back around.
        /// </summary>
        private T FindLinked(MoveDirection dir)
        {
            var visited = new HashSet<T>();
            T next = GetLink(dir);
            while (next != null && next != this && visited.Add(next))
            {
                if (next.IsActive() && next.IsInteractable())
                    return next;
                next = next.GetLink(dir);
            }
            return null;
        }

        private T GetLink(MoveDirection dir)
        {
            if (dir == MoveDirection.Up)
                return m_selectOnUp;
            if (dir == MoveDirection.Down)
                return m_selectOnDown;
            return null;
        }

        /// <summary>
        /// Among the selectables that can be selected and lie ahead in the direction, the one that scores best
        /// on distance ahead over squared distance: near and in line beats far or off to the side.
        /// </summary>
        private T FindNearest(MoveDirection dir, List<T> selectables)
        {
            Vector2 dirVector = DirectionVector(dir);
            T best = null;
            float bestScore = 0f;
            for (int i = 0; i < selectables.Count; i++)
            {
                T s = selectables[i];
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

        private static Vector2 DirectionVector(MoveDirection dir)
        {
            switch (dir)
            {
                case MoveDirection.Left:
                    return Vector2.left;
                case MoveDirection.Right:
                    return Vector2.right;
                case MoveDirection.Up:
                    return Vector2.up;
                case MoveDirection.Down:
                    return Vector2.down;
                default:
                    return Vector2.zero;
            }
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
                return HandOverClick(m_cursorClickHandler);
            OnSubmit(null);
            return new CursorClickData
            {
                interactionType = m_cursorEventType
            };
        }

        /// <summary>Calls the handler's CursorClicked for this selectable's type.</summary>
        protected abstract CursorClickData HandOverClick(ICursorClickHandler handler);

        /// <summary>
        /// Selectable's own calls (on enable, on disable, on a change of interactable) carry its state, which
        /// knows nothing of this selection and hover, so they are redone with this one's.
        /// </summary>
        protected sealed override void DoStateTransition(SelectionState state, bool instant)
        {
            DoStateTransition(currentSelectionState, instant, false);
        }

        /// <summary>
        /// Tweens the target graphic to the state's colour. A discrete transition is a silent one (no
        /// animation of the change) for subclasses that animate.
        /// </summary>
        protected virtual void DoStateTransition(SelectionState state, bool instant, bool discrete = false)
        {
            base.DoStateTransition(state, instant);
        }
    }
}
