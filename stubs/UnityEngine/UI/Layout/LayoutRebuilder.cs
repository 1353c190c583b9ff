// Stand-in for the Unity engine: UnityEngine.UI.LayoutRebuilder. Marked rectangles are rebuilt at the next canvas
// update: every layout controller on them and below them is asked to lay out, horizontally first.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public static class LayoutRebuilder
    {
        private static readonly List<RectTransform> marked = new List<RectTransform>();

        public static void MarkLayoutForRebuild(RectTransform rect)
        {
            if (rect != null && !marked.Contains(rect))
                marked.Add(rect);
        }

        public static void ForceRebuildLayoutImmediate(RectTransform rect)
        {
            if (rect == null || !rect.gameObject.activeInHierarchy)
                return;
            ILayoutController[] controllers = rect.GetComponentsInChildren<ILayoutController>(false);
            foreach (ILayoutController controller in controllers)
                controller.SetLayoutHorizontal();
            foreach (ILayoutController controller in controllers)
                controller.SetLayoutVertical();
        }

        internal static void RebuildMarked()
        {
            RectTransform[] rects = marked.ToArray();
            marked.Clear();
            foreach (RectTransform rect in rects)
                ForceRebuildLayoutImmediate(rect);
        }
    }
}
