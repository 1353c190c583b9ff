/*
 * Lets the player enter a promo code. As in the login block, the first button press only reveals
 * the hidden input field. A later press with non-empty text sends the code through the current
 * player API and keeps the returned promise. OnRequestEnded, attached with ContinueWith, shows one
 * of three notifications (server error, accepted or rejected), clears the promise and re-enables
 * the button.
 */
using Assets.Plugins.Async;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Buttons;
using Assets.Scripts.Game.UI.Common.Canvas;
using Evrino.MadDogs.Server.Api.Rest;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Custom.UiSettings
{
    public class UiSettingsPromoBlock : MonoBehaviour
    {
        [SerializeField]
        private Text titleText;
        [SerializeField]
        private UiTextButton button;
        [SerializeField]
        private InputField inputField;
        [SerializeField]
        private UiCanvas canvas;

        /// <summary>
        /// Non-null while a request is pending; OnButtonClick checks it so a second request can't
        /// start until OnRequestEnded clears it.
        /// </summary>
        private Promise<SuccessResponse> promise;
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
        
         private void OnButtonClick()
        {
             if (inputField.gameObject.activeSelf && promise == null && !string.IsNullOrEmpty(inputField.text)){
                // The button is disabled first, so it can't be clicked again while the request is
                // out.
                button.SetInteractable(false);
                promise = canvas.StrategyGameInstance.PlayerApi.ActivatePromoCode(inputField.text);
                promise.ContinueWith(OnRequestEnded);
             }
             else
             {
                inputField.gameObject.Enable();
                button.SetInteractable(!string.IsNullOrEmpty(inputField.text));
             }
        }
 

        private void OnRequestEnded(Promise<SuccessResponse> p)
        {
            if (p.HasErrors)
            {
                Debug.LogError(promise.Error);
                canvas.UiManager.PopUpHelper.Notification("Server Error", string.Empty, "Ok");
                
            }
            else
            {
                var result = p.GetResult();
                // A request that finishes without errors can still report through Success that the
                // code was not accepted, and that case gets its own message.
                if(result.Success){
                    canvas.UiManager.PopUpHelper.Notification("We get something", string.Empty, "Ok");
                }else{
                    canvas.UiManager.PopUpHelper.Notification("Promo code is Wrong", string.Empty, "Ok");
                }
            }
            promise = null;
            // This runs for every outcome, so another code can be sent once this one has an
            // answer.
            button.SetInteractable(true);
        }
    }
}
