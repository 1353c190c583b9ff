/*
 * A Unity canvas form for creating a clan, which SetEditMode turns into a form for editing or
 * dismissing the player's current clan. Initialize fills the dropdowns from game data, builds
 * emblem toggles for 20 icon strings shown ten per page, and wires listeners so that name,
 * description, dropdown and emblem changes all end in CheckButtonValidity. That method gates the
 * create/save button on the name and description regexes and, in edit mode, also sets the price
 * and requires that something differs from UiManager.ClanInfo. Creating sends one PlayerApi
 * request handled by OnClanCreated; editing runs ChangeClan across frames and sends only changed
 * fields; dismissing confirms first and then calls the clan's DismissClan. Dropdown indexes map
 * back through the dictionary keys, clanRequirements and countriesList, so those must keep the
 * order their options were built in, and SetEditMode must run after Initialize.
 */
namespace Assets.Scripts.Game.UI.Canvases
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using Assets.Scripts.Game.Attributes;
    using Assets.Scripts.Game.UI.Common;
    using Assets.Scripts.Game.UI.Common.Buttons.BuyButton;
    using Assets.Scripts.Game.UI.Common.Labels;
    using Assets.Scripts.Game.UI.DataOwner;
    using Assets.Scripts.Game.UI.DataOwner.Components.Other;
    using Assets.Scripts.Game.UI.Helpers;
    using Assets.Scripts.Game.UI.Common.Canvas;
    using Assets.Scripts.Game.UI.Utils;
    using Assets.Plugins.Async;
    using Evrino.MadDogs.Server.Api.Channels.ClanRoom;
    using Evrino.MadDogs.Server.Api.Rest;
    using Evrino.MadDogs.GameParameters;
    using UnityEngine;
    using UnityEngine.UI;

    [UiResource("Clans/UiCreateClan")]
    public class UiCreateClan : UiCanvas
    {
        [SerializeField]
        private InputField clanNameInputField;
        [SerializeField]
        private InputField clanDescriptionInputField;
        [SerializeField]
        private Dropdown clanTypeDropdown;
        [SerializeField]
        private Dropdown clanRequirementsDropdown;
        [SerializeField]
        private Dropdown clanPlaceDropdown;
        [SerializeField]
        private UiBuyButtonComponent createButton;
        [SerializeField]
        private UiButtonComponent dismissButton;
        [SerializeField]
        private Text descriptionTitle;
        [SerializeField]
        private UiToggleDataOwner toggleDataOwner;
        [SerializeField]
        private UiToggleComponent toggleComponent;
        [SerializeField]
        private Text titleText;
        [SerializeField]
        private Button left;
        [SerializeField]
        private Button right;
        [SerializeField]
        private UiLabel nameErrorLabel;
        [SerializeField]
        private GameObject descriptionErrorGameObject;

        /// <summary>
        /// Used both as the description input's character limit and as the maximum shown in the
        /// character counter, so the two always agree.
        /// </summary>
        private readonly int descriptionLimit = 120;
        /// <summary>
        /// The type dropdown's options and the code turning a dropdown index back into a membership
        /// condition both enumerate this same dictionary's keys, so index 0 maps to the first key,
        /// Free.
        /// </summary>
        private Dictionary<ClanMembershipConditions, string> clanTypesDictionary;

        /// <summary>
        /// CheckButtonValidity reads this flag; SetEditMode sets it to true just before its own
        /// validity check.
        /// </summary>
        private bool isEditMode;
        /// <summary>
        /// Configured in Initialize with the left/right buttons, ClanEmblemPageUpdate as the
        /// page-change callback and a page size of 10.
        /// </summary>
        private UiPagination pagination = new UiPagination();

        /// <summary>
        /// Icon strings for emblems 1 to 20; each emblem toggle takes one as its name, and the
        /// selected toggle's name is what gets sent as the clan picture.
        /// </summary>
        private List<string> clanEmblems = new List<string>();

        /// <summary>
        /// Score thresholds parsed from a comma-separated setting; the requirements dropdown index
        /// is a direct index into this list.
        /// </summary>
        private List<int> clanRequirements;
        private UiPool<UiToggleComponent> togglePool;
        private Regex nameRegex;
        private Regex descriptionRegex;
        /// <summary>
        /// Clan locations sorted by name; the place dropdown index selects an entry here, whose Id
        /// is sent to the server.
        /// </summary>
        private List<ClanLocation> countriesList;
        /// <summary>
        /// Kept only so the creation cost can be reported to analytics after a create or an edit.
        /// </summary>
        private ItemWithQuantity clanCreatePrice;

        public bool IsEditMode;

        /// <summary>
        /// Sets up the form in create mode; the steps that read the regexes or the pool depend on
        /// them being assigned earlier in this method.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            this.clanTypesDictionary = new Dictionary<ClanMembershipConditions, string>
            {
                {ClanMembershipConditions.Free, Localization.ClanTypeOpen()},
                {ClanMembershipConditions.Closed, Localization.ClanTypeClosed()},
            };

            // Name changes go through OnNameChanged, which also forces the text to upper case.
            this.clanNameInputField.onValueChanged.AddListener(this.OnNameChanged);

            this.clanDescriptionInputField.onValueChanged.AddListener(this.OnDescriptionChanged);
            this.clanDescriptionInputField.characterLimit = this.descriptionLimit;

            this.createButton.OnClick.AddListener(this.OnCreateClicked);

            // Option order follows the dictionary, so Open comes before Closed.
            this.clanTypeDropdown.options = this.clanTypesDictionary.Select(v => new Dropdown.OptionData { text = v.Value }).ToList();

            // For a setting of "0,100,500" this gives [0, 100, 500] and options "0", "100", "500";
            // an empty entry such as from "0,,5" makes int.Parse throw and stops Initialize.
            this.clanRequirements = GameData.ClanSettings.JoinScoreRequirements.Split(new[] { ',' }).Select(int.Parse).ToList();
            this.clanRequirementsDropdown.options = this.clanRequirements.Select(i => new Dropdown.OptionData { text = i.ToString() }).ToList();

            this.countriesList = GameData.GetClanLocations(false).ToList();
            // An ordinal comparison orders by character code, so upper-case names come before
            // lower-case ones, e.g. "Zambia" before "austria".
            this.countriesList.Sort((a, b) => string.CompareOrdinal(a.Name, b.Name));
            clanPlaceDropdown.options = this.countriesList.Select(
                country => new Dropdown.OptionData { text = country.Name }).ToList();

            this.clanTypeDropdown.onValueChanged.AddListener(this.OnDropDownChanged);
            this.clanRequirementsDropdown.onValueChanged.AddListener(this.OnDropDownChanged);
            this.clanPlaceDropdown.onValueChanged.AddListener(this.OnDropDownChanged);

            this.pagination.Init(this.left, this.right, this.ClanEmblemPageUpdate, 10);

            // Toggles for the emblem grid are taken from this pool, which is built from the
            // serialized template toggle.
            this.togglePool = new UiPool<UiToggleComponent>(this.toggleComponent, false);
            // The loop runs with i from 1 to 20 inclusive, giving 20 emblem strings.
            for (int i = 1; i <= 20; i++)
            {
                this.clanEmblems.Add(UiClanIconHelper.GetIconString(i));
            }

            // Page count must be known before the first page is drawn so the navigation buttons
            // have the right range.
            this.pagination.CalculateMaxPages(this.clanEmblems.Count);
            this.ClanEmblemPageUpdate();

            // The dismiss button is only for edit mode; SetEditMode shows it again.
            this.dismissButton.gameObject.Disable();

            // In create mode the price is set once here; CheckButtonValidity only changes it in
            // edit mode.
            this.createButton.SetPrice(GameData.ClanSettings.CreationCost);
            this.clanCreatePrice = GameData.ClanSettings.CreationCost;

            this.titleText.text = Localization.UiClanCreateTitle();
            this.createButton.Text = Localization.UiClanCreateButton();
            this.dismissButton.Text = Localization.UiClanDismissClanButton();

            // The regexes have to be loaded before the two calls below, which pass empty strings
            // through IsMatch to set the counter to 0 and the initial error indicators.
            this.nameRegex = GameData.ClanSettings.GetNameRegex();
            this.descriptionRegex = GameData.ClanSettings.GetDescriptionRegex();
            this.OnDescriptionChanged(string.Empty);
            this.OnNameChanged(string.Empty);
            // The limit of 14 matches the "3" to "14" range shown in the name error text.
            this.clanNameInputField.characterLimit = 14;
            this.clanDescriptionInputField.characterLimit = this.descriptionLimit;

            // Validity is checked again whenever a different emblem toggle gets selected.
            this.CheckButtonValidity();
            this.toggleDataOwner.OnSelect.AddListener(this.CheckButtonValidity);

            this.UiManager.AnaliticsController.ClanCreateUiOpen();
        }

        private void OnDropDownChanged(int value)
        {
            this.CheckButtonValidity();
        }

        /// <summary>
        /// Redraws the emblem toggles for the current page and selects the first one, so turning a
        /// page also changes the chosen emblem.
        /// </summary>
        private void ClanEmblemPageUpdate()
        {
            // Resetting the pool lets the toggles be handed out again from the start, so each page
            // reuses the same objects.
            this.togglePool.Reset();
            foreach (string iconString in this.pagination.Cut(this.clanEmblems))
            {
                var toggle = this.togglePool.GetNextElement();
                toggle.GetComponent<Image>().sprite = UiClanIconHelper.GetIcon(iconString);
                toggle.name = iconString;
            }

            // Selecting raises toggleDataOwner.OnSelect, which reruns CheckButtonValidity.
            this.toggleDataOwner.Select(this.togglePool.First());
        }

        private void OnDescriptionChanged(string description)
        {
            // Shows the current length against the limit, for example "37" of "120".
            this.descriptionTitle.text = Localization.UiClanDescriptionIndicator(description.Length.ToString(), this.descriptionLimit.ToString());

            // The error object stays visible for as long as the description fails the regex,
            // including the empty text passed in from Initialize.
            this.descriptionErrorGameObject.SetActiveFast(!this.descriptionRegex.IsMatch(description));
            this.CheckButtonValidity();
        }

        /// <summary>
        /// Keeps the name in upper case and refreshes the error label and the button state.
        /// </summary>
        private void OnNameChanged(string clanName)
        {
            clanName = clanName.ToUpper();
            // Setting the text raises onValueChanged again and re-enters this method with the
            // already upper-cased string, where this comparison is false, so the recursion stops
            // after one level.
            if (this.clanNameInputField.text != clanName)
            {
                this.clanNameInputField.text = clanName;
            }

            this.nameErrorLabel.gameObject.SetActiveFast(!this.nameRegex.IsMatch(clanName));
            // For an empty name the label gets no message, although whether it is shown still
            // follows the regex result above.
            this.nameErrorLabel.Text = !string.IsNullOrEmpty(clanName) ? Localization.UiClanNameError("3", "14") : string.Empty;
            this.CheckButtonValidity();
        }

        /// <summary>
        /// The button is interactable only when both fields match their regexes; in edit mode at
        /// least one value must also differ from the stored clan.
        /// </summary>
        private void CheckButtonValidity()
        {
            createButton.Interactable = nameRegex.IsMatch(clanNameInputField.text) && descriptionRegex.IsMatch(clanDescriptionInputField.text);

            if (this.isEditMode)
            {
                // Renaming is charged RenameCost; any other change is charged ModificationCost.
                // For example, changing only the description shows ModificationCost.
                var clanPrice = this.clanNameInputField.text != this.UiManager.ClanInfo.Name
                    ? GameData.ClanSettings.RenameCost
                    : GameData.ClanSettings.ModificationCost;

                this.createButton.SetStyle(UiButtonStyleEnum.Yellow);
                this.createButton.SetPrice(clanPrice);

                var clanInfo = this.UiManager.ClanInfo;
                // Each dropdown index is mapped back through the same lists used in
                // OnCreateClicked and ChangeClan, then compared with the clan's stored values.
                var editParametersAreNotTheSame = this.clanNameInputField.text != clanInfo.Name ||
                                                  this.clanDescriptionInputField.text != clanInfo.Description ||
                                                  this.toggleDataOwner.SelectedItem.name != clanInfo.Picture ||
                                                  this.clanTypesDictionary.Keys.ToList()[this.clanTypeDropdown.value] != clanInfo.MembershipConditions ||
                                                  this.clanRequirements[this.clanRequirementsDropdown.value] != clanInfo.MembershipScoreRequirement ||
                                                  this.countriesList[this.clanPlaceDropdown.value].Id != clanInfo.Country;

                // With valid text but nothing changed, this turns the save button off.
                this.createButton.Interactable = this.createButton.Interactable && editParametersAreNotTheSame;
            }
        }

        /// <summary>
        /// Sends the form's values, mapped from the dropdown indexes, and turns the button off so
        /// it cannot be pressed again before OnClanCreated turns it back on.
        /// </summary>
        private void OnCreateClicked()
        {
            this.StrategyGameInstance.PlayerApi.CreateClan(this.clanNameInputField.text, this.clanDescriptionInputField.text, this.toggleDataOwner.SelectedItem.name, this.countriesList[this.clanPlaceDropdown.value].Id,
                 this.clanTypesDictionary.Keys.ToList()[this.clanTypeDropdown.value], this.clanRequirements[this.clanRequirementsDropdown.value])
                .ContinueWith(this.OnClanCreated);
            this.createButton.Interactable = false;
        }

        /// <summary>
        /// Handles the server's answer to a create request: on success it reports analytics and
        /// refreshes clan state; on failure it shows a message chosen by the result.
        /// </summary>
        private void OnClanCreated(Promise<ClanCreateResponse> promise)
        {
            // The button is turned back on before any result check, so it is usable again after
            // both successes and failures.
            this.createButton.Interactable = true;
            // A failed request gets the generic unknown-error popup and a log entry; nothing else
            // changes.
            if (promise.HasErrors)
            {
                this.UiManager.PopUpHelper.Notification(Localization.PopUpEmailNotSendError(), Localization.UnknownErrorMessage(), Localization.OkButton());
                Log.Error(string.Format("Creating clan is ended with error: {0}", promise.Error));
                return;
            }

            var result = promise.GetResult().CreationResult;
            Log.Info(string.Format("Creating clan is ended with result: {0}", result));
            switch (result)
            {
                case ClanCreationResult.Ok:
                    this.UiManager.AnaliticsController.ClanCreated(this.clanCreatePrice.Quantity, this.clanTypesDictionary.Keys.ToList()[this.clanTypeDropdown.value].ToString(),
                        this.clanRequirements[this.clanRequirementsDropdown.value].ToString(), this.countriesList[this.clanPlaceDropdown.value].Id,
                        this.toggleDataOwner.SelectedItem.name);
                    // The clan only exists in the profile after this refresh, so clan info is
                    // requested and the My Clan view is opened only in its continuation.
                    this.StrategyGameInstance.RefreshProfileInfo().ContinueWith(p =>
                    {
                        if (this.StrategyGameInstance.Clan != null && !this.StrategyGameInstance.Clan.IsAbandoned)
                        {
                            this.StrategyGameInstance.Clan.GetInfo();
                        }

                        // ShowMyClan is opened only if clan info is already set when the refresh
                        // finishes.
                        if (this.UiManager.ClanInfo != null)
                        {
                            this.UiManager.UiCanvasManager.FindCanvas<UiClans>().ShowMyClan();
                        }
                    });
                    break;
                case ClanCreationResult.FailedToSend:
                    this.UiManager.PopUpHelper.Notification(Localization.PopUpEmailNotSendError(), Localization.UnknownErrorMessage(), Localization.OkButton());
                    break;
                case ClanCreationResult.NameIsNotUnique:
                    this.UiManager.PopUpHelper.Notification(Localization.PopUpEmailNotSendError(), Localization.UiClanCreateNameIsNotUnique(), Localization.OkButton());
                    break;
                case ClanCreationResult.FailedToCreateClan:
                    this.UiManager.PopUpHelper.Notification(Localization.PopUpEmailNotSendError(), Localization.UiClanCreateNameIsNotUnique(), Localization.OkButton());
                    break;
                case ClanCreationResult.DescriptionIsInvalid:
                    this.UiManager.PopUpHelper.Notification(Localization.PopUpEmailNotSendError(), Localization.UiClanCreateDescriptionIsInvalid(), Localization.OkButton());
                    break;
                case ClanCreationResult.InvalidParameters:
                    this.UiManager.PopUpHelper.Notification(Localization.PopUpEmailNotSendError(), Localization.UiClanCreateParametersAreInvalid(), Localization.OkButton());
                    break;
                case ClanCreationResult.AlreadyInClan:
                    this.UiManager.PopUpHelper.Notification(Localization.PopUpEmailNotSendError(), Localization.UiClanJoinResultAlreadyInClan(), Localization.OkButton());
                    break;
                case ClanCreationResult.NotEnoughMoney:
                    this.UiManager.PopUpHelper.Notification(Localization.PopUpEmailNotSendError(), Localization.UiClanCreateNotEnoughMoney(), Localization.OkButton());
                    break;
                // Any creation result not listed above throws.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Switches the already initialized form into edit mode for UiManager.ClanInfo, loading its
        /// values into the fields, dropdowns and emblem page.
        /// </summary>
        public void SetEditMode()
        {
            this.IsEditMode = true;

            this.titleText.text = Localization.UiClanEditTitle();

            var clanInfo = this.UiManager.ClanInfo;
            // Setting these texts raises their change listeners; the flag below is still false, so
            // those checks only apply the regex rules.
            this.clanNameInputField.text = clanInfo.Name;
            this.clanDescriptionInputField.text = clanInfo.Description;

            // Each stored value is turned back into a dropdown index by searching the same lists
            // the options were built from.
            this.clanTypeDropdown.value = this.clanTypesDictionary.Keys.ToList().IndexOf(clanInfo.MembershipConditions);
            this.clanRequirementsDropdown.value = this.clanRequirements.IndexOf(clanInfo.MembershipScoreRequirement);
            this.clanPlaceDropdown.value = this.countriesList.FindIndex(c => c.Id == clanInfo.Country);

            this.createButton.Text = Localization.UiClanSaveButton();
            // The create listener is removed so that pressing the button saves changes instead of
            // creating a new clan.
            this.createButton.OnClick.RemoveAllListeners();
            this.createButton.OnClick.AddListener(this.OnEditClicked);

            this.dismissButton.gameObject.Enable();
            this.dismissButton.OnClick.AddListener(this.OnDismissClicked);

            // From here on CheckButtonValidity applies edit pricing and change detection.
            this.isEditMode = true;
            this.CheckButtonValidity();

            // Moves forward page by page until the page holds the clan's picture or the last page
            // is reached; with ten per page, the 13th emblem is found on the second page.
            var currentPicture = clanInfo.Picture;
            while (!this.pagination.Cut(this.clanEmblems).Contains(currentPicture) && this.pagination.CurrentPage != this.pagination.MaxPages)
            {
                this.pagination.NextPage();
            }

            // Drawn here rather than through ClanEmblemPageUpdate so the clan's own picture can be
            // selected instead of the page's first toggle.
            this.togglePool.Reset();
            foreach (string iconString in this.pagination.Cut(this.clanEmblems))
            {
                var toggle = this.togglePool.GetNextElement();
                toggle.GetComponent<Image>().sprite = UiClanIconHelper.GetIcon(iconString);
                toggle.name = iconString;
            }

            // If the picture is on none of the pages, the first toggle of the page is selected.
            this.toggleDataOwner.Select(this.togglePool.FirstOrDefault(t => t.name == currentPicture) ?? this.togglePool.First());
        }

        /// <summary>
        /// ChangeClan is an iterator, so it runs through the Coroutine wrapper to be able to wait
        /// for the popup and the server across frames.
        /// </summary>
        private void OnEditClicked()
        {
            new Coroutine<object>(this.ChangeClan(), null, null, null);
        }

        /// <summary>
        /// Builds an update in which every unchanged field is null, asks for gold confirmation when
        /// renaming, sends the update and then refreshes the profile and clan info.
        /// </summary>
        private System.Collections.IEnumerable ChangeClan()
        {
            var clanInfo = this.UiManager.ClanInfo;
            // For example, if only the requirement changes from 100 to 500,
            // newMembershipScoreRequirement is 500 and every other value is null.
            var newName = this.clanNameInputField.text != clanInfo.Name ? this.clanNameInputField.text : null;
            var newDescription = this.clanDescriptionInputField.text != clanInfo.Description ? this.clanDescriptionInputField.text : null;
            var newPicture = this.toggleDataOwner.SelectedItem.name != clanInfo.Picture ? this.toggleDataOwner.SelectedItem.name : null;
            var clanMembershipConditions = this.clanTypesDictionary.Keys.ToList()[this.clanTypeDropdown.value] != clanInfo.MembershipConditions
                ? this.clanTypesDictionary.Keys.ToList()[this.clanTypeDropdown.value]
                : (ClanMembershipConditions?)null;
            var newMembershipScoreRequirement = this.clanRequirements[this.clanRequirementsDropdown.value] != clanInfo.MembershipScoreRequirement
                ? this.clanRequirements[this.clanRequirementsDropdown.value]
                : (int?)null;
            var newLocation = this.countriesList[this.clanPlaceDropdown.value].Id != clanInfo.Country ? this.countriesList[this.clanPlaceDropdown.value].Id : null;

            // Only a rename asks for confirmation; other edits are sent straight away.
            if (!string.IsNullOrEmpty(newName))
            {
                var isAccepted = false;
                // The popup's accept callback is the only thing that sets isAccepted.
                var confirm = this.UiManager.PopUpHelper.ConfirmGoldSpent(string.Empty, () => isAccepted = true);
                // Waits one frame at a time until the popup is closed, whichever choice was made.
                while (!confirm.IsDestroyed)
                {
                    yield return null;
                }

                // If the popup was closed without accepting, the edit ends here with no request.
                if (!isAccepted)
                {
                    yield break;
                }
            }

            // Both buttons stay off during the request; they are turned back on only after an
            // error or a result other than Ok.
            this.dismissButton.Interactable = false;
            this.createButton.Interactable = false;
            var strategyGameInstance = this.StrategyGameInstance;
            // The clan update is sent here, through strategyGameInstance.Clan rather than
            // PlayerApi.
            var changeClan = strategyGameInstance.Clan.UpdateClan(newName, newPicture, newDescription, clanMembershipConditions, newMembershipScoreRequirement, newLocation);
            yield return changeClan;
            // A failed request restores both buttons, shows the generic error and skips the
            // refresh.
            if (changeClan.HasErrors)
            {
                this.dismissButton.Interactable = true;
                this.createButton.Interactable = true;
                this.UiManager.PopUpHelper.Notification(Localization.PopUpEmailNotSendError(), Localization.UnknownErrorMessage(), Localization.OkButton());
                Log.Error(string.Format("Changing clan is ended with error: {0}", changeClan.Error));
                yield break;
            }

            // UpdateResult selects the message to show.
            var result = changeClan.GetResult().UpdateResult;

            switch (result)
            {
                case ClanUpdateResult.Ok:
                    // Unchanged fields are null, and a null nullable's ToString gives an empty
                    // string, so analytics gets empty values for them; the amount reported is the
                    // creation cost.
                    this.UiManager.AnaliticsController.ClanEdited(this.clanCreatePrice == null ? 0 : this.clanCreatePrice.Quantity, clanMembershipConditions.ToString(),
                        newMembershipScoreRequirement.ToString(), newLocation, newPicture);
                    break;
                case ClanUpdateResult.FailedToSend:
                    this.UiManager.PopUpHelper.Notification(Localization.PopUpEmailNotSendError(), Localization.UnknownErrorMessage(), Localization.OkButton());
                    break;
                case ClanUpdateResult.NameIsNotUnique:
                    this.UiManager.PopUpHelper.Notification(Localization.PopUpEmailNotSendError(), Localization.UiClanCreateNameIsNotUnique(), Localization.OkButton());
                    break;
                case ClanUpdateResult.FailedToUpdateClan:
                    this.UiManager.PopUpHelper.Notification(Localization.PopUpEmailNotSendError(), Localization.UiClanCreateNameIsNotUnique(), Localization.OkButton());
                    break;
                case ClanUpdateResult.DescriptionIsInvalid:
                    this.UiManager.PopUpHelper.Notification(Localization.PopUpEmailNotSendError(), Localization.UiClanCreateDescriptionIsInvalid(), Localization.OkButton());
                    break;
                case ClanUpdateResult.InvalidParameters:
                    this.UiManager.PopUpHelper.Notification(Localization.PopUpEmailNotSendError(), Localization.UiClanCreateParametersAreInvalid(), Localization.OkButton());
                    break;
                case ClanUpdateResult.NoRights:
                    this.UiManager.PopUpHelper.Notification(Localization.PopUpEmailNotSendError(), Localization.UiClanNoRightsError(), Localization.OkButton());
                    break;
                case ClanUpdateResult.NotEnoughMoney:
                    this.UiManager.PopUpHelper.Notification(Localization.PopUpEmailNotSendError(), Localization.UiClanCreateNotEnoughMoney(), Localization.OkButton());
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // After a successful save the buttons stay off.
            if (result != ClanUpdateResult.Ok)
            {
                this.dismissButton.Interactable = true;
                this.createButton.Interactable = true;
            }

            // The refresh and clan info fetch run after every handled result, Ok or not.
            yield return strategyGameInstance.RefreshProfileInfo();
            if (strategyGameInstance.Clan != null && !strategyGameInstance.Clan.IsAbandoned)
            {
                strategyGameInstance.Clan.GetInfo();
            }
        }

        /// <summary>
        /// DismissClan runs only if the player confirms the popup.
        /// </summary>
        private void OnDismissClicked()
        {
            this.UiManager.PopUpHelper.Confirm(Localization.UiClanConfirmDismissTitle(), Localization.UiClanConfirmDismissMessage(),
                Localization.YesButton(), Localization.NoButton(), DismissClan);
        }

        /// <summary>
        /// Turns both buttons off and asks the server to dismiss the clan; the UiManager captured
        /// here is passed to the continuation, which uses it for everything it touches.
        /// </summary>
        private void DismissClan()
        {
            this.dismissButton.Interactable = false;
            this.createButton.Interactable = false;
            var uiManager = this.UiManager;
            this.StrategyGameInstance.Clan.DismissClan().ContinueWith(p => this.OnClanDismissed(p, uiManager));
        }

        /// <summary>
        /// On error it restores the buttons and shows the generic message; on success it clears the
        /// clan info, refreshes the profile and goes to the city map.
        /// </summary>
        private void OnClanDismissed(Promise<SuccessResponse> promise, UiManager uiManager)
        {
            if (promise.HasErrors)
            {
                this.createButton.Interactable = true;
                this.dismissButton.Interactable = true;
                uiManager.PopUpHelper.Notification(uiManager.StrategyGameInstance.GameData.LocalizationStrings.PopUpEmailNotSendError(),
                    uiManager.StrategyGameInstance.GameData.LocalizationStrings.UnknownErrorMessage(), uiManager.StrategyGameInstance.GameData.LocalizationStrings.OkButton());
                Log.Error(string.Format("Dismissing clan is ended with error: {0}", promise.Error));
                return;
            }

            // ClanInfo is cleared before the refresh is started and the redirect happens.
            uiManager.ClanInfo = null;
            // The refresh is not awaited; the redirect happens right away.
            uiManager.StrategyGameInstance.RefreshProfileInfo();
            uiManager.UiScreenManager.RedirectTo(UiScreen.UiCityMap);
        }
    }
}
