// Stand-in for Unity UI's LayoutUtility: a rect's min, preferred and flexible sizes read from its layout elements.
using System;

namespace UnityEngine.UI
{
    public static class LayoutUtility
    {
        public static float GetMinSize(RectTransform rect, int axis)
        {
            return axis == 0
                ? GetLayoutProperty(rect, e => e.minWidth, 0f)
                : GetLayoutProperty(rect, e => e.minHeight, 0f);
        }

        /// <summary>Never less than the min size.</summary>
        public static float GetPreferredSize(RectTransform rect, int axis)
        {
            return axis == 0
                ? GetLayoutProperty(rect, e => Mathf.Max(e.minWidth, e.preferredWidth), 0f)
                : GetLayoutProperty(rect, e => Mathf.Max(e.minHeight, e.preferredHeight), 0f);
        }

        public static float GetFlexibleSize(RectTransform rect, int axis)
        {
            return axis == 0
                ? GetLayoutProperty(rect, e => e.flexibleWidth, 0f)
                : GetLayoutProperty(rect, e => e.flexibleHeight, 0f);
        }

        /// <summary>
        /// Among the active layout elements on the rect, the one with the highest priority gives the value, the
        /// largest value winning a tie; negative values mean "not set" and are skipped.
        /// </summary>
        private static float GetLayoutProperty(RectTransform rect, Func<ILayoutElement, float> property, float defaultValue)
        {
            if (rect == null)
                return 0f;
            float value = defaultValue;
            int maxPriority = int.MinValue;
            foreach (ILayoutElement element in CanvasUpdateRegistry.ActiveComponents<ILayoutElement>(rect))
            {
                float prop = property(element);
                if (prop < 0f)
                    continue;
                int priority = element.layoutPriority;
                if (priority > maxPriority)
                {
                    maxPriority = priority;
                    value = prop;
                }
                else if (priority == maxPriority && prop > value)
                {
                    value = prop;
                }
            }
            return value;
        }
    }
}
