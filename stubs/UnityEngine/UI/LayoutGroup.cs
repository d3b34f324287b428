// Stand-in for Unity UI's LayoutGroup: padding, child alignment, the active child rects, the totals a group reports as a layout element, and placing a child along an axis.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Positions follow the stand-in's rect model: a child's anchors sit at its parent's pivot, so its
    /// anchoredPosition is measured from the parent's pivot. Offsets given to SetChildAlongAxis are measured
    /// from the parent rect's top-left corner, rightward and downward, as in Unity.
    /// </summary>
    public abstract class LayoutGroup : UIBehaviour, ILayoutElement, ILayoutGroup
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        [SerializeField] protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;

        private RectTransform m_Rect;
        private readonly List<RectTransform> m_RectChildren = new List<RectTransform>();
        private Vector2 m_TotalMinSize = Vector2.zero;
        private Vector2 m_TotalPreferredSize = Vector2.zero;
        private Vector2 m_TotalFlexibleSize = Vector2.zero;

        public RectOffset padding
        {
            get { return m_Padding; }
            set { SetProperty(ref m_Padding, value); }
        }

        public TextAnchor childAlignment
        {
            get { return m_ChildAlignment; }
            set { SetProperty(ref m_ChildAlignment, value); }
        }

        protected RectTransform rectTransform
        {
            get
            {
                if (m_Rect == null)
                    m_Rect = GetComponent<RectTransform>();
                return m_Rect;
            }
        }

        /// <summary>The children laid out: direct RectTransform children active in the hierarchy, in sibling order.</summary>
        protected List<RectTransform> rectChildren => m_RectChildren;

        /// <summary>Collects rectChildren; subclasses call this first, then compute their horizontal input.</summary>
        public virtual void CalculateLayoutInputHorizontal()
        {
            m_RectChildren.Clear();
            for (int i = 0; i < rectTransform.childCount; i++)
            {
                var child = rectTransform.GetChild(i) as RectTransform;
                if (child == null || !child.gameObject.activeInHierarchy)
                    continue;
                m_RectChildren.Add(child);
            }
        }

        public abstract void CalculateLayoutInputVertical();
        public abstract void SetLayoutHorizontal();
        public abstract void SetLayoutVertical();

        public virtual float minWidth => GetTotalMinSize(0);
        public virtual float preferredWidth => GetTotalPreferredSize(0);
        public virtual float flexibleWidth => GetTotalFlexibleSize(0);
        public virtual float minHeight => GetTotalMinSize(1);
        public virtual float preferredHeight => GetTotalPreferredSize(1);
        public virtual float flexibleHeight => GetTotalFlexibleSize(1);
        public virtual int layoutPriority => 0;

        protected float GetTotalMinSize(int axis)
        {
            return m_TotalMinSize[axis];
        }

        protected float GetTotalPreferredSize(int axis)
        {
            return m_TotalPreferredSize[axis];
        }

        protected float GetTotalFlexibleSize(int axis)
        {
            return m_TotalFlexibleSize[axis];
        }

        /// <summary>
        /// Where the first child starts on the axis: the leading padding plus the share of the surplus space
        /// that the alignment gives to the leading side (none, half or all).
        /// </summary>
        protected float GetStartOffset(int axis, float requiredSpaceWithoutPadding)
        {
            float requiredSpace = requiredSpaceWithoutPadding + (axis == 0 ? padding.horizontal : padding.vertical);
            float availableSpace = rectTransform.rect.size[axis];
            float surplusSpace = availableSpace - requiredSpace;
            return (axis == 0 ? padding.left : padding.top) + surplusSpace * GetAlignmentOnAxis(axis);
        }

        /// <summary>0 for left/upper, 0.5 for center/middle, 1 for right/lower.</summary>
        protected float GetAlignmentOnAxis(int axis)
        {
            if (axis == 0)
                return ((int)childAlignment % 3) * 0.5f;
            return ((int)childAlignment / 3) * 0.5f;
        }

        protected void SetLayoutInputForAxis(float totalMin, float totalPreferred, float totalFlexible, int axis)
        {
            m_TotalMinSize[axis] = totalMin;
            m_TotalPreferredSize[axis] = totalPreferred;
            m_TotalFlexibleSize[axis] = totalFlexible;
        }

        /// <summary>Places the child's leading edge at pos on the axis, keeping its size.</summary>
        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos)
        {
            SetChildAlongAxisWithScale(rect, axis, pos, 1f);
        }

        /// <summary>Places the child's leading edge at pos on the axis and sets its size on that axis.</summary>
        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size)
        {
            SetChildAlongAxisWithScale(rect, axis, pos, size, 1f);
        }

        protected void SetChildAlongAxisWithScale(RectTransform rect, int axis, float pos, float scaleFactor)
        {
            if (rect == null)
                return;
            PlaceChild(rect, axis, pos, rect.sizeDelta[axis], scaleFactor);
        }

        protected void SetChildAlongAxisWithScale(RectTransform rect, int axis, float pos, float size, float scaleFactor)
        {
            if (rect == null)
                return;
            Vector2 sizeDelta = rect.sizeDelta;
            sizeDelta[axis] = size;
            rect.sizeDelta = sizeDelta;
            PlaceChild(rect, axis, pos, size, scaleFactor);
        }

        /// <summary>
        /// The child's pivot goes to the parent's leading edge plus pos plus the scaled part of the child
        /// before its pivot. For axis 1 the leading edge is the top and pos runs downward.
        /// </summary>
        private void PlaceChild(RectTransform rect, int axis, float pos, float size, float scaleFactor)
        {
            Rect parentRect = rectTransform.rect;
            Vector2 anchored = rect.anchoredPosition;
            if (axis == 0)
                anchored.x = parentRect.xMin + pos + size * rect.pivot.x * scaleFactor;
            else
                anchored.y = parentRect.yMax - pos - size * (1f - rect.pivot.y) * scaleFactor;
            rect.anchoredPosition = anchored;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetDirty();
        }

        protected override void OnDisable()
        {
            CanvasUpdateRegistry.MarkLayoutForRebuild(rectTransform);
            base.OnDisable();
        }

        /// <summary>Sets the field and, when the value changed, marks the layout dirty.</summary>
        protected void SetProperty<T>(ref T currentValue, T newValue)
        {
            if ((currentValue == null && newValue == null) || (currentValue != null && currentValue.Equals(newValue)))
                return;
            currentValue = newValue;
            SetDirty();
        }

        /// <summary>Lays the group out again at the next rebuild, once it is active.</summary>
        protected void SetDirty()
        {
            if (!IsActive())
                return;
            CanvasUpdateRegistry.MarkLayoutForRebuild(rectTransform);
        }
    }
}
