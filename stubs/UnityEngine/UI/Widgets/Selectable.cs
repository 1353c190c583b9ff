// Stand-in for the Unity engine: UnityEngine.UI.Selectable. Interactable unless it or an enclosing CanvasGroup
// says otherwise; state tints are kept, not drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        private bool m_Interactable = true;
        private ColorBlock m_Colors = ColorBlock.defaultColorBlock;
        private Graphic m_TargetGraphic;

        public bool interactable
        {
            get { return this.m_Interactable; }
            set { this.m_Interactable = value; }
        }

        public ColorBlock colors
        {
            get { return this.m_Colors; }
            set { this.m_Colors = value; }
        }

        // As the editor does when the component is added, the graphic on the same object is the default target.
        public Graphic targetGraphic
        {
            get
            {
                if (this.m_TargetGraphic == null)
                    this.m_TargetGraphic = this.GetComponent<Graphic>();
                return this.m_TargetGraphic;
            }
            set { this.m_TargetGraphic = value; }
        }

        public virtual bool IsInteractable()
        {
            return this.m_Interactable && CanvasGroup.Allows(this.transform, true);
        }
    }
}
