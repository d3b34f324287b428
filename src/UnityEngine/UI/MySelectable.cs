using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// A selectable driven by its UISelectionGroup instead of the EventSystem. The group selects and deselects
    /// it, hands it submit, cancel and moves, and hovers and clicks it with its cursor; each change of state
    /// tweens the colours. It joins its group's selectables and cursor entries while enabled.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class MySelectable : Selectable, ICursorSelectable
    {
        [SerializeField] protected UISelectionGroup m_selectionGroup;
        [SerializeField] protected int m_cursorEventType;
        [SerializeField] private int m_cursorType;
        [SerializeField] private SelectionMask m_selectionMask = SelectionMask.Mask_1;
        [SerializeField] private Graphic m_targetSelectionGraphic;
        [SerializeField] private bool m_alwaysOnTop;

        /// <summary>Neighbours for up and down moves; a selectable with either set moves only along them.</summary>
        [SerializeField] private MySelectable m_selectOnUp;
        [SerializeField] private MySelectable m_selectOnDown;

        protected ICursorClickHandler m_cursorClickHandler;

        private bool m_hasSelection;
        private bool m_isHovered;

        public RectTransform rectTransform => transform as RectTransform;

        public bool hasSelection => m_hasSelection;

        public IMySelectHandler selectHandler { get; set; }

        /// <summary>When set, a cursor click goes to the handler instead of submitting.</summary>
        public ICursorClickHandler cursorClickHandler
        {
            set { m_cursorClickHandler = value; }
        }

        public virtual int cursorType => m_cursorType;

        MySelectable ICursorSelectable.selectable => this;
        MySelectableSprite ICursorSelectable.selectableSprite => null;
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

        /// <summary>Leaves its group and drops selection and hover, as Unity clears a disabled selectable.</summary>
        protected override void OnDisable()
        {
            if (m_selectionGroup)
            {
                m_selectionGroup.RemoveSelectable(this);
                m_selectionGroup.RemoveCursorSelectable(this);
            }
            m_hasSelection = false;
            m_isHovered = false;
            base.OnDisable();
        }

        public void SetSelectableUp(MySelectable s)
        {
            m_selectOnUp = s;
        }

        public void SetSelectableDown(MySelectable s)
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
        public virtual bool OnMove(AxisEventData eventData, List<MySelectable> selectables)
        {
            MySelectable next = m_selectOnUp || m_selectOnDown ? FindLinked(eventData.moveDir) : FindNearest(eventData.moveDir, selectables);
            if (next == null)
                return false;
            m_selectionGroup.SetCurrentSelected(next, false, true);
            return true;
        }

        /// <summary>
        /// Follows the links in the direction past the selectables that cannot be selected (disabled, inactive
        /// or not interactable); null when the links end or come back around.
        /// </summary>
        private MySelectable FindLinked(MoveDirection dir)
        {
            var visited = new HashSet<MySelectable>();
            MySelectable next = GetLink(dir);
            while (next != null && next != this && visited.Add(next))
            {
                if (next.IsActive() && next.IsInteractable())
                    return next;
                next = next.GetLink(dir);
            }
            return null;
        }

        private MySelectable GetLink(MoveDirection dir)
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
        private MySelectable FindNearest(MoveDirection dir, List<MySelectable> selectables)
        {
            Vector2 dirVector = DirectionVector(dir);
            MySelectable best = null;
            float bestScore = 0f;
            for (int i = 0; i < selectables.Count; i++)
            {
                MySelectable s = selectables[i];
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

        internal static Vector2 DirectionVector(MoveDirection dir)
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
                return m_cursorClickHandler.CursorClicked(this);
            OnSubmit(null);
            return new CursorClickData
            {
                interactionType = m_cursorEventType
            };
        }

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

        /// <summary>Fades the graphic to the colour over the block's fade time, or sets it at once.</summary>
        protected void StartColorTween(Graphic graphic, Color targetColor, bool instant)
        {
            graphic.CrossFadeColor(targetColor, instant ? 0f : m_Colors.fadeDuration, true, true);
        }
    }
}
