/*
 * Invokes its serializable OnPress UnityEvent the moment a pointer goes down on this object, not
 * on release, so inspector-set listeners run during the press.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Ads
{
    public class PressHandlerForWebGl : MonoBehaviour, IPointerDownHandler
    {
        public ButtonPressEvent OnPress = new ButtonPressEvent();

        public void OnPointerDown(PointerEventData eventData)
        {
            OnPress.Invoke();
        }

        [System.Serializable]
        public class ButtonPressEvent : UnityEvent
        {
            // PressDown happens, when you press down a button
        }
    }
}
