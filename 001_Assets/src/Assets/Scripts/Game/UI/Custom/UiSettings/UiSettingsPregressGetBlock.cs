/*
 * Requests a temporary login code from the server and shows it in a text field for a limited time.
 * The code and its timer are static, so a code fetched by one instance is shown again when the
 * block is recreated before it expires. Start chooses between showing the stored code and showing
 * the request button. Update checks for expiry while a code is held, and the coroutine fetches a
 * new code and restarts the timer.
 */
using System;
using System.Collections;
using System.Linq;
using Assets.Plugins.Async;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Buttons;
using Assets.Scripts.Game.UI.Common.Canvas;
using Assets.Scripts.Game.UI.Helpers;
using Evrino.MadDogs.Server.Api.Rest;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Custom.UiSettings
{
    public class UiSettingsPregressGetBlock : MonoBehaviour
    {
        /// <summary>
        /// A code older than this many seconds counts as expired and is hidden.
        /// </summary>
        private const int CODE_LIFE_IN_SECONDS = 15;

        [SerializeField]
        private Text titleText;
        [SerializeField]
        private UiTextButton button;
        [SerializeField]
        private InputField codeLabel;

        [SerializeField]
        private UiCanvas canvas;

        private static string loginCode;
        private static TimeElapser loginCodeTimer;

        private Coroutine<object> coroutine;

        private TimeElapser timer = new TimeElapser(false);

        public void Start()
        {
            button.SetListener(OnButtonClick);

            // loginCodeTimer is created in the same step that first stores a non-empty code. The
            // short-circuit therefore keeps the timer from being used while it is still null.
            if (string.IsNullOrEmpty(loginCode) || loginCodeTimer.TimeIsElapsed(CODE_LIFE_IN_SECONDS))
            {
                codeLabel.gameObject.Disable();
            }
            else
            {
                codeLabel.text = loginCode;
                button.gameObject.Disable();
            }
            titleText.text = titleText.text;
        }

        public void Update()
        {
            if (!string.IsNullOrEmpty(loginCode) && timer.TimeIsElapsed(1))
            {
                if (loginCodeTimer.TimeIsElapsed(CODE_LIFE_IN_SECONDS))
                {
                    loginCode = string.Empty;
                    codeLabel.gameObject.Disable();
                    button.gameObject.Enable();
                    // Clearing coroutine lets OnButtonClick start a new request.
                    coroutine = null;
                }
            }
        }

        private void OnButtonClick()
        {
            // Blocks repeat requests while coroutine is set. It is cleared when the request fails
            // or the code expires, and the button is shown again.
            if (coroutine != null)
            {
                return;
            }
            button.gameObject.Disable();
            coroutine = new Coroutine<object>(GetLoginCodeAsync());
        }

        private IEnumerable GetLoginCodeAsync()
        {
            var stragegyGameInstance = canvas.StrategyGameInstance;
            var attachLoginCodeAsync = stragegyGameInstance.PlayerApi.AttachTemporaryKeyCredentials(default(TimeSpan));
            yield return attachLoginCodeAsync.IgnoreFault();
            if (attachLoginCodeAsync.HasErrors)
            {
                canvas.UiManager.PopUpHelper.Notification("Server Error", string.Empty, "Ok");
                Debug.LogError(attachLoginCodeAsync.Error);
                coroutine = null;
                button.gameObject.Enable();
                yield break;
            }

            // Single throws unless the response holds exactly one credential.
            loginCode = attachLoginCodeAsync.GetResult().Credentials.Single().Identifier;
            codeLabel.text = loginCode;
            codeLabel.gameObject.Enable();

            // The timer is created on the first success and reused on every later one.
            if (loginCodeTimer == null)
            {
                loginCodeTimer = new TimeElapser(true);
            }
            else
            {
                loginCodeTimer.DropLastUpdateTime();
            }
        }
    }
}
