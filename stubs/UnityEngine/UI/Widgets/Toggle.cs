// Stand-in for the Unity engine: UnityEngine.UI.Toggle; a click flips isOn, each change raises onValueChanged.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable, IPointerClickHandler
    {
        public ToggleEvent onValueChanged = new ToggleEvent();

        private bool m_IsOn;

        public bool isOn
        {
            get { return this.m_IsOn; }
            set
            {
                if (this.m_IsOn == value)
                    return;
                // Unlike Unity, the checkmark graphic and toggle group are not updated here.
                this.m_IsOn = value;
                this.onValueChanged.Invoke(value);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !this.IsActive() || !this.IsInteractable())
                return;
            this.isOn = !this.m_IsOn;
        }

        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }
    }
}
