/*
 * Drives a support screen that collects a sender address and a message, checks them, and sends
 * them as a JSON mail payload through the server's issue-report call. Initialize wires the send
 * and language buttons and caches the canvas helper that the check and result popups use, so it
 * must run before any send. OnSendPressed checks connectivity, trims and normalizes the input,
 * shows a popup for a bad address or an empty message, then builds the payload.
 * SendEmailFromServer raises the sendingEmail flag, which blocks repeat sends until EmailSended
 * clears it and reports the outcome. The public link handlers share one path that plays a click
 * and then opens a URL after a short delay.
 */
using System.Collections;
using Assets.Plugins.Async;
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.UI;
using Assets.Scripts.Game.UI.Canvases;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Buttons;
using Assets.Scripts.Game.UI.Common.Canvas;
using Evrino.MadDogs.GameParameters;
using UnityEngine;
using UnityEngine.UI;
using BuyButton = Assets.Scripts.Game.UI.Common.Buttons.BuyButton;

namespace Game.UI.Canvases
{
  [UiTopPanelDisabled]
  [UiResource("ContactSupport/UiContactSupport")]
  public class UiContactSupport : UiCanvas
  {
    #region Consts

    const string EmailTo = "support@studio.example";

    #endregion

    public override void Initialize()
    {
      base.Initialize();

      this.canvasManager = this.UiCanvasManager;

      this.sendButton.onClick.AddListener(this.OnSendPressed);
      string language = this.UiManager.CustomState.GetString("Language", "DefaultValue");

      // Both social buttons are hidden when no language was saved, or when the saved one equals
      // the first entry of the supported language list.
      if (language == "DefaultValue" || language == StrategyGameInstance.GameData.SupportedLanguages[0])
      {
        this.okButton.gameObject.Disable();
        this.vkButton.gameObject.Disable();
      }

      // Each language button passes its own fixed language code to ChangeLanguage.
      this.russianLanguageButton.onClick.AddListener(() => ChangeLanguage(GameData.Languages.ru_RU));
      this.englishLanguageButton.onClick.AddListener(() => ChangeLanguage(GameData.Languages.en_US));
    }

    private void ChangeLanguage(string language)
    {
      SoundManager.PlayUiSound(UiSound.SimpleButtonClick);
      UiManager uiManager = this.UiManager;
      uiManager.SetCurrentLanguage(language, true);

      // Leaving the screen and then redirecting back to it rebuilds this screen after the language
      // is set with the second argument true.
      uiManager.UiScreenManager.OnBackPressed();

      uiManager.UiScreenManager.RedirectTo(UiScreen.UiContactSupport, null, false, false);
    }

    private void OnSendPressed()
    {
      SoundManager.PlayUiSound(UiSound.SimpleButtonClick);

      // Ignores presses while an earlier send still waits for its server reply.
      if (this.sendingEmail)
        return;

      // With no connection the press just returns, and no popup is shown.
      bool isInternetAvailable = Utils.ConnectionStatusChecker.CheckInternetAvailability();
      if (!isInternetAvailable)
      {
        this.sendingEmail = false;
        return;
      }

      string fromEmail = this.emailInputField.text;
      string message = this.messageInputField.text;

      fromEmail = fromEmail.Trim();
      message = message.Trim();

      // Normalize uses Unicode form C, so composed and decomposed forms of a character are sent
      // the same way.
      fromEmail = fromEmail.Normalize();
      message = message.Normalize();

      // The '@' test rejects most bad input cheaply before the regex runs.
      if (string.IsNullOrEmpty(fromEmail) || !fromEmail.Contains("@") || !this.IsEmail(fromEmail))
      {
        UiConfirm uiConfirm = this.canvasManager.GetOrCreatePopup<UiConfirm>();
        uiConfirm.Title = StrategyGameInstance.GameData.LocalizationStrings.EmailSupportWrongEmailTitle();
        uiConfirm.Message = StrategyGameInstance.GameData.LocalizationStrings.EmailSupportWrongEmailDescription();

        uiConfirm.AddTextButton(BuyButton.UiButtonStyleEnum.Green, StrategyGameInstance.GameData.LocalizationStrings.PopUpEmailSendOkButton(),
            () => { }, UiSound.OkButton, false);
        return;
      }

      if (string.IsNullOrEmpty(message))
      {
        UiConfirm uiConfirm = this.canvasManager.GetOrCreatePopup<UiConfirm>();
        uiConfirm.Title = StrategyGameInstance.GameData.LocalizationStrings.EmailSupportEmptyMessageTitle();
        uiConfirm.Message = StrategyGameInstance.GameData.LocalizationStrings.EmailSupportEmptyMessageDescription();

        uiConfirm.AddTextButton(BuyButton.UiButtonStyleEnum.Green, StrategyGameInstance.GameData.LocalizationStrings.PopUpEmailSendOkButton(),
            () => { }, UiSound.OkButton, false);
        return;
      }

      // The subject is the profile name and id joined by '#', e.g. "Rex#42".
      string nickname = StrategyGameInstance.ProfileInfo.Name + "#" + StrategyGameInstance.ProfileInfo.Id;
      // The JSON is built by hand, and only the user-supplied parts pass through EscapeJson; the
      // fixed recipient constant is inserted as it stands.
      string emailData = "{\"personalizations\": [" +
                            "{\"to\": [" +
                              "{\"email\": \"" + EmailTo + "\"}" +
                            "]}" +
                          "]," +
                          "\"from\": {" +
                            "\"email\": \"" + EscapeJson(fromEmail) + "\"" +
                          "}," +
                          "\"subject\": \"" + EscapeJson(nickname) + "\"," +
                          "\"content\": [" +
                            "{\"type\": \"text/plain\", " +
                            "\"value\": \"" + EscapeJson(message) + "\"}" +
                          "]}";

        this.SendEmailFromServer(emailData);
    }

    private static string EscapeJson(string value)
    {
      if (value == null)
        return string.Empty;

      // Backslashes are doubled first, so the backslashes added by the later replacements are not
      // doubled again; e.g. a"b followed by a newline becomes a\"b\n. Other control characters are
      // left as they are.
      return value.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", "\\r").Replace("\n", "\\n").Replace("\t", "\\t");
    }

    /// <summary>
    /// Case-insensitive match over the whole string: a local part of dot-separated atoms, then one
    /// or more domain labels each followed by a period, then a final label. Labels may hold hyphens
    /// but may not start or end with one.
    /// </summary>
    private bool IsEmail(string email)
    {
      string emailRegex = @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z";
      return System.Text.RegularExpressions.Regex.IsMatch(email, emailRegex, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
    }

    private void SendEmailFromServer(string emailData)
    {
      this.sendingEmail = true;

      // The flag is set before the request, so a second press during the wait returns early.
      StrategyGameInstance.ServerApi.SendIssueReport(string.Empty, "SupportEmail", emailData, null)
                          .ContinueWith(new ActionContinuation<System.Uri>((Promise<System.Uri> p) => this.EmailSended(p.GetResult())));
      return;
    }

    private void EmailSended(System.Uri logsPath)
    {
      this.sendingEmail = false;

      this.emailInputField.text = string.Empty;
      this.messageInputField.text = string.Empty;
      // The inputs are cleared and the flag is reset whatever the result, but the result popup is
      // skipped entirely if another UiConfirm is already open.
      UiConfirm existedItemPopup = this.UiCanvasManager.FindCanvas<UiConfirm>();
      if (existedItemPopup != null)
        return;

      UiConfirm uiConfirm = this.canvasManager.GetOrCreatePopup<UiConfirm>();

      // Success is read from the returned Uri text containing "True", the text of bool.ToString();
      // any other text shows the failure popup.
      if (logsPath.ToString().Contains(true.ToString()))
      {
        uiConfirm.Title = StrategyGameInstance.GameData.LocalizationStrings.PopUpEmailSendTitle();
        uiConfirm.Message = StrategyGameInstance.GameData.LocalizationStrings.PopUpEmailSendDescription();
      }
      else
      {
        uiConfirm.Title = StrategyGameInstance.GameData.LocalizationStrings.PopUpEmailNotSendTitle();
        uiConfirm.Message = StrategyGameInstance.GameData.LocalizationStrings.EmailSupportSendFailed();
      }

      uiConfirm.AddTextButton(BuyButton.UiButtonStyleEnum.Green, StrategyGameInstance.GameData.LocalizationStrings.PopUpEmailSendOkButton(),
               () => { }, UiSound.OkButton, false);
    }

    public void OnPrivacyPressed()
    {
      this.OpenUrl("http://www.studio.example/privacy_policy.html");
    }

    public void OnTermsPressed()
    {
      this.OpenUrl("http://www.studio.example/terms_of_service.html");
    }

    public void OnFacebookPressed()
    {
      this.OpenUrl("https://www.facebook.com/examplegamepage/");
    }

    public void OnVkPressed()
    {
      this.OpenUrl("https://vk.com/club000000000");
    }

    public void OnOkPressed()
    {
      this.OpenUrl("https://ok.ru/group/00000000000000");
    }

    public void OnSiteLinkPressed()
    {
      this.OpenUrl("https://game.example/");
    }

    private void OpenUrl(string url)
    {
      SoundManager.PlayUiSound(UiSound.SimpleButtonClick);
      this.StartCoroutine(this.OpenUrlCoroutine(url));
    }

    private IEnumerator OpenUrlCoroutine(string url)
    {
      // WaitForSeconds counts scaled game time, so the click sound started in OpenUrl begins about
      // 0.2 seconds before the URL opens.
      yield return new WaitForSeconds(0.2f);
      Application.OpenURL(url);
    }

    [SerializeField]
    InputField emailInputField;

    [SerializeField]
    InputField messageInputField;

    [SerializeField]
    Button sendButton;

    [SerializeField]
    Button privacyButton;

    [SerializeField]
    Button termsButton;

    [SerializeField]
    private Button okButton;

    [SerializeField]
    private Button vkButton;

    [SerializeField]
    private Button facebookButton;

    [SerializeField]
    private Button siteButton;

    [SerializeField]
    private Button russianLanguageButton;

    [SerializeField]
    private Button englishLanguageButton;

    /// <summary>
    /// Taken from UiCanvasManager in Initialize and null until then.
    /// </summary>
    UiCanvasHelper canvasManager;

    /// <summary>
    /// True only between SendEmailFromServer and EmailSended.
    /// </summary>
    private bool sendingEmail = false;
  }
}
