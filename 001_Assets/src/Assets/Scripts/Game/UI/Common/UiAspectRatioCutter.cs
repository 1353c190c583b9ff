/*
 * A layout self-controller that stretches its RectTransform over the parent and then sets
 * sizeDelta so the rect reaches a size derived from the parent size and the aspect ratio. The rect
 * is recalculated when the component is enabled, when its own dimensions change and when the ratio
 * changes. While it is active, the tracker drives anchors, anchored position and size delta so
 * they can't be edited by hand. On disable, the tracker is released and a layout rebuild is
 * requested.
 */
namespace Assets.Scripts.Game.UI.Common
{
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    [ExecuteInEditMode]
    [RequireComponent(typeof(RectTransform))]
    public class UiAspectRatioCutter : UIBehaviour, ILayoutSelfController
    {
        [SerializeField]
        private float m_AspectRatio = 1.33333f;

        [System.NonSerialized]
        private RectTransform m_Rect;

        private DrivenRectTransformTracker m_Tracker;

        protected UiAspectRatioCutter()
        {
        }

        public float aspectRatio
        {
            get { return this.m_AspectRatio; }
            set
            {
                // SetDirty runs only when SetStruct reports the value actually changed.
                if (UiSetPropertyUtility.SetStruct(ref this.m_AspectRatio, value))
                    this.SetDirty();
            }
        }

        private RectTransform rectTransform
        {
            get
            {
                if (this.m_Rect == null)
                    this.m_Rect = this.GetComponent<RectTransform>();

                return this.m_Rect;
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            this.SetDirty();
        }

        protected override void OnDisable()
        {
            this.m_Tracker.Clear();
            // Marks the layout for rebuild so the released rect is laid out again without this
            // component's sizes.
            LayoutRebuilder.MarkLayoutForRebuild(this.rectTransform);
            base.OnDisable();
        }

        protected override void OnRectTransformDimensionsChange()
        {
            this.UpdateRect();
        }

        private void UpdateRect()
        {
            // Returns before touching the tracker when inactive, so a disabled component drives
            // nothing.
            if (!IsActive())
                return;
            m_Tracker.Clear();

            m_Tracker.Add(this, rectTransform,
                DrivenTransformProperties.AnchoredPosition |
                DrivenTransformProperties.Anchors |
                DrivenTransformProperties.SizeDelta);

            // With anchors spanning 0 to 1, sizeDelta becomes the difference from the parent size.
            rectTransform.anchorMin = Vector2.zero;
            rectTransform.anchorMax = Vector2.one;
            rectTransform.anchoredPosition = Vector2.zero;
            Vector2 sizeDelta = Vector2.zero;
            Vector2 screenSize = GetParentSize();
            // Example with ratio 1.33333: for a 1600x900 parent, 1200 < 1600, so only y changes by
            // 700 and the rect is 1600x1600. For an 800x900 parent, both sides become 1200, so
            // sizeDelta is (400, 300).
            if (screenSize.y * m_AspectRatio < screenSize.x)
            {
                sizeDelta.y = GetSizeDeltaToProduceSize(screenSize.x, 1);
            }
            else
            {
                sizeDelta.x = GetSizeDeltaToProduceSize(screenSize.y * m_AspectRatio, 0);
                sizeDelta.y = GetSizeDeltaToProduceSize(screenSize.y * m_AspectRatio, 1);
            }

                    rectTransform.sizeDelta = sizeDelta;
        }
    
    float GetSizeDeltaToProduceSize(float size, int axis)
        {
            // Subtracts the part of the size the anchors already supply: the parent size on that
            // axis times the anchor span, which is 1 here.
            return size - GetParentSize()[axis] * (rectTransform.anchorMax[axis] - rectTransform.anchorMin[axis]);
        }

        Vector2 GetParentSize()
        {
            RectTransform parent = rectTransform.parent as RectTransform;
            // Without a RectTransform parent the size is zero, which yields a zero sizeDelta.
            if (!parent)
                return Vector2.zero;
            return parent.rect.size;
        }

        /// <summary>
        /// Required by ILayoutSelfController; all sizing happens in UpdateRect instead.
        /// </summary>
        public virtual void SetLayoutHorizontal()
        {
        }

        public virtual void SetLayoutVertical()
        {
        }

        protected void SetDirty()
        {
            if (!IsActive())
                return;

            this.UpdateRect();
        }
    }
}
