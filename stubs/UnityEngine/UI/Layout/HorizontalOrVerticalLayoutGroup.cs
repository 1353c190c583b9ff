// Stand-in for the Unity engine: UnityEngine.UI.HorizontalOrVerticalLayoutGroup (settings only).
namespace UnityEngine.UI
{
    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        private float m_Spacing;

        public float spacing
        {
            get { return this.m_Spacing; }
            set { this.m_Spacing = value; }
        }
    }
}
