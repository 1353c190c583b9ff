// Stand-in for the Unity engine: UnityEngine.UI.LayoutGroup. Keeps its settings; there is no layout pass, so
// children keep the places they are given.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        private RectOffset m_Padding = new RectOffset();
        private TextAnchor m_ChildAlignment;

        public RectOffset padding
        {
            get { return this.m_Padding; }
            set { this.m_Padding = value; }
        }

        public TextAnchor childAlignment
        {
            get { return this.m_ChildAlignment; }
            set { this.m_ChildAlignment = value; }
        }
    }
}
