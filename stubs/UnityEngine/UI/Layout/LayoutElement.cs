// Stand-in for the Unity engine: UnityEngine.UI.LayoutElement; -1 means "not set".
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class LayoutElement : UIBehaviour
    {
        private float m_MinWidth = -1f;
        private float m_PreferredWidth = -1f;
        private float m_PreferredHeight = -1f;

        public virtual float minWidth
        {
            get { return this.m_MinWidth; }
            // Setting a size here only stores it. Unity's LayoutElement also marks the layout for
            // rebuild when a value changes.
            set { this.m_MinWidth = value; }
        }

        public virtual float preferredWidth
        {
            get { return this.m_PreferredWidth; }
            set { this.m_PreferredWidth = value; }
        }

        public virtual float preferredHeight
        {
            get { return this.m_PreferredHeight; }
            set { this.m_PreferredHeight = value; }
        }
    }
}
