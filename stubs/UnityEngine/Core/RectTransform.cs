// Stand-in for the Unity engine: UnityEngine.RectTransform, a transform laid out as a rectangle inside its parent's rectangle.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        internal Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        internal Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        internal Vector2 m_AnchoredPosition;
        internal Vector2 m_SizeDelta = new Vector2(100f, 100f);
        internal Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        internal RectTransform()
        {
        }

        public Vector2 anchorMin
        {
            get { return this.m_AnchorMin; }
            set { this.m_AnchorMin = value; }
        }

        public Vector2 anchorMax
        {
            get { return this.m_AnchorMax; }
            set { this.m_AnchorMax = value; }
        }

        public Vector2 anchoredPosition
        {
            get { return this.m_AnchoredPosition; }
            set { this.m_AnchoredPosition = value; }
        }

        public Vector2 sizeDelta
        {
            get { return this.m_SizeDelta; }
            set { this.m_SizeDelta = value; }
        }

        public Vector2 pivot
        {
            get { return this.m_Pivot; }
            set { this.m_Pivot = value; }
        }

        public Vector2 offsetMin
        {
            get { return this.m_AnchoredPosition - Vector2.Scale(this.m_SizeDelta, this.m_Pivot); }
            set
            {
                var offset = value - this.offsetMin;
                this.m_SizeDelta -= offset;
                this.m_AnchoredPosition += Vector2.Scale(offset, Vector2.one - this.m_Pivot);
            }
        }

        public Vector2 offsetMax
        {
            get { return this.m_AnchoredPosition + Vector2.Scale(this.m_SizeDelta, Vector2.one - this.m_Pivot); }
            set
            {
                var offset = value - this.offsetMax;
                this.m_SizeDelta += offset;
                this.m_AnchoredPosition += Vector2.Scale(offset, this.m_Pivot);
            }
        }

        public Rect rect
        {
            get
            {
                var parentSize = ParentRect().size;
                float width = parentSize.x * (this.m_AnchorMax.x - this.m_AnchorMin.x) + this.m_SizeDelta.x;
                float height = parentSize.y * (this.m_AnchorMax.y - this.m_AnchorMin.y) + this.m_SizeDelta.y;
                return new Rect(-this.m_Pivot.x * width, -this.m_Pivot.y * height, width, height);
            }
        }

        private Rect ParentRect()
        {
            var parentRect = this.m_Parent as RectTransform;
            if (parentRect != null)
                return parentRect.rect;
            if (this.m_Parent == null)
                return new Rect(0f, 0f, Screen.width, Screen.height);
            return new Rect(0f, 0f, 0f, 0f);
        }

        private Vector2 AnchorReference()
        {
            var parent = this.ParentRect();
            return new Vector2(
                parent.x + parent.width * (this.m_AnchorMin.x + (this.m_AnchorMax.x - this.m_AnchorMin.x) * this.m_Pivot.x),
                parent.y + parent.height * (this.m_AnchorMin.y + (this.m_AnchorMax.y - this.m_AnchorMin.y) * this.m_Pivot.y));
        }

        internal override Vector3 GetLocalPosition()
        {
            var reference = this.AnchorReference();
            return new Vector3(reference.x + this.m_AnchoredPosition.x, reference.y + this.m_AnchoredPosition.y, this.m_LocalPosition.z);
        }

        internal override void SetLocalPosition(Vector3 value)
        {
            var reference = this.AnchorReference();
            this.m_AnchoredPosition = new Vector2(value.x - reference.x, value.y - reference.y);
            this.m_LocalPosition = new Vector3(0f, 0f, value.z);
        }

        internal void CopyLayout(RectTransform from)
        {
            this.m_AnchorMin = from.m_AnchorMin;
            this.m_AnchorMax = from.m_AnchorMax;
            this.m_AnchoredPosition = from.m_AnchoredPosition;
            this.m_SizeDelta = from.m_SizeDelta;
            this.m_Pivot = from.m_Pivot;
        }
    }

    /// <summary>
    /// Unity's enum has many more members, such as single axes, pivot, rotation and scale; this
    /// stub keeps only None and three combined members, at the same values Unity gives them.
    /// </summary>
    [Flags]
    public enum DrivenTransformProperties
    {
        None = 0,
        AnchoredPosition = 6,
        Anchors = 3840,
        SizeDelta = 12288
    }

    public struct DrivenRectTransformTracker
    {
        private List<KeyValuePair<RectTransform, DrivenTransformProperties>> m_Driven;

        /// <summary>
        /// Add only records the pair, and nothing in this struct reads the list, so no property is
        /// kept from change; Unity's tracker makes driven properties read-only in the editor's
        /// inspector.
        /// </summary>
        public void Add(Object driver, RectTransform rectTransform, DrivenTransformProperties drivenProperties)
        {
            if (this.m_Driven == null)
                this.m_Driven = new List<KeyValuePair<RectTransform, DrivenTransformProperties>>();
            this.m_Driven.Add(new KeyValuePair<RectTransform, DrivenTransformProperties>(rectTransform, drivenProperties));
        }

        public void Clear()
        {
            if (this.m_Driven != null)
                this.m_Driven.Clear();
        }
    }
}
