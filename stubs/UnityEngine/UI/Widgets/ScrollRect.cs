// Stand-in for the Unity engine: UnityEngine.UI.ScrollRect. Keeps the scroll position; setting it moves the
// content by the part that does not fit the view (content anchored top-left) and raises onValueChanged. There is
// no dragging or inertia, so velocity changes only when set.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();

        private RectTransform m_Content;
        private RectTransform m_Viewport;
        private Vector2 m_NormalizedPosition = new Vector2(0f, 1f);

        public RectTransform content
        {
            get { return this.m_Content; }
            set { this.m_Content = value; }
        }

        public RectTransform viewport
        {
            get { return this.m_Viewport; }
            set { this.m_Viewport = value; }
        }

        public Vector2 velocity { get; set; }

        public Vector2 normalizedPosition
        {
            // This returns the stored value. Unity's ScrollRect works the position out from the
            // content and view bounds, so there a content that fits its view reads 0 or 1 whatever
            // was set.
            get { return this.m_NormalizedPosition; }
            set { this.SetPosition(value); }
        }

        public float horizontalNormalizedPosition
        {
            get { return this.m_NormalizedPosition.x; }
            set { this.SetPosition(new Vector2(value, this.m_NormalizedPosition.y)); }
        }

        public float verticalNormalizedPosition
        {
            get { return this.m_NormalizedPosition.y; }
            set { this.SetPosition(new Vector2(this.m_NormalizedPosition.x, value)); }
        }

        public void StopMovement()
        {
            this.velocity = Vector2.zero;
        }

        private void SetPosition(Vector2 value)
        {
            value = new Vector2(Mathf.Clamp01(value.x), Mathf.Clamp01(value.y));
            if (value == this.m_NormalizedPosition)
                return;
            this.m_NormalizedPosition = value;
            RectTransform view = this.m_Viewport != null ? this.m_Viewport : this.transform as RectTransform;
            if (this.m_Content != null && view != null)
            {
                Vector2 hidden = this.m_Content.rect.size - view.rect.size;
                this.m_Content.anchoredPosition = new Vector2(
                    -Mathf.Max(0f, hidden.x) * value.x,
                    Mathf.Max(0f, hidden.y) * (1f - value.y));
            }
            // The event is raised at once, inside the setter. Unity's ScrollRect raises
            // onValueChanged from its late update, once it sees that the content or view has
            // moved.
            this.onValueChanged.Invoke(value);
        }

        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }
    }
}
