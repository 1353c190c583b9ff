// Stand-in for the Unity engine: UnityEngine.UI.AspectRatioFitter; resizes its rectangle to the ratio (width /
// height) when enabled, changed or when its size changes.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class AspectRatioFitter : UIBehaviour, ILayoutSelfController
    {
        public enum AspectMode
        {
            None,
            WidthControlsHeight,
            HeightControlsWidth,
            FitInParent,
            EnvelopeParent
        }

        private AspectMode m_AspectMode;
        private float m_AspectRatio = 1f;

        public AspectMode aspectMode
        {
            get { return this.m_AspectMode; }
            set { this.m_AspectMode = value; this.UpdateRect(); }
        }

        public float aspectRatio
        {
            get { return this.m_AspectRatio; }
            set { this.m_AspectRatio = value; this.UpdateRect(); }
        }

        public virtual void SetLayoutHorizontal()
        {
        }

        public virtual void SetLayoutVertical()
        {
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            this.UpdateRect();
        }

        protected override void OnRectTransformDimensionsChange()
        {
            this.UpdateRect();
        }

        private void UpdateRect()
        {
            RectTransform rect = this.transform as RectTransform;
            if (!this.IsActive() || rect == null || this.m_AspectRatio <= 0f)
                return;
            switch (this.m_AspectMode)
            {
                case AspectMode.WidthControlsHeight:
                    SetSize(rect, 1, rect.rect.width / this.m_AspectRatio);
                    break;
                case AspectMode.HeightControlsWidth:
                    SetSize(rect, 0, rect.rect.height * this.m_AspectRatio);
                    break;
                case AspectMode.FitInParent:
                case AspectMode.EnvelopeParent:
                    RectTransform parent = rect.parent as RectTransform;
                    Vector2 parentSize = parent != null ? parent.rect.size : Vector2.zero;
                    rect.anchorMin = Vector2.zero;
                    rect.anchorMax = Vector2.one;
                    rect.anchoredPosition = Vector2.zero;
                    bool parentWider = parentSize.y * this.m_AspectRatio < parentSize.x;
                    Vector2 size = parentWider == (this.m_AspectMode == AspectMode.FitInParent)
                        ? new Vector2(parentSize.y * this.m_AspectRatio, parentSize.y)
                        : new Vector2(parentSize.x, parentSize.x / this.m_AspectRatio);
                    rect.sizeDelta = size - parentSize;
                    break;
            }
        }

        private static void SetSize(RectTransform rect, int axis, float size)
        {
            RectTransform parent = rect.parent as RectTransform;
            float parentSize = parent != null ? (axis == 0 ? parent.rect.width : parent.rect.height) : 0f;
            Vector2 sizeDelta = rect.sizeDelta;
            float anchored = axis == 0 ? rect.anchorMax.x - rect.anchorMin.x : rect.anchorMax.y - rect.anchorMin.y;
            if (axis == 0)
                sizeDelta.x = size - parentSize * anchored;
            else
                sizeDelta.y = size - parentSize * anchored;
            rect.sizeDelta = sizeDelta;
        }
    }
}
