using UnityEngine;
using UnityEngine.UI;

namespace ObvoLin.UI
{
    /// <summary>
    /// Stacks its children along one axis with spacing, each at its preferred size when the group controls that
    /// axis, and grows or shrinks its own rect along the axis to hold them all: the group expands with its
    /// content instead of squeezing it. Across the axis, controlled children fill the inner space and the
    /// others are placed by the child alignment.
    /// </summary>
    public abstract class ExpandableVerticalOrHorizontalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_Spacing = 0f;
        [SerializeField] protected bool m_ChildControlWidth = true;
        [SerializeField] protected bool m_ChildControlHeight = true;

        public float spacing
        {
            get { return m_Spacing; }
            set { SetProperty(ref m_Spacing, value); }
        }

        /// <summary>
        /// Totals for the axis, padding included: along the stacking axis the children's sizes and the spacing
        /// between them add up; across it the largest child counts. Nothing is flexible.
        /// </summary>
        protected void CalcAlongAxis(int axis, bool isVertical)
        {
            float combinedPadding = axis == 0 ? padding.horizontal : padding.vertical;
            bool alongOtherAxis = isVertical ^ (axis == 1);

            float totalMin = combinedPadding;
            float totalPreferred = combinedPadding;
            for (int i = 0; i < rectChildren.Count; i++)
            {
                GetChildSizes(rectChildren[i], axis, out float min, out float preferred);
                if (alongOtherAxis)
                {
                    totalMin = Mathf.Max(min + combinedPadding, totalMin);
                    totalPreferred = Mathf.Max(preferred + combinedPadding, totalPreferred);
                }
                else
                {
                    totalMin += min + m_Spacing;
                    totalPreferred += preferred + m_Spacing;
                }
            }

            if (!alongOtherAxis && rectChildren.Count > 0)
            {
                totalMin -= m_Spacing;
                totalPreferred -= m_Spacing;
            }
            SetLayoutInputForAxis(totalMin, Mathf.Max(totalMin, totalPreferred), 0f, axis);
        }

        /// <summary>
        /// Along the stacking axis the group's own size becomes the preferred total, then the children are
        /// placed one after the other from the leading padding. Across it each child fills the inner space (at
        /// least its min size) when controlled, or keeps its size and is aligned.
        /// </summary>
        protected void SetChildrenAlongAxis(int axis, bool isVertical)
        {
            bool controlSize = axis == 0 ? m_ChildControlWidth : m_ChildControlHeight;
            bool alongOtherAxis = isVertical ^ (axis == 1);

            if (alongOtherAxis)
            {
                float innerSize = rectTransform.rect.size[axis] - (axis == 0 ? padding.horizontal : padding.vertical);
                for (int i = 0; i < rectChildren.Count; i++)
                {
                    RectTransform child = rectChildren[i];
                    GetChildSizes(child, axis, out float min, out float preferred);
                    if (controlSize)
                    {
                        float size = Mathf.Max(innerSize, min);
                        SetChildAlongAxis(child, axis, GetStartOffset(axis, size), size);
                    }
                    else
                    {
                        SetChildAlongAxis(child, axis, GetStartOffset(axis, child.sizeDelta[axis]));
                    }
                }
                return;
            }

            Vector2 groupSize = rectTransform.sizeDelta;
            groupSize[axis] = GetTotalPreferredSize(axis);
            rectTransform.sizeDelta = groupSize;

            float pos = axis == 0 ? padding.left : padding.top;
            for (int i = 0; i < rectChildren.Count; i++)
            {
                RectTransform child = rectChildren[i];
                GetChildSizes(child, axis, out float min, out float preferred);
                if (controlSize)
                    SetChildAlongAxis(child, axis, pos, preferred);
                else
                    SetChildAlongAxis(child, axis, pos);
                pos += preferred + m_Spacing;
            }
        }

        /// <summary>A child whose size the group does not control keeps its own size as min and preferred.</summary>
        private void GetChildSizes(RectTransform child, int axis, out float min, out float preferred)
        {
            bool controlSize = axis == 0 ? m_ChildControlWidth : m_ChildControlHeight;
            if (!controlSize)
            {
                min = child.sizeDelta[axis];
                preferred = min;
                return;
            }
            min = LayoutUtility.GetMinSize(child, axis);
            preferred = LayoutUtility.GetPreferredSize(child, axis);
        }
    }
}
