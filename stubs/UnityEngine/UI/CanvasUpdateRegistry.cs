// Stand-in for Unity UI's CanvasUpdateRegistry and LayoutRebuilder (internal here): once a frame, lays out the dirty layout roots, then rebuilds the dirty graphics.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    internal static class CanvasUpdateRegistry
    {
        private static readonly List<RectTransform> s_LayoutRoots = new List<RectTransform>();
        private static readonly List<Graphic> s_Graphics = new List<Graphic>();
        private static bool s_Registered;

        private static void EnsureRegistered()
        {
            if (s_Registered)
                return;
            s_Registered = true;
            // Unity drives these queues from Canvas.willRenderCanvases through several update
            // stages; here the one callback added on first use runs only a layout pass and then a
            // graphic pass.
            Host.AddFrameCallback(PerformUpdate);
        }

        /// <summary>
        /// Marks the topmost layout group in the unbroken chain of layout groups above the rect (or the rect
        /// itself when it controls a layout) for rebuild.
        /// </summary>
        internal static void MarkLayoutForRebuild(RectTransform rect)
        {
            if (rect == null)
                return;
            RectTransform root = rect;
            while (true)
            {
                var parent = root.parent as RectTransform;
                if (parent == null || !HasActiveComponent<ILayoutGroup>(parent))
                    break;
                root = parent;
            }
            if (root == rect && !HasActiveComponent<ILayoutController>(rect))
                return;
            EnsureRegistered();
            if (!s_LayoutRoots.Contains(root))
                s_LayoutRoots.Add(root);
        }

        internal static void RegisterGraphicForRebuild(Graphic graphic)
        {
            EnsureRegistered();
            if (!s_Graphics.Contains(graphic))
                s_Graphics.Add(graphic);
        }

        private static void PerformUpdate(float deltaTime)
        {
            // Unity sorts the layout queue so roots with fewer parents rebuild first; here roots
            // are rebuilt in the order they were marked.
            while (s_LayoutRoots.Count > 0)
            {
                RectTransform root = s_LayoutRoots[0];
                s_LayoutRoots.RemoveAt(0);
                if (root != null)
                    RebuildLayout(root);
            }
            while (s_Graphics.Count > 0)
            {
                Graphic graphic = s_Graphics[0];
                s_Graphics.RemoveAt(0);
                if (graphic != null)
                    graphic.Rebuild();
            }
        }

        /// <summary>Inputs are calculated children first, then sizes are set parents first; width before height.</summary>
        private static void RebuildLayout(RectTransform root)
        {
            CalculateLayout(root, e => e.CalculateLayoutInputHorizontal());
            ControlLayout(root, c => c.SetLayoutHorizontal());
            CalculateLayout(root, e => e.CalculateLayoutInputVertical());
            ControlLayout(root, c => c.SetLayoutVertical());
        }

        private static void CalculateLayout(RectTransform rect, System.Action<ILayoutElement> action)
        {
            List<ILayoutElement> elements = ActiveComponents<ILayoutElement>(rect);
            if (elements.Count == 0 && !HasActiveComponent<ILayoutGroup>(rect))
                return;
            for (int i = 0; i < rect.childCount; i++)
            {
                if (rect.GetChild(i) is RectTransform child)
                    CalculateLayout(child, action);
            }
            foreach (ILayoutElement element in elements)
                action(element);
        }

        private static void ControlLayout(RectTransform rect, System.Action<ILayoutController> action)
        {
            List<ILayoutController> controllers = ActiveComponents<ILayoutController>(rect);
            if (controllers.Count == 0)
                return;
            // Unity calls ILayoutSelfController components on an object before its other
            // controllers; here all of them run in component order.
            foreach (ILayoutController controller in controllers)
                action(controller);
            for (int i = 0; i < rect.childCount; i++)
            {
                if (rect.GetChild(i) is RectTransform child)
                    ControlLayout(child, action);
            }
        }

        private static bool HasActiveComponent<T>(RectTransform rect)
        {
            return ActiveComponents<T>(rect).Count > 0;
        }

        /// <summary>Components of the type whose behaviour is active and enabled (other components always count).</summary>
        internal static List<T> ActiveComponents<T>(Component target)
        {
            var result = new List<T>();
            foreach (T c in target.GetComponents<T>())
            {
                if (c is Behaviour b && !b.isActiveAndEnabled)
                    continue;
                result.Add(c);
            }
            return result;
        }
    }
}
