/*
 * Shows one player's profile on a Unity canvas: the local player's, or another account named by
 * the static AccountToShow. Initialize wires the invite toggles, builds the squad card pool and
 * hides the canvas. It then shows the cached own profile at once and redraws it after a server
 * refresh, or it requests another account's profile through PlayerApi. Both paths end in
 * ShowPlayerProfile and then SetProfileInfo, which fills the labels, squad cards, car icon and
 * invite toggles, and may request ratings for OnRatingsLoaded. Update polls the VIP state every
 * frame, and in battle OnEvent and EachSecondUpdate keep the turn timer current.
 */
namespace Assets.Scripts.Game.UI.Canvases
{
    using System;
    using System.Linq;
    using Assets.Scripts.Game.Attributes;
    using Assets.Scripts.Game.Events;
    using Assets.Scripts.Game.Tutorial;
    using Assets.Scripts.Game.UI.Canvases.Battle;
    using Assets.Scripts.Game.UI.Common;
    using Assets.Scripts.Game.UI.Common.Buttons;
    using Assets.Scripts.Game.UI.Common.Canvas;
    using Assets.Scripts.Game.UI.Common.Labels;
    using Assets.Scripts.Game.UI.DataOwner.Owners;
    using Assets.Scripts.Game.UI.Helpers;
    using Assets.Scripts.Game.UI.Profiles;
    using Evrino.MadDogs;
    using Evrino.MadDogs.Game;
    using Evrino.MadDogs.Game.Components.Strategy;
    using Evrino.MadDogs.Game.Helpers.Strategy;
    using Evrino.MadDogs.GameParameters;
    using Evrino.MadDogs.Server.Api;
    using Evrino.MadDogs.Server.Api.Channels.ClanRoom;
    using Evrino.MadDogs.Server.Api.Rest;
    using Evrino.MadDogs.Utils;
    using JetBrains.Annotations;
    using UnityEngine;
    using UnityEngine.UI;
    using Object = UnityEngine.Object;

    [UiTopPanelDisabled]

    [UiResource("ProfilePlayer/UiMyProfilePlayer")]
    public class UiMyProfilePlayer : UiCanvas
    {
        #region INSPECTOR

        /// <summary>
        /// Seconds between VIP countdown refreshes in Update; currentWaitingTime counts down from
        /// this value.
        /// </summary>
        private const float WaitTime = 1f;

        /// <summary>
        /// Profile currently displayed, assigned in SetProfileInfo; OnCarClicked and
        /// OnRatingsLoaded read it, so they rely on SetProfileInfo having run first.
        /// </summary>
        private ProfileInfo profileInfo;

        [SerializeField]
        private Text nameText;

        [SerializeField]
        private Text levelText;

        [SerializeField]
        private Text levelProgressText;

        [SerializeField]
        private Text levelProgressTitleText;

        [SerializeField, UsedImplicitly]
        private Text scoreText;
  
        [SerializeField, UsedImplicitly]
        private UiLabel playcardsCountLabel;

        [SerializeField]
        private Text clanNameText;

        [SerializeField]
        private UiLabel carsCountLabel;

         [SerializeField, UsedImplicitly]
        private Text victoriesCountText;

         [SerializeField, UsedImplicitly]
        private Text loosesCountText;

        [SerializeField, UsedImplicitly]
        private Text ratingCountText;

        [SerializeField, UsedImplicitly]
        private Text medalsCountText;

        [SerializeField, UsedImplicitly]
        private Text cardsGiftedCountText;

        [SerializeField]
        private Image levelProgressFillImage;

        [SerializeField]
        private Image avatarImage;

        [SerializeField]
        private Image clanIconImage;

        [SerializeField, UsedImplicitly]
        private Image carIconImage;

        [SerializeField]
        private UiPlaycardDataOwner playcardDataOwner;

        [SerializeField]
        private Button changeNameButton;

        [SerializeField]
        private Button changeAvatarButton;

        [SerializeField]
        private Button clanInfoButton;

        [SerializeField]
        private Button garageButton;

        [SerializeField, UsedImplicitly]
        private GameObject changeNamePencil;

        [SerializeField, UsedImplicitly]
        private GameObject changeNameOK;

        [SerializeField]
        private Button vipStoreButton;

        [SerializeField, UsedImplicitly]
        private UiSelectableButton clanInviteAllowedButton;

        [SerializeField, UsedImplicitly]
        private UiSelectableButton battleInviteAllowedButton;

        [SerializeField, UsedImplicitly]
        private GameObject inviteButtonsGameObject;

        [SerializeField]
        private InputField inputField;

        [SerializeField]
        private Transform nonActiveVip;

        [SerializeField]
        private Transform activeVip;

        [SerializeField]
        private Text vipTimer;

        [SerializeField]
        private Button vipButtonNonActivated;

        [SerializeField]
        private UiClanProfileBlock clanBlock;

        #endregion

        #region VARIABLES

        private UiPool<UiPlaycardDataOwner> squadPool;
        /// <summary>
        /// Must be set before Initialize runs. Comparing it with StrategyGameInstance.AccountId
        /// decides whether the own profile or another account is shown, and ShowPlayerProfile
        /// repeats that check to decide which buttons get listeners.
        /// </summary>
        public static string AccountToShow;
        /// <summary>
        /// True while the name input field is shown in place of the name and clan labels; each
        /// accepted click in OnChangeNameClicked flips it.
        /// </summary>
        private bool editNameMode;
        /// <summary>
        /// Holds the same profile as profileInfo; OnEvent reads it to redraw the clan block when
        /// clan data changes.
        /// </summary>
        private ProfileInfo currentProfile;
        /// <summary>
        /// Starts at zero, so the first premium frame in Update refreshes the VIP timer
        /// immediately.
        /// </summary>
        private float currentWaitingTime;
        #endregion

        #region IMPLEMENTATION

        [SerializeField]
        private Text profileWins;

        [SerializeField]
        private Text profileLooses;

        [SerializeField]
        private Text profileRatingPosition;

        [SerializeField]
        private Text profileToNextLevel;

        [SerializeField]
        private Text profileAuthority;

        [SerializeField]
        private Text profileVipStatus;

        [SerializeField]
        private Text profileNonActiveVipStatus;

        [SerializeField]
        private UiBattleTimerElement turnTimer;

        public override void Initialize()
        {
            base.Initialize();

            // Both toggles share one handler, so a change to either sends the combined state of
            // both to the server.
            this.clanInviteAllowedButton.OnSelectionChange = this.OnPermissionChanged;
            this.battleInviteAllowedButton.OnSelectionChange = this.OnPermissionChanged;

            // Squad card elements are cloned from the playcardDataOwner template; SetProfileInfo
            // resets and refills the pool on every redraw.
            this.squadPool = new UiPool<UiPlaycardDataOwner>(this.playcardDataOwner, true);
            // Stays hidden until a profile arrives; ShowPlayerProfile calls Show once data is
            // available.
            this.Hide(false);

            inputField.gameObject.SetActiveFast(false);

            // Own profile: the cached info is drawn at once with a ratings request. After
            // RefreshProfileInfo completes, the lambda ignores the promise and redraws from
            // StrategyGameInstance.ProfileInfo without requesting ratings again.
            if (AccountToShow == this.StrategyGameInstance.AccountId)
            {
                this.ShowMyProfile();

                this.StrategyGameInstance.RefreshProfileInfo()
                    .ContinueWith(
                        p =>
                        {
                            this.ShowMyProfile(false);
                        });
            }

            else if (!string.IsNullOrEmpty(AccountToShow))
            {
                // Another account is loaded asynchronously and drawn in ProfileResult. When
                // AccountToShow is null or empty, no profile is requested and the canvas stays
                // hidden.
                this.UpdateProfile();
            }
            
            this.profileWins.text = this.StrategyGameInstance.GameData.LocalizationStrings.ProfileWins();
            this.profileLooses.text = this.StrategyGameInstance.GameData.LocalizationStrings.ProfileLoses();
            this.profileAuthority.text = this.StrategyGameInstance.GameData.LocalizationStrings.ProfileAuthority();
            this.profileRatingPosition.text = this.StrategyGameInstance.GameData.LocalizationStrings.ProfileRatingPosition();
            this.profileToNextLevel.text = this.StrategyGameInstance.GameData.LocalizationStrings.ProfileToNextLevel();
            this.profileVipStatus.text = this.StrategyGameInstance.GameData.LocalizationStrings.ProfileVipStatus();
            // The active and the inactive VIP panels both get the same VIP status string.
            this.profileNonActiveVipStatus.text = this.StrategyGameInstance.GameData.LocalizationStrings.ProfileVipStatus();
            this.inputField.placeholder.GetComponent<Text>().text = this.StrategyGameInstance.GameData.LocalizationStrings.ProfilePageEnterName();
            // Edit mode starts off, so only the pencil icon may show.
            changeNameOK.Disable();

            // Outside battle the turn timer is hidden and the method ends here; in battle the
            // timer's team and time are refreshed once now and then kept current by OnEvent and
            // EachSecondUpdate.
            if (!this.UiManager.UiScreenManager.IsBattle)
            {
                this.turnTimer.gameObject.Disable();
                return;
            }

            this.turnTimer.UpdateTeam();
            this.turnTimer.UpdateTimer();
        }

        public void UpdateProfile()
        {
            Log.Info("update profile: " + AccountToShow);
            this.StrategyGameInstance.PlayerApi.GetProfile(AccountToShow)
                    .ContinueWith(this.ProfileResult);
        }

        /// <summary>
        /// On a failed request the screen navigates back instead of showing an empty profile; on
        /// success the returned profile goes through the same ShowPlayerProfile path as the own
        /// profile.
        /// </summary>
        private void ProfileResult(Plugins.Async.Promise<ProfileResponse> promise)
        {
            Log.Info("update profile result hasErrors:" + promise.HasErrors);
            if (promise.HasErrors)
            {
                Log.Error(promise.Error);
                this.UiManager.UiScreenManager.OnBackPressed();
                return;
            }

            var profile = promise.GetResult().Profile;
            this.ShowPlayerProfile(profile);
        }

        private void ShowMyProfile(bool requestRating = true)
        {
           this.ShowPlayerProfile(this.StrategyGameInstance.ProfileInfo, requestRating);
        }

        /// <summary>
        /// CheckForVipStatus runs every frame and switches the VIP panels. Only while premium is
        /// active does the countdown run: after a refresh it subtracts frame time from WaitTime, so
        /// at about 60 fps roughly 60 frames pass before the next UpdateTimer call.
        /// </summary>
        private void Update()
        {
            if(this.CheckForVipStatus())
            {
                if (currentWaitingTime <= 0)
                {
                    currentWaitingTime = WaitTime;
                    this.UpdateTimer();
                }
                else
                {
                    currentWaitingTime -= Time.deltaTime;
                }
            }
        }

        /// <summary>
        /// Reads the premium flag of the local player from GameWorld.Strategy, whichever profile is
        /// displayed, shows the matching active or inactive panel, and returns the flag.
        /// </summary>
        private bool CheckForVipStatus()
        {
            var helper = GameWorld.Strategy.Player;
            var result = helper.HasPremium;
            this.nonActiveVip.gameObject.SetActiveFast(!result);
            this.activeVip.gameObject.SetActiveFast(result);
            return result;
        }

        /// <summary>
        /// Remaining time is the expiration tick count minus the current world time in ticks. With
        /// a day or more left it shows days.hours.minutes, for example 1 day 3 h 5 min gives
        /// "1.3.5". Otherwise it shows hours.minutes.seconds, for example "2.4.9". Fields are not
        /// zero-padded, and a non-positive remainder leaves the previous text unchanged.
        /// </summary>
        private void UpdateTimer()
        {
            var helper = GameWorld.Strategy.Player;
            var player = helper.GetPlayer();
            var currentTime = GameWorld.Time.Span;
            var remainTimer =
                System.TimeSpan.FromTicks(player.PremiumExpirationTime - currentTime.Ticks);
            if (remainTimer.TotalSeconds > 0)
            {
                if (remainTimer.Days > 0)
                {
                    vipTimer.text = string.Format("{0}.{1}.{2}", remainTimer.Days, remainTimer.Hours, remainTimer.Minutes);
                }
                else
                {
                    vipTimer.text = string.Format("{0}.{1}.{2}", remainTimer.Hours, remainTimer.Minutes, remainTimer.Seconds);
                }
            }
        }

        private void OpenVipStore()
        {
            Sound.SoundManager.PlayUiSound(Sound.UiSound.MapServiceClick);
            this.UiManager.UiScreenManager.RedirectTo(UiScreen.UiVipStore);
        }

        /// <summary>
        /// The passed selection value is ignored; the permission is rebuilt from both toggles so
        /// the server always receives the full pair.
        /// </summary>
        private void OnPermissionChanged(bool arg0)
        {
            var permission = this.GetPermission();
            this.StrategyGameInstance.PlayerApi.ChangeProfileNotificationPermissions(permission);
        }

        /// <summary>
        /// Maps the two toggle states onto one enum value: both selected gives Both, a single one
        /// gives ClanOnly or BattleOnly, and neither gives None. SetProfileInfo performs the
        /// reverse mapping.
        /// </summary>
        private ProfileNotificationPermissions GetPermission()
        {
            var canBeInvitedToClan = this.clanInviteAllowedButton.IsSelected;
            var canBeInvitedToBattle = this.battleInviteAllowedButton.IsSelected;
            if (canBeInvitedToClan && canBeInvitedToBattle)
            {
                return ProfileNotificationPermissions.Both;
            }

            if (canBeInvitedToClan)
            {
                return ProfileNotificationPermissions.ClanOnly;
            }

            if (canBeInvitedToBattle)
            {
                return ProfileNotificationPermissions.BattleOnly;
            }

            return ProfileNotificationPermissions.None;
        }

        /// <summary>
        /// The trimmed input is passed through UiManager.CheckUserName, and an empty result aborts
        /// before any state changes. Otherwise edit mode flips. Leaving edit mode submits the
        /// checked name and writes it to the label at once. Entering edit mode clears the input
        /// field and hides the name and clan labels.
        /// </summary>
        private void OnChangeNameClicked()
        {
            var text = this.inputField.text;
            text = text.Trim();
            
            text = this.UiManager.CheckUserName(text);
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            Sound.SoundManager.PlayUiSound(Sound.UiSound.OkButton);
            editNameMode = !editNameMode;

            if (editNameMode)
            {
                this.changeNamePencil.Disable();
                this.changeNameOK.Enable();
            }
            else
            {
                this.changeNamePencil.Enable();
                this.changeNameOK.Disable();
            }

            this.inputField.gameObject.SetActiveFast(editNameMode);
            this.nameText.gameObject.SetActiveFast(!editNameMode);
            this.clanNameText.gameObject.SetActiveFast(!editNameMode);
            
            if (!editNameMode && !string.IsNullOrEmpty(text))
            {
                this.UiManager.ChangeProfileName(text);
                this.nameText.text = text;
            }
            else
            {
                this.inputField.text = !editNameMode ? this.nameText.text : string.Empty;
            }

        }

        /// <summary>
        /// Ignored during battle. Otherwise the shared mini world is refilled with the shown
        /// profile's showcase cars and the garage opens. For another account the garage is pointed
        /// at the mini world's GameWorld and its buttons are hidden, so it shows only those cars.
        /// </summary>
        private void OnCarClicked()
        {
            if (this.UiManager.UiScreenManager.IsBattle)
            {
                return;
            }

            var miniWorld = MiniWorldStrategy.GetOrCreateMiniWorldStratagy(this.GameData);
            miniWorld.ClearWorld();
            foreach (var car in this.profileInfo.ShowcaseCars)
            {
                miniWorld.AddCar(car);
            }

            var currProfileId = this.StrategyGameInstance.AccountId;
            // The canvas manager is captured before the redirect and then used to find the garage
            // and top panel canvases.
            var canvasManager = this.UiCanvasManager;
            this.UiManager.UiScreenManager.RedirectTo(UiScreen.UiGarage);
            var garage = canvasManager.FindCanvas<UiGarage>();
            if (this.profileInfo.Id != currProfileId)
            {
                garage.FakeWorld = miniWorld.Resolve<GameWorld>();
                garage.HideButtons();
                garage.UpdateCarsFromOtherPlaces();
            }

            var topPanel = canvasManager.FindCanvas<UiTopPanel>();
            topPanel.Hide(false);
        }

        /// <summary>
        /// A null profile is logged and the screen navigates back. In battle, name changing and all
        /// VIP controls are disabled before drawing. Listeners are cleared before new ones are
        /// added, because this method can run more than once per canvas, as Initialize does for the
        /// own profile, and handlers would otherwise stack.
        /// </summary>
        public void ShowPlayerProfile(ProfileInfo profile, bool requestRating = true)
        {
            if (profile == null)
            {
                Log.Error("ShowPlayerProfile profile is null!");
                this.UiManager.UiScreenManager.OnBackPressed();
                return;
            }

            Log.Info("ShowPlayerProfile id" + profile.Id);
            this.clanBlock.SetProfile(profile);

            if (this.UiManager.UiScreenManager.IsBattle)
            {
                this.changeNameButton.interactable = false;
                this.changeNameButton.gameObject.Disable();

                this.vipStoreButton.interactable = false;
                this.vipStoreButton.gameObject.Disable();
                this.vipButtonNonActivated.gameObject.Disable();
                this.vipTimer.gameObject.Disable();
            }

            this.SetProfileInfo(profile, requestRating);
            this.Show(false);

            this.changeNameButton.onClick.RemoveAllListeners();
            this.garageButton.onClick.RemoveAllListeners();
            this.vipStoreButton.onClick.RemoveAllListeners();
            this.vipButtonNonActivated.onClick.RemoveAllListeners();

            this.garageButton.onClick.AddListener(this.OnCarClicked);
            // Only the own profile gets the rename and VIP store handlers; both VIP buttons open
            // the same store screen.
            if (AccountToShow == this.StrategyGameInstance.AccountId)
            {
                this.changeNameButton.onClick.AddListener(this.OnChangeNameClicked);
                if (this.vipStoreButton != null)
                {
                    this.vipStoreButton.onClick.AddListener(this.OpenVipStore);
                    this.vipButtonNonActivated.onClick.AddListener(this.OpenVipStore);
                }
            }
            else
            {
                this.changeNameButton.interactable = false;

                this.vipStoreButton.interactable = false;
                this.vipStoreButton.gameObject.Disable();
                this.vipButtonNonActivated.gameObject.Disable();
                this.vipTimer.gameObject.Disable();
            }
        }

        /// <summary>
        /// Fills every profile widget. The ratings request is optional so a redraw can skip a
        /// second server call. The mini world is cleared here and refilled with the squad showcase
        /// playcards further down.
        /// </summary>
        private void SetProfileInfo(ProfileInfo profile, bool requestRating)
        {
            this.currentProfile = profile;

            if (requestRating)
            {
                this.StrategyGameInstance.ServerApi.GetRatings()
                    .ContinueWith(
                        this.OnRatingsLoaded
                    );
            }

           
            var miniWorld = MiniWorldStrategy.GetOrCreateMiniWorldStratagy(this.GameData);
            miniWorld.ClearWorld();
            
            var name = profile.Name;

            // For other accounts the name is cut at the first '#', so "Rex#123" shows as "Rex".
            // The own name is kept whole, and a name that starts with '#' (index 0) is not cut.
            var idx = name.IndexOf("#", System.StringComparison.OrdinalIgnoreCase);
            if (idx > 0 && profile.Id != this.StrategyGameInstance.AccountId)
            {
                name = name.Substring(0, idx);
            }

            this.profileInfo = profile;
            this.nameText.text = name;
            
            
            levelText.text = profile.Level.ToString();

            // Level progress is drawn only for the own profile, from the local Experience item and
            // the current level template. For example, 350 experience with 500 needed shows
            // "350/500". When experience equals the requirement, the count is hidden and the
            // max-level title is shown instead.
            if (profile.Id == this.StrategyGameInstance.AccountId)
            {
                var exp = this.GameWorld.Strategy.Items.GetQuantity("Experience");
                var currentLevelTemplate = this.GameData.GetLevelTemplate(profile.Level);
                var expForNextLevel = currentLevelTemplate.ExperienceForNextLevel;
                levelProgressText.text = exp + "/" + expForNextLevel;

                if (exp == expForNextLevel)
                {
                    levelProgressText.gameObject.Disable();
                    levelProgressTitleText.text = this.StrategyGameInstance.GameData.LocalizationStrings.ProfileMaxLevel();
                }
                else
                {
                    levelProgressTitleText.text = this.StrategyGameInstance.GameData.LocalizationStrings.ProfileToNextLevel();
                    levelProgressText.gameObject.Enable();
                }
            }
            else
            {
                levelProgressTitleText.gameObject.Disable();
                levelProgressText.gameObject.Disable();
            }

            scoreText.text = profile.Score.ToString();

            // The label counts unlocked playcards beyond four: seven unlocked shows "+3", and four
            // or fewer hides the label.
            playcardsCountLabel.Text = "+" + (profile.UnlockedPlaycardTemplateIds.Count - 4);
            playcardsCountLabel.gameObject.SetActiveFast(profile.UnlockedPlaycardTemplateIds.Count > 4);

            // Same pattern for cars beyond the first: three showcase cars show "+2", and one or
            // none hides the label.
            carsCountLabel.Text = "+" + (profile.ShowcaseCars.Count - 1);
            carsCountLabel.gameObject.SetActiveFast(profile.ShowcaseCars.Count > 1);

            loosesCountText.text = profile.Defeats.ToString();
            victoriesCountText.text = profile.Victories.ToString();
         
            levelProgressFillImage.fillAmount = this.profileInfo.LevelProgress;

            this.squadPool.Reset();
            // Showcase playcards with a non-zero SquadId are ordered by SquadOrdinalNumber; each
            // takes the next pool element and is added to the mini world. For the own profile,
            // local squad entities are also listed and sorted with SquadCompare.
            var showcase = profile.ShowcasePlaycards.Where(p => p.SquadId != 0).ToSortedList(p => p.SquadOrdinalNumber).Values;
            var items = profile.Id == this.StrategyGameInstance.AccountId ?
                    this.GameWorld.Strategy.Items.ListPlaycards(PlaycardsFilter.IsInSquad).ToList() : null;
            if (items != null)
            {
                items.Sort(UiPlaycardsHelper.SquadCompare);
            }

            foreach (var playcard in showcase)
            {

                miniWorld.AddPlaycard(playcard);
                this.squadPool.GetNextElement().PlaycardTemplate = this.GameData.GetPlaycardTemplate(playcard.TemplateId);
            }

            if (items != null)
            {
                foreach (var item in items)
                {
                    // Each local squad entity is attached to the pool slot at its ordinal minus
                    // one, so ordinal 3 fills slot 2. The loop stops at the first ordinal beyond
                    // the filled slots.
                    var index = item.GetComponent<PlaycardComponent>().SquadOrdinalNumber - 1;
                    if (this.squadPool.Count() > index)
                    {
                        this.squadPool.GetElementAt(index).Entity = item;
                    }
                    else
                    {
                        break;
                    }
                }
            }            

            // With exactly one showcase car that car is used; otherwise the first car marked
            // IsInSquad is used. A null or empty list gives no car.
            var car = profile.ShowcaseCars == null || profile.ShowcaseCars.Count <= 0
                              ? null
                              : profile.ShowcaseCars.First(c => profile.ShowcaseCars.Count == 1 || c.IsInSquad);

            var carTemplate = car != null ? this.GameData.GetCarTemplate(car.TemplateId) : null;
            this.carIconImage.sprite = carTemplate == null ? null : UiResourcesHelper.Load<Sprite>(carTemplate.IconSet.FrontSmall.Id);
            if (carTemplate == null)
            {
                // Without a car template, the icon's grandparent container is hidden.
                this.carIconImage.transform.parent.parent.gameObject.Disable();
            }

            // Renaming and invite permission toggles appear only on the own profile; the avatar
            // button is always hidden.
            this.changeNameButton.gameObject.SetActiveFast(this.profileInfo.Id == this.StrategyGameInstance.AccountId);
            this.changeAvatarButton.gameObject.SetActiveFast(false);

            this.inviteButtonsGameObject.gameObject.SetActiveFast(this.profileInfo.Id == this.StrategyGameInstance.AccountId);

            // Reverses GetPermission: ClanOnly or Both selects the clan toggle, and BattleOnly or
            // Both selects the battle toggle.
            var clanInviteAllowed = this.profileInfo.NotificationPermissions == Evrino.MadDogs.Server.Api.Rest.ProfileNotificationPermissions.ClanOnly
                                    || this.profileInfo.NotificationPermissions == Evrino.MadDogs.Server.Api.Rest.ProfileNotificationPermissions.Both;
            this.clanInviteAllowedButton.SetSelection(clanInviteAllowed);

            var battleInviteAllowed = this.profileInfo.NotificationPermissions == Evrino.MadDogs.Server.Api.Rest.ProfileNotificationPermissions.BattleOnly
                                      || this.profileInfo.NotificationPermissions == Evrino.MadDogs.Server.Api.Rest.ProfileNotificationPermissions.Both;
            this.battleInviteAllowedButton.SetSelection(battleInviteAllowed);
            // Moving the label to the last sibling draws it above the squad cards.
            this.playcardsCountLabel.transform.SetAsLastSibling();
        }

        /// <summary>
        /// The ratings list is searched linearly for the displayed profile's account, so the result
        /// is matched against profileInfo as it stands when the response arrives. A match shows its
        /// rank, and no match shows "100+". On error the rating text is left unchanged.
        /// </summary>
        private void OnRatingsLoaded(Plugins.Async.Promise<Evrino.MadDogs.Server.Api.Rest.RatingsResponse> promise)
        {

            if (promise.HasErrors)
            {
                Log.Error(promise.Error);
                return;
            }

            var ratings = promise.GetResult();
            var accId = this.profileInfo.Id;

            var length = ratings.Ratings.Count;
            var ratingExist = false;
            for (var r = 0; r < length; r++)
            {
                if (ratings.Ratings[r].AccountId != accId)
                {
                    continue;
                }

                ratingExist = true;
                this.SetRatingValue(ratings.Ratings[r].Rank.ToString());
                break;
            }
            
            if (!ratingExist)
            {
                this.SetRatingValue("100+");
            }
        }

        private void SetRatingValue(string value)
        {
            this.ratingCountText.text = value;
        }
        
        /// <summary>
        /// A clan info update redraws the clan block when the displayed profile shares the local
        /// player's clan. Outside battle nothing else happens; in battle, an end-of-turn event
        /// passes the next team to the turn timer.
        /// </summary>
        public override void OnEvent(Evrino.MadDogs.Game.Events.IEvent eventObject)
        {
            base.OnEvent(eventObject);

             if ((eventObject is PrivateClanInfoUpdatedEvent) 
                && this.currentProfile != null
                && this.currentProfile.ClanId == this.StrategyGameInstance.ProfileInfo.ClanId)
            {
                this.clanBlock.SetProfile(currentProfile);
            }

            if (!this.UiManager.UiScreenManager.IsBattle)
            {
                return;
            }

            if (eventObject is UiBattleEndTurnEvent battleEvent)
            {
                this.turnTimer.UpdateTeam(battleEvent.nextTeam);
            }
        }

        /// <summary>
        /// Outside battle the turn timer is hidden, so it is only advanced here once per second
        /// during battle.
        /// </summary>
        public override void EachSecondUpdate()
        {
            base.EachSecondUpdate();
            if (!this.UiManager.UiScreenManager.IsBattle)
            {
                return;
            }

            this.turnTimer.UpdateTimer();
        }

        #endregion
    }
}
