// Stand-in for the Unity engine: UnityEngine.Behaviour, a component that can be enabled and disabled.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool m_Enabled = true;
        internal bool m_Awoken;
        internal bool m_Started;
        internal bool m_EnableNotified;

        public bool enabled
        {
            get { return this.m_Enabled; }
            set
            {
                if (this.m_Enabled == value)
                    return;
                this.m_Enabled = value;
                Lifecycle.RefreshEnabled(this);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return this.m_Enabled && this.m_GameObject != null && this.m_GameObject.m_ActiveInHierarchy && !this.m_GameObject.m_IsPrefab; }
        }
    }
}
