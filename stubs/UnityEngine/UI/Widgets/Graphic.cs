// Stand-in for the Unity engine: UnityEngine.UI.Graphic. Keeps colour and material; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        private Color m_Color = Color.white;
        private bool m_RaycastTarget = true;
        private Material m_Material;

        public virtual Color color
        {
            get { return this.m_Color; }
            set { this.m_Color = value; }
        }

        public virtual bool raycastTarget
        {
            get { return this.m_RaycastTarget; }
            set { this.m_RaycastTarget = value; }
        }

        public virtual Material material
        {
            // With no material set, this gives null. Unity's Graphic returns its default material
            // instead.
            get { return this.m_Material; }
            set { this.m_Material = value; }
        }

        public RectTransform rectTransform
        {
            get { return this.transform as RectTransform; }
        }
    }
}
