/*
 * Shows a modal notice with a title, an optional message and a row of buttons that are created at
 * runtime. Each button is instantiated from the prefab path on its type's resource attribute and
 * parented to the container. A click plays a sound, destroys the notice and then runs the caller's
 * action, if one was given.
 */
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Buttons;
using Assets.Scripts.Game.UI.Common.Buttons.BuyButton;
using Assets.Scripts.Game.UI.Common.Canvas;
using Assets.Scripts.Game.UI.Helpers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Canvases
{
    [UiResource("NotEnoughMoney/UiLockNotification")]
    [UiTopPanelIgnore]
    [UiBackButtonDisabled]
    public class UiLockNotification : UiCanvas
    {
        [SerializeField] private Text titleText;
        [SerializeField] private Text messageText;
        [SerializeField] private Transform buttonsContainer;

        /// <summary>
        /// Loads the prefab named by T's UiResource attribute and parents it to the button row.
        /// Scale is reset to one after reparenting, and the button gets this canvas as its owner.
        /// </summary>
        private T CreateButton<T>() where T : UiButtonComponent
        {
            var resource = Attributes.ResourceAttribute.GetPath<UiResourceAttribute>(typeof(T));
            var buttonPrefab = UiResourcesHelper.Load<GameObject>(resource);
            var instance = Instantiate(buttonPrefab);
            instance.transform.SetParent(buttonsContainer);
            instance.transform.localScale = Vector3.one;
            var button = instance.GetComponent<T>();
            button.UiCanvas = this;
            return button;
        }

        public UiButtonComponent AddTextButton(UiButtonStyleEnum style, string text, UnityAction action, UiSound sound = UiSound.CancelButton)
        {
            // A null or empty label falls back to the localized Cancel text.
            if (string.IsNullOrEmpty(text))
            {
                text = GameData.LocalizationStrings.CancelButton();
            }

            var button = CreateButton<UiButtonComponent>();
            button.SetStyle(style);
            button.Text = text;
            // Listeners run in the order they are added: the sound plays first, then the notice is
            // destroyed, then the caller's action runs.
            button.OnClick.AddListener(() => SoundManager.PlayUiSound(sound));
            button.OnClick.AddListener(Destroy);
            if (action != null)
            {
                button.OnClick.AddListener(action);
            }
            return button;
        }

        public string Title
        {
            set { titleText.text = value; }
        }

        public string Message
        {
            set
            {
                // Setting an empty message hides the message text instead of showing a blank line.
                if (string.IsNullOrEmpty(value))
                {
                    HideMessage();
                }
                else
                {
                    messageText.text = value;
                }
            }
        }

        public void HideMessage()
        {
            messageText.gameObject.Disable();
        }
    }
}
