/*
 * Lets the player type a login code and sign in again with it. Start hides the input field and
 * wires up the button and the field's change event. The first button press only reveals the field,
 * and a later press with non-empty text starts ReLoginiIthCodeAsync as a coroutine. That routine
 * asks the server API of the canvas's current StrategyGameInstance to authenticate with the code.
 * On success it replaces that instance with a new StrategyGameInstance component on the same game
 * object, then redirects to the city map screen.
 */
using System.Collections;
using Assets.Plugins.Async;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Buttons;
using Assets.Scripts.Game.UI.Common.Canvas;
using UnityEngine;
using UnityEngine.UI;


namespace Assets.Scripts.Game.UI.Custom.UiSettings
{
    public class UiSettingsPregressLoadBlock : MonoBehaviour
    {
        [SerializeField]
        private Text titleText;
        [SerializeField]
        private UiTextButton button;
        [SerializeField]
        private InputField inputField;
        [SerializeField]
        private UiCanvas canvas;

        private Coroutine<object> coroutine;

        public void Start()
        {
            inputField.gameObject.Disable();
            button.SetListener(OnButtonClick);
            inputField.onValueChanged.AddListener(OnInputValueChanged);
            titleText.text = titleText.text;
        }

        private void OnInputValueChanged(string newValue)
        {
            button.SetInteractable(!string.IsNullOrEmpty(newValue));
        }

        /// <summary>
        /// A press while the field is hidden, or while its text is empty, takes the else branch: it
        /// shows the field and enables the button only if text is already there, so the first press
        /// never starts a login.
        /// </summary>
        private void OnButtonClick()
        {
            if (inputField.gameObject.activeSelf && coroutine == null && !string.IsNullOrEmpty(inputField.text))
            {
                // The button stays disabled while the login runs, and the coroutine field is
                // cleared only when the login fails, so only one login attempt runs at a time.
                button.SetInteractable(false);
                coroutine = new Coroutine<object>(ReLoginiIthCodeAsync(inputField.text));
            }
            else
            {
                inputField.gameObject.Enable();
                button.SetInteractable(!string.IsNullOrEmpty(inputField.text));
            }
        }

        private IEnumerable ReLoginiIthCodeAsync(string loginCode)
        {
            var stragegyGameInstance = canvas.StrategyGameInstance as StrategyGameInstance;
            var serverApi = stragegyGameInstance.ServerApi;
            var loginWithCodeAsync = serverApi.TemporaryKeyAuthenticate(loginCode);
            // Waits until the authentication request finishes; failure is then read from HasErrors
            // below instead of stopping the routine here.
            yield return loginWithCodeAsync.IgnoreFault();
            if (loginWithCodeAsync.HasErrors)
            {
                canvas.UiManager.PopUpHelper.Notification("Server Error", string.Empty, "Ok");
                Debug.LogError(loginWithCodeAsync.Error);
                coroutine = null;
                button.SetInteractable(!string.IsNullOrEmpty(inputField.text));
                yield break;
            }
            var playerApi = loginWithCodeAsync.GetResult();

            // The new instance is added before the old one is destroyed, so the player API from
            // the login and the old GameSettings can still be copied across; Unity applies Destroy
            // on a component at the end of the frame.
            var newStrategyGameInstance = stragegyGameInstance.gameObject.AddComponent<StrategyGameInstance>();
            newStrategyGameInstance.PlayerApi = playerApi;
            newStrategyGameInstance.GameSettings = stragegyGameInstance.GameSettings;
            Destroy(stragegyGameInstance);
            // The redirect to the city map runs only after the coroutine runner resumes the
            // routine past this yield.
            yield return newStrategyGameInstance;
            canvas.UiManager.UiScreenManager.RedirectTo(UiScreen.UiCityMap);
        }
    }
}
