/*
 * Shows one clan's profile and lets the player join, apply to, leave or manage it. Two views share
 * the widgets. SetClanInfo and SetPublicClanInfo fill the public view for any clan.
 * SetPrivateClanInfo adds the management controls when the shown clan is the player's own, taken
 * from UiManager.ClanInfo. The shown clan is kept in the static publicClanInfo, so a new
 * instance's Initialize can restore it. Join and leave requests run asynchronously, and their
 * callbacks refresh the profile and redraw through the same setters. The joinStatus field decides
 * what the single join button does on click and how UpdateJoinStatus draws it.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Assets.Plugins.Async;
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Buttons.BuyButton;
using Assets.Scripts.Game.UI.Common.Canvas;
using Assets.Scripts.Game.UI.Common.Labels;
using Assets.Scripts.Game.UI.Helpers;
using Assets.Scripts.Game.UI.Profiles;
using Evrino.MadDogs;
using Evrino.MadDogs.GameParameters;
using Evrino.MadDogs.Server.Api.Channels.ClanRoom;
using Evrino.MadDogs.Server.Api.Rest;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Canvases
{
    [UiResource("Clans/UiClanProfile")]
    [UiTopPanelDisabled]
    public class UiClanProfile : UiCanvas
    {
        /// <summary>
        /// Action offered by the join button. The three unavailable-type values hide the button and
        /// make clicks do nothing. Join and SendRequest both send a join request. Leave asks for
        /// confirmation first.
        /// </summary>
        private enum ClanJoinAction
        {
            Unavailable,
            UnavailableByRequirements,
            Join,
            SendRequest,
            RequestAlreadySended,
            Leave
        }

        /// <summary>
        /// Member rank of the clan owner. Only this rank gets the edit button, and an owner is
        /// never offered Leave.
        /// </summary>
        private const int OwnerRank = 4;

        /// <summary>
        /// Lowest rank counted as moderator. The check is &gt;= ModeratorRank, so the owner (4) is
        /// a moderator too.
        /// </summary>
        private const int ModeratorRank = 3;

        [SerializeField]
        private Image clanIcon;

        [SerializeField]
        private Text title;

        [SerializeField]
        private Text clanName;

        [SerializeField]
        private Text clanId;

        [SerializeField]
        private Text description;

        [SerializeField]
        private Text usersCount;

        [SerializeField]
        private Text ratingRank;

        [SerializeField]
        private Text scoreRequirements;

        [SerializeField]
        private Text clanMembershipCondition;

        [SerializeField]
        private Text cardsGiftedByWeek;

        [SerializeField]
        private Text region;

        [SerializeField]
        private Text averageScore;

        [SerializeField]
        private Text requestSendedText;

        [SerializeField]
        private UiClanPlayerProfile userProfile;

        [SerializeField]
        private UiClanCandidateProfile candidateUserProfile;

        [SerializeField]
        private UiLabel emptyUser;

        [SerializeField]
        private UiLabel requirements;

        [SerializeField]
        private Button editButton;

        [SerializeField]
        private UiButtonComponent joinClanButton;

        [SerializeField]
        private UiButtonComponent sendMessageButton;

        [SerializeField]
        private Button sendButton;

        [SerializeField]
        private UiButtonComponent submissionsButton;

        [SerializeField]
        private Button cancelButton;

        [SerializeField]
        private InputField inputField;

        [SerializeField]
        private ScrollRect scrollRect;

        /// <summary>
        /// Static, so the last shown clan outlives this canvas. Initialize redraws it when the
        /// player has no own clan, and OnEvent compares its Id with the player's clan.
        /// </summary>
        private static ClanInfo publicClanInfo = null;

        private UiPool<UiClanPlayerProfile> membersPool;

        private UiPool<UiClanCandidateProfile> candidatesPool;

        private UiPool<UiLabel> emptyPool;

        /// <summary>
        /// Set by SetClanInfo or SetPrivateClanInfo before UpdateJoinStatus draws the button.
        /// OnJoinClicked reads it to choose the request.
        /// </summary>
        private ClanJoinAction joinStatus;

        /// <summary>
        /// True lists members, false lists pending applications (Invitations). It is mirrored into
        /// UiPath under "isMembersMode" so the choice survives reopening the canvas.
        /// </summary>
        private bool isMembersMode = true;

        /// <summary>
        /// Focus state from the previous frame, used by Update to accept Enter as send.
        /// </summary>
        private bool inputWasFocused;

        public override void Initialize()
        {
            base.Initialize();
            // Each pool clones its template row on demand. Fill methods reset all three pools
            // before drawing, so only one list is visible at a time.
            membersPool = new UiPool<UiClanPlayerProfile>(userProfile, false);
            candidatesPool = new UiPool<UiClanCandidateProfile>(candidateUserProfile, false);
            emptyPool = new UiPool<UiLabel>(emptyUser, false);
            membersPool.SortByViewList = (emptyPool.SortByViewList = (candidatesPool.SortByViewList = true));
            sendMessageButton.Text = Localization.UiClanMessageOfTheDayButton();
            inputField.gameObject.Disable();
            editButton.onClick.AddListener(OnEditClicked);
            joinClanButton.OnClick.AddListener(OnJoinClicked);
            sendMessageButton.OnClick.AddListener(OpenInputClicked);
            submissionsButton.OnClick.AddListener(OnSubmissionsClicked);
            cancelButton.onClick.AddListener(OnCancelClicked);
            sendButton.onClick.AddListener(OnSendClicked);
            inputField.onValueChanged.AddListener(OnValueChanged);
            title.text = Localization.UiClanProfileTitle();
            // The raw clan id is only shown on test builds.
            clanId.gameObject.SetActiveFast(BuildParameters.IsTestBuild);
            if (UiPath.ContainsKey("isMembersMode"))
            {
                // UiPath stores the flag as bool.ToString() text ("True"/"False"). If parsing
                // fails, TryParse sets isMembersMode to false, which selects the applications
                // view.
                bool.TryParse(UiPath["isMembersMode"], out isMembersMode);
            }

            // The player's own clan takes priority. Otherwise the clan from the previous instance
            // is redrawn, if there is one.
            if (UiManager.ClanInfo != null)
            {
                SetPrivateClanInfo(UiManager.ClanInfo);
            }
            else if (publicClanInfo != null)
            {
                SetClanInfo(publicClanInfo);
            }
        }

        /// <summary>
        /// Toggles between members and applications and stores the new mode. It reads
        /// UiManager.ClanInfo directly, so it expects the private view, where the button is shown.
        /// Returning to members shows the toggle again only while applications exist.
        /// </summary>
        private void OnSubmissionsClicked()
        {
            isMembersMode = !isMembersMode;
            UiPath.AddOrUpdate("isMembersMode", isMembersMode.ToString());
            if (isMembersMode)
            {
                FillMembers();
                submissionsButton.gameObject.SetActiveFast(UiManager.ClanInfo.Invitations.Any());
            }
            else
            {
                FillCandidates(UiManager.ClanInfo);
            }
        }

        /// <summary>
        /// The send button is enabled only while the text matches the message-of-the-day pattern
        /// from game settings. Update also checks this flag before sending on Enter.
        /// </summary>
        private void OnValueChanged(string value)
        {
            sendButton.interactable = new Regex(GameData.ClanSettings.MessageOfTheDayRegex).IsMatch(value);
        }

        /// <summary>
        /// Posts the text as the clan message with a 24-hour span. It then restores the open-input
        /// button and clears and hides the field, the same closing steps as OnCancelClicked.
        /// </summary>
        private void Send(string value)
        {
            sendMessageButton.gameObject.Enable();
            StrategyGameInstance.Clan.PostMessage(value, TimeSpan.FromHours(24.0));
            inputField.text = string.Empty;
            inputField.gameObject.Disable();
        }

        private void Update()
        {
            // Uses the previous frame's focus, so Enter still sends on the frame in which the
            // field gives up focus.
            if (inputWasFocused && sendButton.interactable &&
                (Input.GetKey(KeyCode.Return) ||
                 Input.GetKey(KeyCode.KeypadEnter)))
            {
                Send(inputField.text);
            }

            // Recorded after the check so the next frame sees this frame's focus.
            inputWasFocused = inputField.isFocused;
        }

        private void OpenInputClicked()
        {
            sendMessageButton.gameObject.Disable();
            inputField.gameObject.Enable();
        }

        private void OnSendClicked()
        {
            Send(inputField.text);
        }

        private void OnCancelClicked()
        {
            sendMessageButton.gameObject.Enable();
            inputField.gameObject.Disable();
            inputField.text = string.Empty;
        }

        /// <summary>
        /// Join and SendRequest make the same JoinClan call. The server's ClanJoinResult tells the
        /// outcome apart in OnSendRequestComplete. The button is disabled so repeat clicks can't
        /// send again before the reply.
        /// </summary>
        private void OnJoinClicked()
        {
            switch (joinStatus)
            {
                case ClanJoinAction.Unavailable:
                case ClanJoinAction.UnavailableByRequirements:
                case ClanJoinAction.RequestAlreadySended:
                    break;

                case ClanJoinAction.Join:
                    joinClanButton.Interactable = false;
                    StrategyGameInstance.PlayerApi.JoinClan(publicClanInfo.Id).ContinueWith(OnSendRequestComplete);
                    break;

                case ClanJoinAction.SendRequest:
                    joinClanButton.Interactable = false;
                    StrategyGameInstance.PlayerApi.JoinClan(publicClanInfo.Id).ContinueWith(OnSendRequestComplete);
                    break;

                case ClanJoinAction.Leave:
                    UiManager.PopUpHelper.Confirm(Localization.UiClanConfirmLeaveTitle(),
                        Localization.UiClanConfirmLeaveMessage(),
                        Localization.YesButton(),
                        Localization.NoButton(),
                        LeaveClan);
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// UiManager is copied to a local before the asynchronous call. The callback reaches
        /// everything through that reference, not through this canvas.
        /// </summary>
        private void LeaveClan()
        {
            joinClanButton.Interactable = false;
            var uiManager = UiManager;
            StrategyGameInstance.Clan.LeaveClan().ContinueWith(p =>
            {
                OnLeaveComplete(p, uiManager);
            });
        }

        /// <summary>
        /// On failure the button is re-enabled and a generic error is shown. On success each
        /// ClanJoinResult gets its own notification. After OkJoined the clan is fetched again, and
        /// OnClanInfoUpdated passes it to SetClanInfo. That switches to the private view once
        /// UiManager.ClanInfo holds the same Id.
        /// </summary>
        private void OnSendRequestComplete(Promise<ClanJoinResponse> promise)
        {
            if (promise.HasErrors)
            {
                joinClanButton.Interactable = true;
                UiManager.PopUpHelper.Notification(Localization.PopUpEmailNotSendError(), Localization.UnknownErrorMessage(), Localization.OkButton());
                Log.Error($"Join clan is ended with error: {promise.Error}");
                return;
            }
            switch (promise.GetResult().JoinResult)
            {
                case ClanJoinResult.OkJoined:
                    UiManager.AnaliticsController.ClanJoined(
                        publicClanInfo.MembershipConditions.ToString(),
                        publicClanInfo.MembershipScoreRequirement.ToString(),
                        publicClanInfo.Country,
                        publicClanInfo.Picture);
                    StrategyGameInstance.RefreshProfileInfo();
                    if (publicClanInfo != null)
                    {
                        StrategyGameInstance.PlayerApi.GetClan(publicClanInfo.Id).ContinueWith(OnClanInfoUpdated);
                    }
                    break;
                case ClanJoinResult.ConnectionError:
                    UiManager.PopUpHelper.Notification(Localization.PopUpEmailNotSendError(), Localization.UnknownErrorMessage(), Localization.OkButton());
                    break;
                case ClanJoinResult.ApplicationSended:
                    UiManager.PopUpHelper.Notification(Localization.UiClanJoinResultRequestSent(), string.Empty, Localization.OkButton());
                    StrategyGameInstance.RefreshProfileInfo();
                    // Shows the "request sent" label at once, without waiting for a redraw through
                    // UpdateJoinStatus.
                    requestSendedText.gameObject.Enable();
                    break;
                case ClanJoinResult.ApplicatonSendFailed:
                    UiManager.PopUpHelper.Notification(Localization.PopUpEmailNotSendError(), Localization.UiClanJoinResultRequestSent(), Localization.OkButton());
                    break;
                case ClanJoinResult.InviteRequired:
                    UiManager.PopUpHelper.Notification(Localization.PopUpEmailNotSendError(), Localization.UiClanJoinResultInviteRequired(), Localization.OkButton());
                    break;
                case ClanJoinResult.ClanRequirementsNotSatisfied:
                    UiManager.PopUpHelper.Notification(Localization.PopUpEmailNotSendError(), Localization.UiClanJoinResultRequirementFailed(), Localization.OkButton());
                    break;
                case ClanJoinResult.ClanHasNoRoom:
                    UiManager.PopUpHelper.Notification(Localization.PopUpEmailNotSendError(), Localization.UiClanJoinResultNoRoom(), Localization.OkButton());
                    break;
                case ClanJoinResult.ClanNotFound:
                    UiManager.PopUpHelper.Notification(Localization.PopUpEmailNotSendError(), Localization.UiClanJoinResultNoClan(), Localization.OkButton());
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            // The join button is hidden after an application was sent, and made visible for every
            // other result.
            joinClanButton.gameObject.SetActiveFast(promise.GetResult().JoinResult != ClanJoinResult.ApplicationSended);
        }

        /// <summary>
        /// Runs with the UiManager captured in LeaveClan. On success it refreshes the profile and
        /// clears the stored own clan, so later SetClanInfo calls treat the clan as public. It then
        /// leaves for the city map.
        /// </summary>
        private void OnLeaveComplete(Promise promise, UiManager uiManager)
        {
            if (promise.HasErrors)
            {
                joinClanButton.Interactable = true;
                uiManager.PopUpHelper.Notification(uiManager.StrategyGameInstance.GameData.LocalizationStrings.PopUpEmailNotSendError(), uiManager.StrategyGameInstance.GameData.LocalizationStrings.UnknownErrorMessage(), uiManager.StrategyGameInstance.GameData.LocalizationStrings.OkButton());
                Log.Error($"Leave clan is ended with error: {promise.Error}");
                return;
            }
            uiManager.StrategyGameInstance.RefreshProfileInfo();
            uiManager.ClanInfo = null;
            uiManager.UiScreenManager.RedirectTo(UiScreen.UiCityMap, null, false, false);
        }

        /// <summary>
        /// Refreshes the player profile, then redraws the private view from UiManager.ClanInfo in
        /// OnMyClanInfoUpdated.
        /// </summary>
        public void UpdateMyClanInfo()
        {
            StrategyGameInstance.RefreshProfileInfo().ContinueWith(OnMyClanInfoUpdated);
        }

        private void OnClanInfoUpdated(Promise<PublicClanResponse> promise)
        {
            if (promise.HasErrors)
            {
                Log.Error($"GettingClanInfo is ended with error : {promise.Error}");
                return;
            }
            var info = promise.GetResult().Clan;
            SetClanInfo(info);
        }

        /// <summary>
        /// Entry point for showing any clan. If the Id matches the player's own clan, the private
        /// data in UiManager.ClanInfo is shown instead. The join action is then picked in this
        /// order: already in a clan, already applied, score below requirement or clan full,
        /// approval needed, open. The first match wins. Example: a clan with requirement 500 and a
        /// player score of 300 gives UnavailableByRequirements, even when it is open.
        /// </summary>
        public void SetClanInfo(ClanInfo info)
        {
            if (UiManager.ClanInfo != null && info.Id == UiManager.ClanInfo.Id)
            {
                SetPrivateClanInfo(UiManager.ClanInfo);
                return;
            }
            SetPublicClanInfo(info);
            // The public view has no applications list. SetPublicClanInfo only fills members in
            // members mode, so the other case is filled here.
            if (!isMembersMode)
            {
                FillMembers();
            }
            // Management controls belong to the private view and are hidden for a clan shown
            // publicly.
            editButton.gameObject.Disable();
            sendMessageButton.gameObject.Disable();
            submissionsButton.gameObject.Disable();
            inputField.gameObject.Disable();
            // Default for cases that match none of the branches below, for example a membership
            // condition other than open or request-and-approval.
            joinStatus = ClanJoinAction.Unavailable;
            if (IsMeInClan)
            {
                joinStatus = ClanJoinAction.Unavailable;
            }
            else if (StrategyGameInstance.ProfileInfo.AppliedToClanIds.Contains(info.Id))
            {
                joinStatus = ClanJoinAction.RequestAlreadySended;
            }
            else if (info.MembershipScoreRequirement > StrategyGameInstance.GameWorld.Strategy.Items.GetQuantity("Score") || info.Members.Count >= GameData.ClanSettings.MaxMembers)
            {
                joinStatus = ClanJoinAction.UnavailableByRequirements;
            }
            else if (info.MembershipConditions == ClanMembershipConditions.RequestAndApproval)
            {
                joinStatus = ClanJoinAction.SendRequest;
            }
            else if (info.MembershipConditions == ClanMembershipConditions.Open)
            {
                joinStatus = ClanJoinAction.Join;
            }

            UpdateJoinStatus();
        }

        private void OnMyClanInfoUpdated(Promise promise)
        {
            if (promise.HasErrors)
            {
                Log.Error($"GettingClanInfo is ended with error : {promise.Error}");
                return;
            }
            // Re-enables the join button that LeaveClan or a join click disabled before this
            // private redraw.
            joinClanButton.Interactable = true;
            SetPrivateClanInfo(UiManager.ClanInfo);
        }

        /// <summary>
        /// Opens the clan creation screen through UiClans, then switches UiCreateClan into edit
        /// mode. Editing needs that second call.
        /// </summary>
        private void OnEditClicked()
        {
            var manager = UiManager;
            manager.UiCanvasManager.FindCanvas<UiClans>().ShowCreateClan();
            manager.UiCanvasManager.FindCanvas<UiCreateClan>().SetEditMode();
        }

        /// <summary>
        /// Shared by both views. The scroll area's bottom offset is reset to 0 here, and
        /// SetPrivateClanInfo raises it for moderators.
        /// </summary>
        private void SetPublicClanInfo(ClanInfo info)
        {
            sendMessageButton.gameObject.Disable();
            inputField.gameObject.Disable();
            var rtrans = scrollRect.GetComponent<RectTransform>();
            rtrans.offsetMin = new Vector2(rtrans.offsetMin.x, 0f);
            publicClanInfo = info;
            // Names are cut at the first '#' in place on the member objects, so the change stays
            // in publicClanInfo. Example: "Rex#0042" becomes "Rex". A name that starts with '#'
            // has index 0 and is kept whole.
            foreach (var m in publicClanInfo.Members)
            {
                var index = m.Name.IndexOf("#", StringComparison.Ordinal);
                if (index > 0)
                {
                    m.Name = m.Name.Substring(0, index);
                }
            }
            clanIcon.sprite = UiClanIconHelper.LoadSprite(info);
            clanName.text = info.Name;
            clanId.text = "id " + info.Id;
            description.text = info.Description;
            usersCount.text = info.Members.Count.ToString();
            scoreRequirements.text = info.MembershipScoreRequirement.ToString();
            // Any condition other than the enum's zero value is shown as closed.
            clanMembershipCondition.text = (info.MembershipConditions != 0) ?
                                                Localization.ClanTypeClosed() :
                                                Localization.ClanTypeOpen();
            // The requirements label is hidden when the clan sets its membership condition to
            // Ignored.
            requirements.gameObject.SetActiveFast(info.MembershipConditions != ClanMembershipConditions.Ignored);
            // First throws when no clan location has the clan's Country id.
            region.text = GameData.GetClanLocations().First(c => c.Id == info.Country).Name;
            if (isMembersMode)
            {
                FillMembers();
            }
        }

        /// <summary>
        /// Draws the public part first, then the controls that depend on the player's rank. First
        /// throws if the player is not among the members, so info must be the player's own clan.
        /// </summary>
        public void SetPrivateClanInfo(PrivateClanInfo info)
        {
            SetPublicClanInfo(info);
            var rtrans = scrollRect.GetComponent<RectTransform>();
            rtrans.offsetMin = new Vector2(rtrans.offsetMin.x, 0f);
            var meInfo = info.Members.First(m => m.Id == StrategyGameInstance.AccountId);
            var isAdmin = meInfo.Rank == OwnerRank;
            var isModerator = meInfo.Rank >= ModeratorRank;
            editButton.gameObject.SetActiveFast(isAdmin);
            sendMessageButton.gameObject.SetActiveFast(isModerator);
            if (isModerator)
            {
                // Moderators see the message button below the list, so the scroll area's bottom
                // edge is raised by 110 to keep it clear.
                rtrans.offsetMin = new Vector2(rtrans.offsetMin.x, 110f);
                if (isMembersMode)
                {
                    submissionsButton.gameObject.SetActiveFast(info.Invitations.Any());
                    submissionsButton.Text = Localization.UiClanSubmissionsButton();
                }
                else if (info.Invitations.Any())
                {
                    FillCandidates(info);
                }
                else
                {
                    isMembersMode = true;
                    FillMembers();
                    submissionsButton.gameObject.Disable();
                }
            }
            else
            {
                submissionsButton.gameObject.Disable();
            }
            // The owner gets no join button. Any other member is offered Leave.
            joinStatus = isAdmin ? ClanJoinAction.Unavailable : ClanJoinAction.Leave;
            UpdateJoinStatus();
        }

        /// <summary>
        /// Sets the join button's label, style and visibility from joinStatus. The unavailable-type
        /// values keep the old label, because the button is hidden for them. Join and SendRequest
        /// use the green style, and Leave uses wood. The "request sent" label shows only for
        /// RequestAlreadySended. The button is always made interactable again.
        /// </summary>
        private void UpdateJoinStatus()
        {
            switch (joinStatus)
            {
                case ClanJoinAction.Unavailable:
                case ClanJoinAction.UnavailableByRequirements:
                case ClanJoinAction.RequestAlreadySended:
                    break;
                case ClanJoinAction.Join:
                    joinClanButton.Text = Localization.UiClanJoinButton();
                    break;
                case ClanJoinAction.SendRequest:
                    joinClanButton.Text = Localization.UiClanSendRequestButton();
                    break;
                case ClanJoinAction.Leave:
                    joinClanButton.Text = Localization.UiClanSendLeaveClanButton();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            joinClanButton.SetStyle((joinStatus == ClanJoinAction.Join || joinStatus == ClanJoinAction.SendRequest) ? UiButtonStyleEnum.Green : UiButtonStyleEnum.Wood);
            joinClanButton.gameObject.SetActiveFast(joinStatus != ClanJoinAction.Unavailable && joinStatus != ClanJoinAction.UnavailableByRequirements && joinStatus != ClanJoinAction.RequestAlreadySended);
            requestSendedText.gameObject.SetActiveFast(joinStatus == ClanJoinAction.RequestAlreadySended);
            joinClanButton.Interactable = true;
        }

        /// <summary>
        /// Lists pending applications and turns the toggle into a "members" button. Rows are padded
        /// with empty labels to at least nine. With two applications, seven empty rows are added.
        /// </summary>
        private void FillCandidates(PrivateClanInfo info)
        {
            emptyPool.Reset();
            membersPool.Reset();
            candidatesPool.Reset();
            foreach (var candidate in info.Invitations)
            {
                var userProfileUi = candidatesPool.GetNextElement();
                userProfileUi.SetProfileInfo(candidate);
            }

            submissionsButton.Text = Localization.UiClanMembersButton();
            submissionsButton.gameObject.Enable();
            // The sum covers all three pools, but after the resets only candidates and empty rows
            // are active.
            while (membersPool.ActiveElementsCount + emptyPool.ActiveElementsCount + candidatesPool.ActiveElementsCount < 9)
            {
                emptyPool.GetNextElement();
            }
        }

        /// <summary>
        /// Lists members of publicClanInfo in stored order with positions from 1, marking the
        /// player's own row. It pads with empty labels to nine rows. With four members, five empty
        /// rows are added. With twelve, none are added.
        /// </summary>
        private void FillMembers()
        {
            membersPool.Reset();
            emptyPool.Reset();
            candidatesPool.Reset();
            submissionsButton.Text = Localization.UiClanSubmissionsButton();
            var i = 1;
            foreach (var member in publicClanInfo.Members)
            {
                var userProfileUi = membersPool.GetNextElement();
                userProfileUi.SetProfileInfo(member, member.Id == StrategyGameInstance.AccountId, GameData);
                userProfileUi.SetPositionNumber(i++);
            }

            while (membersPool.ActiveElementsCount + emptyPool.ActiveElementsCount + candidatesPool.ActiveElementsCount < 9)
            {
                emptyPool.GetNextElement();
            }
        }

        /// <summary>
        /// Counts as not in a clan when ClanId is null, empty or the 24-zero string.
        /// </summary>
        private bool IsMeInClan
        {
            get
            {
                return !string.IsNullOrEmpty(StrategyGameInstance.ProfileInfo.ClanId) && StrategyGameInstance.ProfileInfo.ClanId != "000000000000000000000000";
            }
        }

        /// <summary>
        /// Reacts only to PrivateClanInfoUpdatedEvent, and only while the player has a clan. If
        /// this profile is the current screen, it steps back. Otherwise it redraws the private view
        /// when no clan is shown or the shown clan is the player's own.
        /// </summary>
        public override void OnEvent(Evrino.MadDogs.Game.Events.IEvent eventObject)
        {
            base.OnEvent(eventObject);
            if (!(eventObject is PrivateClanInfoUpdatedEvent))
            {
                return;
            }
            if (UiManager.ClanInfo == null)
            {
                return;
            }
            if (UiManager.UiScreenManager.CurrentScreen == UiScreen.UiClanProfile)
            {
                UiManager.UiScreenManager.OnBackPressed();
            }
            else if (publicClanInfo == null || publicClanInfo.Id == UiManager.ClanInfo.Id)
            {
                SetPrivateClanInfo(UiManager.ClanInfo);
            }
        }
    }
}
