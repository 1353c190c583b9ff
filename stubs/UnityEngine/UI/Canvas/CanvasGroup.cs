// Stand-in for the Unity engine: UnityEngine.CanvasGroup; its flags gate interaction and raycasts below it.
namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        private float m_Alpha = 1f;
        private bool m_Interactable = true;
        private bool m_BlocksRaycasts = true;

        public float alpha
        {
            get { return this.m_Alpha; }
            set { this.m_Alpha = Mathf.Clamp01(value); }
        }

        public bool interactable
        {
            get { return this.m_Interactable; }
            set { this.m_Interactable = value; }
        }

        public bool blocksRaycasts
        {
            get { return this.m_BlocksRaycasts; }
            set { this.m_BlocksRaycasts = value; }
        }

        /// <summary>
        /// Every ancestor is checked, since this stub has no ignoreParentGroups flag, which in
        /// Unity stops the walk at a group.
        /// </summary>
        internal static bool Allows(Transform transform, bool interaction)
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
                {
                    if (group.enabled && !(interaction ? group.m_Interactable : group.m_BlocksRaycasts))
                        return false;
                }
            }

            return true;
        }
    }
}
