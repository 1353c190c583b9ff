/*
 * Coordinates the game client's UI around one strategy game session. The constructor builds the
 * canvas, screen, sound, popup, notification, clan, analytics and tutorial helpers, each handed
 * this manager, and registers the object as the static instance that the static helpers route
 * through. Game events reach Offer, which reacts by type by opening popups, running strategy
 * commands or switching screens, and then forwards every event to the canvas helper and, during
 * the tutorial, to the tutorial. Update, which its owner calls each frame, tracks modifier keys
 * and taps, runs a once-per-second check of finished processes and quests, and starts a reconnect
 * once GameState becomes NeedToReload. Reconnection runs RestartStrategyGameInstance, then the
 * Auth coroutine, then OnRestartComplete, which swaps in a freshly authorized strategy game
 * component and backs off between attempts. Video-ad bookkeeping is kept in fields so the right
 * screen can be restored once the session initializes again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Assets.Plugins.Async;
using Assets.Plugins.Logs;
using Assets.Scripts.Game.Events;
using Assets.Scripts.Game.Net;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.Tutorial;
using Assets.Scripts.Game.UI;
using Assets.Scripts.Game.UI.Canvases;
using Assets.Scripts.Game.UI.Canvases.Battle;
using Assets.Scripts.Game.UI.Canvases.City;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Buttons;
using Assets.Scripts.Game.UI.Helpers;
using Evrino.MadDogs;
using Evrino.MadDogs.Artemis;
using Evrino.MadDogs.Game;
using Evrino.MadDogs.Game.Commands.Strategy;
using Evrino.MadDogs.Game.Commands.Strategy.Cases;
using Evrino.MadDogs.Game.Commands.Strategy.Missions;
using Evrino.MadDogs.Game.Commands.Strategy.Playcards;
using Evrino.MadDogs.Game.Commands.Strategy.Raids;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.Game.Helpers.Strategy;
using Evrino.MadDogs.GameParameters;
using Evrino.MadDogs.Server;
using Evrino.MadDogs.Server.Api.Channels.BattleRoom;
using Evrino.MadDogs.Server.Api.Channels.ClanRoom;
using Evrino.MadDogs.Server.Api.Channels.Matchmaker;
using Evrino.MadDogs.Server.Api.Channels.PlayerRoom;
using Evrino.MadDogs.Server.Api.Rest;
using Game.Tactical.View;
using Game.UI.Canvases.Battle;
using Game.UI.Canvases.City;
using Game.UI.Helpers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.SocialPlatforms;
using Coroutine = Assets.Plugins.Async.Coroutine;
using UiButtonStyleEnum = Assets.Scripts.Game.UI.Common.Buttons.BuyButton.UiButtonStyleEnum;

namespace Assets.Scripts.Game.UI
{
    public class UiManager : IEventSubscriber
    {
        /// <summary>
        /// While set, this tutorial instance takes precedence over RealStrategyGameInstance in the
        /// StrategyGameInstance property. CreateStrategyGameInstance points its Sgi at each newly
        /// created real instance.
        /// </summary>
        public TutorialStrategyGameInstance TutorialStrategyGameInstance;

        public readonly GameSettings GameSettings;
        public readonly UiCanvasHelper UiCanvasManager;
        public readonly UiScreenManager UiScreenManager;
        public readonly SoundManager SoundManager;
        public readonly UiPopUpHelper PopUpHelper;
        public readonly UiClanRequestHelper ClanHelper;
        public Notifications Notifications;
        public readonly UiCustomState CustomState;
        public string currentLanguage;
        private readonly Analitics.AnaliticsHelper analiticsHelper;
        /// <summary>
        /// Polled by Update with TimeIsElapsed(1) to gate EachSecondUpdate, so the per-second
        /// checks run at most about once a second instead of every frame.
        /// </summary>
        private readonly TimeElapser timeElapser = new TimeElapser(false);
        /// <summary>
        /// Cached result of the TacticalViewInstance lookup. LoadCityCoroutine clears it so the
        /// next access searches the newly loaded scene instead of returning an object from the old
        /// one.
        /// </summary>
        private TacticalViewInstance tvi;

        /// <summary>
        /// Set when the player answers the raid popup with either button, so the popup does not
        /// come back every second. It is cleared on game initialization, after the city scene
        /// loads, or by ResetRaidsPopUp.
        /// </summary>
        private bool dontOpenRaidEndPopUp;
        public bool IsWatchingVideoAd;
        public float LastVideoAdEndTime;
        public bool VideoAdWatched;
        /// <summary>
        /// Reconnect backoff: the attempt with counter n waits ReconnectAttempTime * n seconds,
        /// clamped to this cap. The first attempts wait 0, 5, 10, 15, 20, 25 and 30 seconds, and
        /// every later one waits 30 because 35 and above clamp down.
        /// </summary>
        private const int MaxReconnectAttemptsTime = 30;
        private const int ReconnectAttempTime = 5;
        /// <summary>
        /// Grace period in seconds after LastVideoAdEndTime during which OnApplicationPause ignores
        /// a resume on the battle screen. WatchedVideoAdsAfterBattle raises it to 4.5.
        /// </summary>
        public float TimeToWaitVideoAds = 2f;
        /// <summary>
        /// Screen path, pending reward and origin flag recorded by the two WatchedVideoAds methods.
        /// CheckReconnectAfterVideoAds consumes them and clears them again.
        /// </summary>
        private Dictionary<string, string> lastVideoPathScreen;
        private ItemsWithQuantity afterBatteReward;
        private bool adsFromBattleResult;
        /// <summary>
        /// Callbacks run on any mouse press or touch start by CheckForAnyClick. Add and Remove keep
        /// each delegate at most once.
        /// </summary>
        private List<Action> anyClickListeners = new List<Action>();
        public bool VideoFinished;
        private int reconnectAttemptsCount;
        private float currentReconnectTime;
        /// <summary>
        /// Text of the last server message. ShowServerMessagePopUp falls back to it when called
        /// with a null or empty message.
        /// </summary>
        private string lastServerMessage = string.Empty;
        private int cityMapShowedCase;
        public bool IsBattleScene;

        /// <summary>
        /// Evaluated when the UiManager is constructed, so a GameInstance component must already
        /// exist in the scene at that moment. The strategy and tactical game components are added
        /// to and removed from this object.
        /// </summary>
        public GameObject gameObject = UnityEngine.Object.FindObjectOfType<GameInstance>().gameObject;
        private bool dontOpenDailyQuestPopUp;
        /// <summary>
        /// Maximum allowed age of PlayerApi.LastActivityTime. Past it, CheckLastUpdateTime requests
        /// a reload.
        /// </summary>
        readonly TimeSpan lastActivityTimeTimeout = TimeSpan.FromSeconds(18);
        private Coroutine<bool> authCoroutine;
        private global::Authorization auth;
        /// <summary>
        /// A resume on the battle screen after a pause longer than this many seconds triggers a
        /// reload. Shorter pauses only refresh notifications.
        /// </summary>
        private float pauseRecconectTimer=5f;
        private float lastPauseBeginTime = 0f;

        GameState gs;

        /// <summary>
        /// Last constructed UiManager. The static members RaiseUiEvent, IsUiRaycasted and
        /// CheckForCity all go through it.
        /// </summary>
        private static UiManager instance;

        public UiManager(GameSettings gameSettings)
        {
            if (gameSettings == null) throw new ArgumentNullException("gameSettings");
            // Registered before the helpers below are built, so static calls such as RaiseUiEvent
            // already reach this object while construction continues.
            instance = this;

            GameSettings = gameSettings;
            ServerApi = new ServerApi(gameSettings);
            CustomState = new UiCustomState(this);

            UiCanvasManager = new UiCanvasHelper(this);

            SoundManager = new SoundManager(this);
            UiScreenManager = new UiScreenManager(this);
            PopUpHelper = new UiPopUpHelper(this);
            Notifications = new Notifications(this);
            ClanHelper = new UiClanRequestHelper(this);
            analiticsHelper = new Analitics.AnaliticsHelper(this, BuildParameters.IsTestBuild);
            UiTutorial = new UiTutorial(this);

            // Backdates the last ad end by twice the wait, which is 4 seconds with the default of
            // 2. The post-ad grace window checked in OnApplicationPause has therefore already
            // passed at startup.
            LastVideoAdEndTime = Time.realtimeSinceStartup - TimeToWaitVideoAds * 2;

            GameState = GameState.Initializing;
        }
        /// <summary>
        /// Update and OnApplicationPause compare states by their numeric enum values, so states
        /// declared before Connected count as not yet running.
        /// </summary>
        public GameState GameState
        {
            get
            {
                return gs;
            }
            private set
            {
                Log.Debug("Try to set GameState to " + value);
                // NeedToReload is accepted only from Connected or ReloadingFailed. From Reloading
                // or Initializing it is dropped, while every other value is set unconditionally.
                // OnRestartComplete relies on this by passing through ReloadingFailed.
                if (value == GameState.NeedToReload && gs != GameState.Connected && gs != GameState.ReloadingFailed) return;        //restart is already in progress, do nothing 
                gs = value;
                Log.Info("GameState is changed to " + value);
            }
        }



        public ILog Log
        {
            // Looked up from the log manager on every access; nothing is cached.
            get { return UnityLogManager.Default.GetLogger(GetType()); }
        }

        public PrivateClanInfo ClanInfo { get; set; }

        public StrategyGameInstance RealStrategyGameInstance { get; private set; }
        public IStrategyGameInstance StrategyGameInstance
        {
            get
            {
                // Most code here goes through this property and so works on the tutorial instance
                // during the tutorial. The reconnect code uses RealStrategyGameInstance directly.
                return (IStrategyGameInstance)TutorialStrategyGameInstance ?? RealStrategyGameInstance;
            }
        }

        public ServerApi ServerApi { get; private set; }

        public TacticalViewInstance TacticalViewInstance
        {
            // Searched in the scene on the first access and cached in tvi until LoadCityCoroutine
            // clears it.
            get { return tvi ?? (tvi = UnityEngine.Object.FindObjectOfType<TacticalViewInstance>()); }
        }

        public UiTutorial UiTutorial { get; private set; }

        public MatchmakerClient Matchmaker
        {
            // Read through StrategyGameInstance, so during the tutorial this is the tutorial
            // instance's matchmaker.
            get { return StrategyGameInstance.Matchmaker; }
        }

        public Camera UiCamera { get; set; }

        public Analitics.AnaliticsHelper AnaliticsController
        {
            get { return analiticsHelper; }
        }

        public UiScreen LastVideoAdScreen { get; private set; }
        public bool BlockBattleBecauseOfRestartMessage { get; private set; }
        public bool DailyQuestBecameAvailable { get; private set; }

        /// <summary>
        /// Dispatches on the runtime type of the event, and at most one branch of the chain runs.
        /// Some branches also require a state or screen, such as BattleInitializationEvent only
        /// while Connected; if that test fails, no branch handles the event and it only goes to the
        /// shared forwarding at the end. The method always returns Accepted.
        /// </summary>
        public EventStatus Offer(IEvent eventObject)
        {
            // Runs only for an initialization event that arrives while the state isn't already
            // Connected, so a repeat does not redo the setup. The branch marks the session
            // Connected, refreshes server-side processes, subscribes to the matchmaker, removes
            // the loading canvas and picks the first screen.
            if (eventObject is UIGameInitializedEvent && GameState != GameState.Connected)
            {
                Log.Info("UIGameInitializedEvent");
                GameState = GameState.Connected;
                UiCanvasManager.UiConnectionIndicator.UpdateVisibility();
                UpdateGameWorldProcesses();
                SoundManager.SetDefalutVolume(CustomState.GetFloat("SoundVolume", 1f));
                StrategyGameInstance.LookForStartedMissions();
                Matchmaker.EventQueue.Subscribe("UiManager", this);
                Matchmaker.RequestStatus();
                Notifications.Update();
                // Every new or reconnected session starts with both popup suppressions cleared.
                dontOpenRaidEndPopUp = false;
                dontOpenDailyQuestPopUp = false;
                var loading = UnityEngine.Object.FindObjectOfType<UiLoading>();
                if (loading != null) loading.Destroy();
                UiTutorial.Init();
                // Outside the tutorial the city map is opened here. CheckReconnectAfterVideoAds
                // below may then move on to the screen saved before a video ad.
                if (!UiTutorial.IsTutorial)
                {
                    UiScreenManager.RedirectTo(UiScreen.UiCityMap);
                }
                // First run with no stored profile name: GetDefaultName builds a default and
                // ChangeProfileName sends it, storing it locally only if the server accepts it.
                if (!CustomState.ContainsKey("ProfileName"))
                {
                    GetDefaultName(ChangeProfileName);
                }
                CheckReconnectAfterVideoAds();
            }
            else if (eventObject is UiServerMessageEvent)
            {
                var e = (UiServerMessageEvent)eventObject;
                // Remaining countdown, reduced by how long ago the server sent the message. A
                // 10-minute countdown sent 3 minutes ago by server time leaves 7 minutes, so
                // battles are blocked. Duration() keeps the age non-negative whichever time is
                // later.
                var timeDelta = e.countDown - (StrategyGameInstance.PlayerApi.ServerTime - e.messageServerTime).Duration();
                BlockBattleBecauseOfRestartMessage = timeDelta > TimeSpan.Zero;
                lastServerMessage = e.message;
                // && binds tighter than ||. The popup shows when the countdown hasn't run out and
                // no battle is on screen, and it always shows when the message carries a zero
                // countdown.
                if (timeDelta >= TimeSpan.Zero && !UiScreenManager.IsBattle || e.countDown == TimeSpan.Zero)
                {
                    ShowServerMessagePopUp(lastServerMessage);
                }
            }
            else if (eventObject is BattleInitializationEvent && GameState == GameState.Connected)
            {
                var e = (BattleInitializationEvent)eventObject;
                Log.Debug("BattleInitializationEvent");
                new Coroutine(StartBattleCoroutine(e)).LogErrors();
            }
            else if (eventObject is ItemsChangedEvent)
            {
                var e = (ItemsChangedEvent)eventObject;

                // Experience gains try a level-up only if enough experience exists and the clans
                // screen isn't open. Leaving the clans screen makes the attempt later, in the
                // UiScreenIsChangedEvent branch.
                if (e.ItemTemplateId == "Experience" && UiScreenManager.CurrentScreen!= UiScreen.UiClans )
                {
                    if (StrategyCommand.Check.HasEnoughExperienceToLevelUp(StrategyGameInstance) == true)
                    {
                        UiCommandsHelper.TryLevelUp(StrategyGameInstance, true);
                    }
                }
                else if (e.ItemTemplateId == "Premium1Day")
                {
                    UiCommandsHelper.TryConvertPremium(StrategyGameInstance);
                }
                else if (e.ItemTemplateId == "RealMoney" && e.AttemptedValue>0)
                {
                    // Only increases, those with a positive AttemptedValue, open the reward popup,
                    // and the call goes through the static instance.
                    instance.PopUpHelper.ShowReward(e);
                }
            }
            else if (eventObject is PlayerLeveledUpEvent)
            {
                var e = (PlayerLeveledUpEvent)eventObject;
                // A level-up to level 1 shows no popup and skips the profile refresh.
                if (e.NewLevel != 1)
                {
                    StrategyGameInstance.RefreshProfileInfo();
                    UiCanvasManager.GetOrCreatePopup<UiLevelUp>();
                }
            }
            else if (eventObject is PlaycardUpgradedEvent)
            {
                var e = (PlaycardUpgradedEvent)eventObject;
                var popup = UiCanvasManager.GetOrCreatePopup<UiPlaycardLevelUp>();
                popup.SetEvent(e);
            }
            else if (eventObject is UiScreenIsChangedEvent)
            {
                var e = (UiScreenIsChangedEvent)eventObject;

                // Catches up on the level-up attempt that the Experience branch skipped while the
                // clans screen was open.
                if (GameState == GameState.Connected && e.previousScreen == UiScreen.UiClans)
                {
                    UiCommandsHelper.TryLevelUp(StrategyGameInstance);
                }

                if (SoundManager != null)
                {
                    SoundManager.ScreenChanged(e.newScreen);
                }
            }
            else if (eventObject is PrivateClanInfoUpdatedEvent)
            {
                var e = (PrivateClanInfoUpdatedEvent)eventObject;
                ClanInfo = e.NewClanInfo;


                // Cuts each member and invitation name at its first '#': "Bob#123" becomes "Bob".
                // A name starting with '#' has index 0 and is left unchanged. The names are edited
                // in place on the stored ClanInfo.
                if (ClanInfo!=null)
                {
                    foreach (var member in ClanInfo.Members)
                    {
                        int index = member.Name.IndexOf("#", StringComparison.Ordinal);
                        if (index > 0)
                            member.Name = member.Name.Substring(0, index);
                    }
                    foreach (var invitation in ClanInfo.Invitations)
                    {
                        int index = invitation.Name.IndexOf("#", StringComparison.Ordinal);
                        if (index > 0)
                            invitation.Name = invitation.Name.Substring(0, index);
                    }
                
                }
            }
            else if (eventObject is ClanPlaycardRequestCooldownEvent)
            {
                var e = (ClanPlaycardRequestCooldownEvent) eventObject;
                // Stored as an absolute UTC time: a 90-second cooldown received now ends 90
                // seconds from the current clock.
                UiClanChat.CooldownEnded = DateTime.UtcNow.Add(e.Cooldown);
            }
            else if (eventObject is RaidMissionBecameAvailableEvent)
            {
                var e = (RaidMissionBecameAvailableEvent)eventObject;
                // A tier whose raid mission has become available is removed from the informant
                // tiers helper.
                UiInformantTiersHelper.RemoveTier(e.Tier);
            }
            else if (eventObject is WeaponUpgradedEvent)
            {
                var e = (WeaponUpgradedEvent) eventObject;
                var weapon = StrategyGameInstance.GameWorld.Strategy.Items.Get(e.ItemId);
                var popup = UiCanvasManager.GetOrCreatePopup<UiWeaponLevelUp>();
                popup.SetData(weapon);
            }
            else if (eventObject is DailyQuestBecameAvailableEvent)
            {
                GetDailyQuestBecameAvailable();
            }
            else if (eventObject is UIConnectionToRoomEstablishedEvent)
            {
                var e = (UIConnectionToRoomEstablishedEvent)eventObject;
                // Only the matchmaker's own room matters. When the connection to it is
                // re-established, its status is requested again.
                if (Matchmaker != null && e.RoomId == Matchmaker.RoomId)
                {
                    Matchmaker.RequestStatus();
                }
            }
            else if (eventObject is UIConnectionToRoomLostEvent)
            {
                var e = (UIConnectionToRoomLostEvent)eventObject;
                if (Matchmaker != null && e.RoomId == Matchmaker.RoomId)
                {
                    Log.Error(eventObject);
                }
            } 
            else if (eventObject is MatchmakerStatusEvent && !UiScreenManager.IsBattle)
            {
                var e = (MatchmakerStatusEvent)eventObject;
                // Ignored while a battle is on screen (checked in the branch condition). A
                // Checking or Waiting status opens the battle preparation popup.
                if (e.Status == MatchmakingStatus.Checking || e.Status == MatchmakingStatus.Waiting)
                {
                    UiCanvasManager.GetOrCreatePopup<UiBattlePrepare>();
                }
            }
            else if (eventObject is PlayerNotificationAddedEvent)
            {
                var e = (PlayerNotificationAddedEvent)eventObject;
                // Timer changes refresh the profile of the real instance, even during the
                // tutorial. Server messages are raised again as UiServerMessageEvent, which
                // re-enters Offer through the static instance and lands in the branch above.
                if (e.message.Type == NotificationMessageType.TimerStateChanged)
                {                   
                    RealStrategyGameInstance.RefreshProfileInfo();
                }
                else if(e.message.Type == NotificationMessageType.ServerMessage || e.message.Type == NotificationMessageType.ForcedServerMessage)
                {
                    var content = e.message.Content as ServerMessageEvent; 
                    if (content!= null)
                    {
                        RaiseUiEvent(new UiServerMessageEvent(content.Message, content.Countdown, content.ServerTime));
                    }
                }
                // Every notification, whatever its type, also re-checks started missions and the
                // matching lock popup.
                CheckStartedMissions();
            }
            else if (eventObject is GameWorldStateEvent)
            {
                // With a fresh world state and no started mission, the ReloadGame screen is opened
                // and a level-up tried. When a mission is started, CheckStartedMissions has shown
                // the lock popup instead, and the screen stays as it is.
                if (!CheckStartedMissions() && GameState == GameState.Connected)
                {
                    UiScreenManager.RedirectTo(UiScreen.ReloadGame);
                    UiCommandsHelper.TryLevelUp(StrategyGameInstance);
                }
            }
            else if (eventObject is GameWorldUpdateEvent && ((GameWorldUpdateEvent)eventObject).Command is StartMissionCommand)
            {
                StrategyGameInstance.LookForStartedMissions();
            }
            else if (eventObject is MissionCompletedEvent)
            {
                CheckStartedMissions();
            }
            else if (eventObject is MissionCancelledEvent)
            {
                CheckStartedMissions();
            }
            else if (eventObject is UiGameIsDestroyedEvent)
            {
                // Only a running session is marked for reload, and Update then calls
                // RestartStrategyGameInstance on its next pass.
                if (GameState == GameState.Connected)
                {
                    Log.Warn("UiGameIsDestroyedEvent need to reload");
                    GameState = GameState.NeedToReload;
                }
            }
            else if (eventObject is UiJoinedToBattleRoomEvent)
            {
                var e = (UiJoinedToBattleRoomEvent)eventObject;
                Notifications.CurrentBattle = e.battleRoom.RoomId;
                // Subscribes this manager to the battle's event queue, so tactical events also
                // pass through Offer.
                e.tacticalGameInstance.EventQueue.Subscribe("UiManagerTacticalSubscriber", this);
                UiCanvasManager.UiConnectionIndicator.BattleRoom = e.battleRoom;
            }
            else if (eventObject is UiBattleRoomIsDisposedEvent)
            {
                var e = (UiBattleRoomIsDisposedEvent)eventObject;
                // If the room goes away while the battle screen is still shown, the battle counts
                // as lost.
                if (UiScreenManager.IsBattle)
                {
                    PopUpHelper.BattleLost();
                }
                Notifications.CurrentBattle = null;
                // Clears the indicator only if it still shows this room, so a newer battle room
                // set meanwhile is kept.
                if (UiCanvasManager.UiConnectionIndicator.BattleRoom == e.battleRoom)
                {
                    UiCanvasManager.UiConnectionIndicator.BattleRoom = null;
                }
            }
            // Every event, whether a branch handled it or not, reaches the canvas helper and,
            // during the tutorial, the tutorial as well.
            UiCanvasManager.OnEvent(eventObject);
            if (UiTutorial.IsTutorial && UiTutorial != null)
            {
                UiTutorial.OnEvent(eventObject);
            }
            return EventStatus.Accepted;
        }

        /// <summary>
        /// Server-side chores run on each initialization: start a daily case if none is opening,
        /// refresh daily quests, try a level-up and premium conversion, and request raid missions.
        /// </summary>
        private void UpdateGameWorldProcesses()
        {
            TryStartDailyCase();
            UiCommandsHelper.TryRefreshDailyQuests(StrategyGameInstance);
            UiCommandsHelper.TryLevelUp(StrategyGameInstance);
            UiCommandsHelper.TryConvertPremium(StrategyGameInstance);
            RequestRaidMissions();
        }

        /// <summary>
        /// Contains no yield return, so it finishes within the coroutine's first step. It stops
        /// unless the session is Connected, a TacticalGameInstance component sits on the game
        /// object and a mission is started; otherwise it opens the battle screen and fills its load
        /// screen with the mission and opponents.
        /// </summary>
        private IEnumerable StartBattleCoroutine(BattleInitializationEvent e)
        {
            Log.Debug("StartBattleCoroutine");
            if (GameState != GameState.Connected)
            {
                yield break;
            }
            if (gameObject.GetComponent<TacticalGameInstance>() == null || StrategyGameInstance == null || !StrategyGameInstance.GameWorld.Strategy.Missions.List(MissionsFilter.IsStarted).Any())
            {
                yield break;
            }
            UiScreenManager.RedirectTo(UiScreen.UiBattle);
            var battleLoadScreen = UiCanvasManager.FindCanvas<UiBattleLoadScreen>();
            battleLoadScreen.SetMission(e.MissionTemplateId);
            battleLoadScreen.SetOpponents(e.Opponents);
        }

        /// <summary>
        /// Returns whether any mission is started, or false when there is no instance or the
        /// session isn't Connected. A started mission outside battle locks the screen with a
        /// waiting popup; otherwise any lock notification is removed.
        /// </summary>
        public bool CheckStartedMissions()
        {
            Log.Debug("CheckStartedMissions imposible:" +(StrategyGameInstance==null || !(GameState == GameState.Connected)));
            if (StrategyGameInstance == null || !(GameState == GameState.Connected))
            {
                return false;
            }
            var anyStartedMission = StrategyGameInstance.GameWorld.Strategy.Missions.List(MissionsFilter.IsStarted).Any();
            if (anyStartedMission && !UiScreenManager.IsBattle)
            {
                StrategyGameInstance.LookForStartedMissions();
                PopUpHelper.LockScreen(
                    StrategyGameInstance.GameData.LocalizationStrings.WaitingTitle(),
                    StrategyGameInstance.GameData.LocalizationStrings.BattleLoadingPopupMessage()
                    );
            }
            else
            {
                UiCanvasManager.DestroyCanvas<UiLockNotification>();
            }
            Log.Debug("CheckStartedMissions anyStartedMission" + anyStartedMission);
            Log.Debug("CheckStartedMissions is battle " + UiScreenManager.IsBattle);
            return anyStartedMission;
        }


        /// <summary>
        /// Does nothing while any confirm dialog is open, so messages don't stack. A message that
        /// is a known localization key is shown translated, otherwise as it is, and the single
        /// button just closes the dialog.
        /// </summary>
        public void ShowServerMessagePopUp(string message)
        {
            var popup = UiCanvasManager.FindCanvas<UiConfirm>();
            if (popup == null)
            {
                if (string.IsNullOrEmpty(message))
                {
                    message = lastServerMessage;
                }
                var dialog = UiCanvasManager.GetOrCreatePopup<UiConfirm>();
                dialog.DisableBackGroundButton();
                dialog.Title = StrategyGameInstance.GameData.LocalizationStrings.ServerMessagePopUpTitle();
                dialog.Message = !StrategyGameInstance.GameData.HasLocalizationString(message) ? message : (string)StrategyGameInstance.GameData.GetLocalizationString(message).Text_ByLanguage;
                dialog.AddTextButton(UiButtonStyleEnum.Red, StrategyGameInstance.GameData.LocalizationStrings.YesButton(), () => { }, UiSound.CancelButton);
            }
        }

        /// <summary>
        /// Only raises the flag; it is cleared again by DailyQuestBecameAvailablePopUpShowned.
        /// During the tutorial the event is ignored.
        /// </summary>
        private void GetDailyQuestBecameAvailable()
        {
            if (UiTutorial.IsTutorial) return;
            DailyQuestBecameAvailable = true;
        }
        /// <summary>
        /// EachSecondUpdate calls this every second while a finished mission process exists. It
        /// stays silent on screens where the popup would interrupt and while another confirm dialog
        /// is open, so it simply tries again on a later second. Either button sets the suppression
        /// flag.
        /// </summary>
        private void CheckRaidMissionsForEnd()
        {
            if (UiTutorial.IsTutorial) return;
            if (dontOpenRaidEndPopUp || UiScreenManager.IsBattle ||
                UiScreenManager.CurrentScreen == UiScreen.UiInformant ||
                UiScreenManager.CurrentScreen == UiScreen.UiInformantMission ||
                UiScreenManager.CurrentScreen == UiScreen.UiCasinoWheel ||
                UiScreenManager.CurrentScreen == UiScreen.UiDailyQuests ||
                UiScreenManager.CurrentScreen == UiScreen.Loading ||
                UiScreenManager.CurrentScreen == UiScreen.ReloadGame ||
                UiScreenManager.CurrentScreen == UiScreen.UiFakeBattleResults)
            {
                return;
            }
            var popup = UiCanvasManager.FindCanvas<UiConfirm>();
            if (popup == null)
            {
                var dialog = UiCanvasManager.GetOrCreatePopup<UiConfirm>();
                dialog.DisableBackGroundButton();
                dialog.Title = StrategyGameInstance.GameData.LocalizationStrings.RaidPopUpTitle();
                dialog.Message = StrategyGameInstance.GameData.LocalizationStrings.RaidPopUpDescription();
                dialog.AddTextButton(UiButtonStyleEnum.Red, StrategyGameInstance.GameData.LocalizationStrings.RaidPopUpNo(),
                    () =>
                    {
                        dontOpenRaidEndPopUp = true;
                    }, UiSound.CancelButton);
                dialog.AddTextButton(UiButtonStyleEnum.Green,
                    StrategyGameInstance.GameData.LocalizationStrings.RaidPopUpYes(), () =>
                    {
                        dontOpenRaidEndPopUp = true;
                        UiScreenManager.RedirectTo(UiScreen.UiInformant);
                    }, UiSound.OkButton);
            }
        }

        /// <summary>
        /// Same screen gating and retry behaviour as the raid popup, with its own suppression flag.
        /// Yes opens the daily quests screen.
        /// </summary>
        private void DailyQuestPopUp()
        {
            if (UiTutorial.IsTutorial) return;
            if (dontOpenDailyQuestPopUp || UiScreenManager.IsBattle ||
                UiScreenManager.CurrentScreen == UiScreen.UiInformant ||
                UiScreenManager.CurrentScreen == UiScreen.UiInformantMission ||
                UiScreenManager.CurrentScreen == UiScreen.UiCasinoWheel ||
                UiScreenManager.CurrentScreen == UiScreen.UiDailyQuests ||
                UiScreenManager.CurrentScreen == UiScreen.Loading ||
                UiScreenManager.CurrentScreen == UiScreen.ReloadGame ||
                UiScreenManager.CurrentScreen == UiScreen.UiFakeBattleResults)
            {
                return;
            }
            var popup = UiCanvasManager.FindCanvas<UiConfirm>();
            if (popup == null)
            {
                var dialog = UiCanvasManager.GetOrCreatePopup<UiConfirm>();
                dialog.DisableBackGroundButton();
                dialog.Title = StrategyGameInstance.GameData.LocalizationStrings.DailyQuestPopUpTitle();
                dialog.Message = StrategyGameInstance.GameData.LocalizationStrings.DailyQuestPopUpDescription();
                dialog.AddTextButton(UiButtonStyleEnum.Red, StrategyGameInstance.GameData.LocalizationStrings.DailyQuestPopUpNo(),
                    () =>
                    {
                        dontOpenDailyQuestPopUp = true;
                    }, UiSound.CancelButton);
                dialog.AddTextButton(UiButtonStyleEnum.Green,
                    StrategyGameInstance.GameData.LocalizationStrings.DailyQuestPopUpYes(), () =>
                    {
                        dontOpenDailyQuestPopUp = true;
                        UiScreenManager.RedirectTo(UiScreen.UiDailyQuests);
                    }, UiSound.OkButton);
            }
        }

        public void LoadCity()
        {
            // Starts the scene switch and returns at once; the work happens in LoadCityCoroutine
            // over the following frames.
            new Coroutine(LoadCityCoroutine()).LogErrors();
        }

        public void ForcedLoadCity()
        {
            // Removes any battle components before the city scene loads. Unity carries out
            // Object.Destroy after the current frame's update, not immediately.
            if (gameObject.HasComponent<TacticalGameInstance>())
            {
                UnityEngine.Object.Destroy(gameObject.GetComponent<TacticalGameInstance>());
            }
            if (gameObject.HasComponent<TutorialTacticalGameInstance>())
            {
                UnityEngine.Object.Destroy(gameObject.GetComponent<TutorialTacticalGameInstance>());
            }
            new Coroutine(LoadCityCoroutine()).LogErrors();
        }

        /// <summary>
        /// Clears the battle-room indicator, the cached tactical view and the sound caches, then
        /// waits for CityScene to load. After that it shows the city map and re-enables both
        /// popups.
        /// </summary>
        private IEnumerable LoadCityCoroutine()
        {
            Log.Info("LoadCityCoroutine");
            Log.Info("LoadCityCoroutine GameState : "+GameState+",SGI is null:"+(StrategyGameInstance==null));
            UiCanvasManager.UiConnectionIndicator.BattleRoom = null;
            tvi = null;
            if (SoundManager!=null)
            {
                SoundManager.DropCameraController();
                SoundManager.DropCache();
            }
            yield return SceneManager.LoadSceneAsync("Scenes/CityScene");
            IsBattleScene = false;
            // After an ad watched from the battle results, CheckReconnectAfterVideoAds opens the
            // fake results screen instead, so the city map redirect is skipped here.
            if (GameState == GameState.Connected && !adsFromBattleResult)
            {
                UiScreenManager.RedirectTo(UiScreen.UiCityMap);
            }
            dontOpenRaidEndPopUp = false;
            dontOpenDailyQuestPopUp = false;
        }

        public void ResetRaidsPopUp()
        {
            dontOpenRaidEndPopUp = false;
        }

        public void ResetDailyQuestPopUp()
        {
            dontOpenDailyQuestPopUp = false;
        }

        /// <summary>
        /// Overload that looks the template up by id and uses the default id when none is given.
        /// </summary>
        public void ShowPlaycardInfo(string id = "PlaycardPhilAnarchist")
        {
            var playcard = StrategyGameInstance.GameData.GetPlaycardTemplate(id);
            ShowPlaycardInfo(playcard);
        }

        /// <summary>
        /// With the battle canvas present, the info opens as a popup that replaces the last one;
        /// elsewhere it is a full screen. Either way the canvas is found afterwards and filled.
        /// </summary>
        public void ShowPlaycardInfo(PlaycardTemplate playcardTemplate)
        {
            if (UiCanvasManager.FindCanvas<UiBattle>())
            {
                UiCanvasManager.TryDestroyLastPopup();
                UiCanvasManager.GetOrCreatePopup<UiPlaycardInfo>();
            }
            else
            {
                UiScreenManager.RedirectTo(UiScreen.UiPlaycardInfo);
            }
            var item = UiCanvasManager.FindCanvas<UiPlaycardInfo>();
            item.SetPlaycardTemplate(playcardTemplate);
        }

        /// <summary>
        /// Always opens as a popup, given the selected entity and the others it can be compared
        /// with.
        /// </summary>
        public void ShowBattlePlaycardInfo(EntityInfo info, IEnumerable<EntityInfo> entityInfos)
        {
            var popup = UiCanvasManager.GetOrCreatePopup<UiPlaycardInfoBattle>();
            popup.SetPlaycard(info, entityInfos);
        }

        public void ShowPlaycardInfo(Entity entity)
        {
            if (UiCanvasManager.FindCanvas<UiBattle>())
            {
                UiCanvasManager.TryDestroyLastPopup();
                UiCanvasManager.GetOrCreatePopup<UiPlaycardInfo>();
            }
            else
            {
                UiScreenManager.RedirectTo(UiScreen.UiPlaycardInfo);
            }
            var item = UiCanvasManager.FindCanvas<UiPlaycardInfo>();
            item.SetPlaycard(entity);
        }

        /// <summary>
        /// Does nothing while a daily case process exists. Otherwise it tries to open every item
        /// whose template is a case of kind Daily; the command's own condition decides whether each
        /// one starts.
        /// </summary>
        public void TryStartDailyCase()
        {
            var processComponent = StrategyGameInstance.GameWorld.Strategy.Processes.GetDailyCaseProcess();
            if (processComponent != null) return;
            var items = StrategyGameInstance.GameWorld.Strategy.Items;
            var gameDataParameters = StrategyGameInstance.GameData;
            foreach (var itemEntity in items.List())
            {
                var itemComponent = itemEntity.GetComponent<ItemComponent> ();
                var itemTemplate = gameDataParameters.GetItemTemplate (itemComponent.TemplateId);
                if (itemTemplate.Type != ItemType.Case) continue;
                var caseTemplate = gameDataParameters.GetCaseTemplate(itemComponent.TemplateId);
                if (caseTemplate.Kind == CaseKind.Daily)
                {
                    StartOpenDailyCase(itemComponent.Id);
                }
            }
        }

        /// <summary>
        /// CheckFast decides whether to run the command. On failure, the full Check is run only to
        /// log the first unmet requirement, and the command is skipped.
        /// </summary>
        private void StartOpenDailyCase(int id)
        {
            var cmd = new StartCaseOpenCommand{ CaseItemId = id};
            if (!cmd.GetCondition().CheckFast(StrategyGameInstance))
            {
                var requirementCheckResult = cmd.GetCondition().Check(StrategyGameInstance).FirstOrDefault();
                Log.Error(requirementCheckResult);
                return;
            }
            StrategyGameInstance.CommandProcessor.Execute(cmd);
        }

        public void ShowItemInfo(Entity entity)
        {
            // The redirect creates the item info canvas, which is then looked up and given the
            // entity.
            UiScreenManager.RedirectTo(UiScreen.UiItemInfo);
            var item = UiCanvasManager.FindCanvas<UiItemInfo>();
            item.SetItem(entity);
        }

        public string GetCurrentSelectedLanguage()
        {
            return currentLanguage;
        }

        /// <summary>
        /// An unsupported language code falls back to the system-based default. With saveLanguage,
        /// the choice is stored both in the custom state and through LanguageHelper.
        /// </summary>
        public void SetCurrentLanguage(string lang, bool saveLanguage = false)
        {
            if (!StrategyGameInstance.GameData.SupportedLanguages.Contains(lang))
            {
                lang = GetDefaultLanguage();
            }
            currentLanguage = lang;
            StrategyGameInstance.GameData.SetLanguage(currentLanguage);
            if (saveLanguage)
            {
                CustomState.SetCustomState("Language", currentLanguage, true);
                global::Utils.LanguageHelper.SaveLanguage(currentLanguage);
            }
            Log.Info("UiManager : SetCurrentLanguage " + lang);
        }

        private string GetDefaultLanguage()
        {
            // Russian system language gives ru_RU; anything else gives en_US.
            return global::Utils.LanguageHelper.IsRussianSystemLanguage()
                ? GameData.Languages.ru_RU
                : GameData.Languages.en_US;
        }


        public void Update()
        {
            // States numerically below Connected get no handling here at all, not even keyboard
            // tracking.
            if ((int)GameState < (int)GameState.Connected) return;

            // During an ad only the activity timeout is checked, and that can switch the state to
            // NeedToReload.
            if (GameState == GameState.WatchAdvertisement)
            {
                CheckLastUpdateTime();
            }
            if (GameState == GameState.NeedToReload)
            {
                // RestartStrategyGameInstance moves the state on to Reloading, so this runs once
                // for each reload request.
                RestartStrategyGameInstance();
            }
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                UiScreenManager.OnBackPressed();
            }
            // Modifier flags follow key down and up events for both the left and the right key.
            if (Input.GetKeyDown(KeyCode.LeftAlt) || Input.GetKeyDown(KeyCode.RightAlt))
            {
                UiKeyboard.Alt = true;
            }
            if (Input.GetKeyUp(KeyCode.LeftAlt) || Input.GetKeyUp(KeyCode.RightAlt))
            {
                UiKeyboard.Alt = false;
            }
            if (Input.GetKeyDown(KeyCode.LeftControl) || Input.GetKeyDown(KeyCode.RightControl))
            {
                UiKeyboard.Ctrl = true;
            }
            if (Input.GetKeyUp(KeyCode.LeftControl) || Input.GetKeyUp(KeyCode.RightControl))
            {
                UiKeyboard.Ctrl = false;
            }
            if (Input.GetKeyDown(KeyCode.LeftShift) || Input.GetKeyDown(KeyCode.RightShift))
            {
                UiKeyboard.Shift = true;
            }
            if (Input.GetKeyUp(KeyCode.LeftShift) || Input.GetKeyUp(KeyCode.RightShift))
            {
                UiKeyboard.Shift = false;
            }
            CheckForAnyClick();

            // Input handling above runs in every running state, but the per-second checks run only
            // while Connected.
            if (GameState != GameState.Connected)
            {
                return;
            }

            if (timeElapser.TimeIsElapsed(1))
            {
                EachSecondUpdate();
            }
        }

        public void OnApplicationFocus(bool hasFocus)
        {

        }

        /// <summary>
        /// Going to the background on the battle screen records the pause start. Resuming on the
        /// battle screen, outside an ad and its grace period, reloads after a pause longer than
        /// pauseRecconectTimer and otherwise only refreshes notifications.
        /// </summary>
        public void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus)
            {
                if ((UiScreenManager!=null)&& (UiScreenManager.CurrentScreen == UiScreen.UiBattle))
                {
                    Log.Info("OnApplication pause startted "+Time.time);
                    lastPauseBeginTime = Time.realtimeSinceStartup;
                }
            }
            if (!IsWatchingVideoAd&&!pauseStatus && UiScreenManager != null && UiScreenManager.CurrentScreen == UiScreen.UiBattle && Time.realtimeSinceStartup - LastVideoAdEndTime > TimeToWaitVideoAds)
            {
                // Measured from the last pause that began on the battle screen. With a pause
                // started 8 seconds ago, 8 exceeds 5 and a reload is requested.
                if (Time.realtimeSinceStartup - lastPauseBeginTime > pauseRecconectTimer)
                {
                    if ((int)GameState >= (int)GameState.Connected)
                    {
                        Log.Warn("OnApplication unpaused need to reload");
                        GameState = GameState.NeedToReload;
                    }
                }
                else
                {
                    Log.Info("OnApplication was in pause mode for " + (Time.realtimeSinceStartup - lastPauseBeginTime));
                    Notifications.Update();
                }
            }
        }

        /// <summary>
        /// The canvas tick runs in any state, and everything after it only while Connected.
        /// </summary>
        private void EachSecondUpdate()
        {
            UiCanvasManager.EachSecondUpdate();
            if (GameState != GameState.Connected)
            {
                return;
            }
            CheckLastUpdateTime();
            var anyStartedMission = StrategyGameInstance.GameWorld.Strategy.Missions.List(MissionsFilter.IsStarted).Any();

            // Skipped while a fake load screen is up or a mission is started. Finished talent
            // trainings are completed by command, and each finished mission process tries the raid
            // popup.
            if (StrategyGameInstance != null && StrategyGameInstance.Player != null &&
                StrategyGameInstance.GameWorld != null &&
                UiCanvasManager.FindCanvas<UiFakeLoadScreen>() == null &&
                !anyStartedMission)
            {
                var processes = StrategyGameInstance.GameWorld.Strategy.Processes.List().Select(e => e.GetComponent<ProcessComponent>());
                foreach (var process in processes)
                {
                    if (process.Type == ProcessType.TalentTraining && process.IsFinished(StrategyGameInstance.GameWorld.Time))
                    {
                        EndTalentProcess(process);
                    }
                    else if (process.Type == ProcessType.Mission && process.IsFinished(StrategyGameInstance.GameWorld.Time))
                    {
                        CheckRaidMissionsForEnd();
                    }
                }
                CheckForDailyQuest();
            }

        }

        /// <summary>
        /// Uses the real instance's PlayerApi even during the tutorial. Last activity 20 seconds
        /// ago exceeds the 18-second limit and requests a reload.
        /// </summary>
        private void CheckLastUpdateTime()
        {
            if (DateTime.UtcNow - RealStrategyGameInstance.PlayerApi.LastActivityTime > lastActivityTimeTimeout)
            {
                Log.Warn("PlayerApi.LastActivityTime is too old, need to reload SGI " +
                         (DateTime.UtcNow - RealStrategyGameInstance.PlayerApi.LastActivityTime).TotalSeconds);
                GameState = GameState.NeedToReload;
            }
          
        }

        /// <summary>
        /// Adding the same delegate twice stores it once, since delegates compare equal when target
        /// and method match.
        /// </summary>
        public void AddAnyClickListener(Action callback)
        {
            if (!anyClickListeners.Contains(callback))
                anyClickListeners.Add(callback);
        }
        public bool HaveAnyClickListener(Action callback)
        {
            return anyClickListeners.Contains(callback);
        }

        public void RemoveAnyClickListener(Action callback)
        {
            if (anyClickListeners.Contains(callback))
                anyClickListeners.Remove(callback);
        }

        /// <summary>
        /// Fires on a left mouse press or when the first touch begins, at most once per frame.
        /// </summary>
        private void CheckForAnyClick()
        {
            if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(0) || ( Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Began))
            {
                ActivateAnyClickCallbacks();
            }
        }

        private void ActivateAnyClickCallbacks()
        {
            // The count is taken before the loop, so a listener added during a callback runs only
            // on the next click.
            for (int i = 0, count = anyClickListeners.Count; i < count; i++)
            {
                if (anyClickListeners[i] != null)
                {
                    anyClickListeners[i]();
                }
            }
        }

        /// <summary>
        /// Any quest whose counter has reached its target, for example 5 of 5, triggers the popup.
        /// The popup's own gating keeps it to one dialog.
        /// </summary>
        private void CheckForDailyQuest()
        {
            var entities = StrategyGameInstance.GameWorld.Strategy.DailyQuests.List();
            var dataParameters = StrategyGameInstance.GameData;
            foreach (var questEntity in entities)
            {
                var questComponent = questEntity.GetComponent<DailyQuestComponent>();
                var questTemplate = dataParameters.GetDailyQuest(questComponent.Id);
                var counterValue = StrategyGameInstance.GameWorld.Strategy.DailyQuests.GetCounterValue(questComponent.Id);
                var counterToComplete = questTemplate.CountToComplete;
                if (counterValue >= counterToComplete)
                {
                    DailyQuestPopUp();
                }
            }
        }

        /// <summary>
        /// Same pattern as StartOpenDailyCase: the fast check gates the command, and the full check
        /// only supplies the logged reason.
        /// </summary>
        private void EndTalentProcess(ProcessComponent process)
        {
            var command = new FinishTalentTrainingCommand
            {
                TalentTrainingProcessId = process.Id
            };
            if (!command.GetCondition().CheckFast(StrategyGameInstance))
            {
                var requirementCheckResult = command.GetCondition().Check(StrategyGameInstance).FirstOrDefault();
                Log.Error(requirementCheckResult);
                return;
            }
            StrategyGameInstance.CommandProcessor.Execute(command);
        }

        /// <summary>
        /// The name is sent upper-cased. On success it is stored locally, announced with
        /// UiPlayerNameIsChangedEvent, and the profile refreshed and synced; on an error it is only
        /// logged and nothing local changes.
        /// </summary>
        public void ChangeProfileName(string newName)
        {
            newName = newName.ToUpper();
            var promise = StrategyGameInstance.PlayerApi.ChangeProfileName(newName);
            promise.ContinueWith(p =>
            {
                if (p.HasErrors)
                {
                    Log.Error(p.Error);
                    return;
                }
                CustomState.SetCustomState("ProfileName", newName);
                RaiseUiEvent(new UiPlayerNameIsChangedEvent(newName));
                StrategyGameInstance.RefreshProfileInfo();
                StrategyGameInstance.Sync();
            });
        }


        /// <summary>
        /// Returns false when no UiManager has been constructed yet.
        /// </summary>
        public static bool IsUiRaycasted()
        {
            return instance != null && instance.UiCanvasManager.IsUiRaycasted();
        }

        /// <summary>
        /// Drops the event when no instance exists. Otherwise Offer runs synchronously, so a call
        /// made from inside Offer re-enters it before returning.
        /// </summary>
        public static void RaiseUiEvent(IEvent eventObject)
        {
            if (instance != null)
            {
                instance.Offer(eventObject);
            }
        }

        /// <summary>
        /// When the fast condition check fails, no raid update is requested and nothing is logged.
        /// </summary>
        private void RequestRaidMissions()
        {
            var cmd = new UpdateRaidMissionsCommand();
            if (cmd.GetCondition().CheckFast(StrategyGameInstance))
            {
                StrategyGameInstance.CommandProcessor.Execute(cmd);
            }
        }

        /// <summary>
        /// Keeps ASCII digits and letters plus Cyrillic letters, including both cases of Ё, and
        /// drops everything else: "Mad Dog_1" becomes "MadDog1".
        /// </summary>
        public string CheckUserName(string name)
        {
            var validName = new StringBuilder();
            foreach (var c in name)
            {
                if ((c >= '0' && c <= '9') ||
                    (c >= 'A' && c <= 'Z') ||
                    (c >= 'a' && c <= 'z') ||
                    (c >= '\u0410' && c <= '\u042F') ||
                    (c >= '\u0430' && c <= '\u044F') ||
                    (c == '\u0451') ||
                    (c == '\u0401'))
                {
                    validName.Append(c);
                }
            } 
            return validName.ToString();
        }

        /// <summary>
        /// Uses the platform user name when the local user is authenticated and isn't called
        /// "localhost"; otherwise the default name is passed on.
        /// </summary>
        private  void GetDefaultName(Action<string> userNameCallback)
        {
            string defaultName = "NEWPLAYER";
            int maxUserNameLength = 16;
            if (Social.localUser != null && Social.localUser.authenticated && Social.localUser.userName.ToLower() != "localhost")
            {
                if (userNameCallback != null)
                {
                    string name = (!string.IsNullOrEmpty(Social.localUser.userName)) ? Social.localUser.userName : defaultName;
                    if (string.IsNullOrEmpty(name))
                    {
                        name = defaultName;
                    }

                    // Clamp picks the shorter of 16 and the name length: a 20-character name keeps
                    // 16 characters, a 7-character name keeps all 7. The filtering after cutting
                    // can shorten it further, down to an empty string.
                    var length = Mathf.Clamp(maxUserNameLength, 0, name.Length);

                    name = name.Substring(0, length);

                    name = CheckUserName(name);

                    userNameCallback(name);
                }
            }
            else
            {
                userNameCallback(defaultName);
            }
        }

        public void RestartStrategyGameInstance()
        {
            Log.Info("RestartStrategyGameInstance");
            // Any state other than NeedToReload means no reload was requested or one is already
            // under way.
            if (GameState != GameState.NeedToReload) return;
            GameState = GameState.Reloading;
            UiScreenManager.RedirectTo(UiScreen.Loading);
            // Backoff uses the counter before incrementing: 0 seconds on the first attempt, 5 on
            // the second, capped at 30. The counter returns to 0 only after a successful restart.
            currentReconnectTime = ReconnectAttempTime * reconnectAttemptsCount;
            currentReconnectTime = Mathf.Clamp(currentReconnectTime, 0, MaxReconnectAttemptsTime);
            reconnectAttemptsCount++;
            Log.Info("RestartStrategyGameInstance GameState: "+GameState+", SGI is null:"+(StrategyGameInstance==null)+", isTutorial:"+UiTutorial.IsTutorial);
            // From the battle scene the city scene is loaded in parallel with the reconnect.
            if (IsBattleScene)
            {
                LoadCity();
            }
            authCoroutine = new Coroutine<bool>(Auth());
            // The Auth coroutine's last yielded bool becomes the promise result that
            // OnRestartComplete reads.
            authCoroutine.ContinueWith(OnRestartComplete).LogErrors();          
        }

        /// <summary>
        /// Waits the backoff, checks server status, destroys the old instance, waits 5 more
        /// seconds, authorizes, creates a new instance and polls until it has loaded.
        /// </summary>
        private IEnumerable Auth()
        {
            Log.Debug("Auth");
            yield return Promise.Delayed(TimeSpan.FromSeconds(currentReconnectTime));
          
            // Only the debug timing logs below use the stopwatch, restarting it after each stage.
            var sw = System.Diagnostics.Stopwatch.StartNew(); sw.Reset(); sw.Start();
            var getServerStatusAsync = ServerApi.GetServerStatus();
            yield return getServerStatusAsync;
            // On an error false is yielded and the coroutine ends; the last value yielded
            // decides the result.
            if (getServerStatusAsync.HasErrors)
            {
                yield return false; 
                yield break;
            }
            Log.Debug("Auth GameState: " + GameState+", SGI is null:"+(RealStrategyGameInstance==null));
            // The old instance is destroyed only after the server answered, so a failed status
            // check leaves it in place.
            if (RealStrategyGameInstance != null)
            {
                DestroyStrategyGameInstance(RealStrategyGameInstance);
            }
            Log.Debug("Auth Destroy" + sw.Elapsed.TotalSeconds);sw.Reset(); sw.Start();
            yield return Promise.Delayed(TimeSpan.FromSeconds(5));
            Log.Debug("Auth delay" + sw.Elapsed.TotalSeconds);sw.Reset(); sw.Start();
            auth = new global::Authorization();
            var authenticateAsync = new Coroutine<PlayerApi>(auth.Authorize(GameSettings));
            yield return authenticateAsync;
            if (authenticateAsync.HasErrors)
            {
                yield return false;
                yield break;
            }
            Log.Debug("Auth auth"+ sw.Elapsed.TotalSeconds);sw.Reset(); sw.Start();
            CreateStrategyGameInstance();
            Log.Debug("Auth create SGI"+ sw.Elapsed.TotalSeconds);sw.Reset(); sw.Start();
            // Polls once per frame until the new instance has a Loading promise and that promise
            // has completed.
            while (RealStrategyGameInstance.Loading == null || !RealStrategyGameInstance.Loading.IsCompleted)
                yield return null;
            if (RealStrategyGameInstance.Loading.HasErrors)
            {
                yield return false;
                yield break;
            }
            Log.Debug("Auth is complete" + sw.Elapsed.TotalSeconds);sw.Reset(); sw.Start();
            yield return true;
        }

        /// <summary>
        /// Decides whether to try again after an attempt, or to start the UI and reset the backoff
        /// after success.
        /// </summary>
        void OnRestartComplete(Promise<bool> promise)
        {
            Log.Debug("OnRestartComplete GameState: " + GameState + ", SGI is null:" + (StrategyGameInstance == null) + ", promise.HasErrors:" + promise.HasErrors);
            // Only ServerMode.Battle continues, and in a test build Main as well. Any other mode
            // stops here with the state left at Reloading, from which the setter refuses
            // NeedToReload.
            if (RealStrategyGameInstance.ServerMode != ServerMode.Battle)
            {
                if (!BuildParameters.IsTestBuild || RealStrategyGameInstance.ServerMode != ServerMode.Main)
                {
                    Log.Warn("StrategyGameInstance ServerMode is " + RealStrategyGameInstance.ServerMode + ", stop reconnect");
                    return;
                }
            }
            if (promise.HasErrors || !promise.GetResult() || RealStrategyGameInstance.PlayerApi.IsDisposed)
            {
                Log.Warn("OnRestartComplete something goes wrong need to reload");
                // ReloadingFailed is set first because the setter drops NeedToReload while the
                // state is Reloading. Update then starts the next attempt with a longer backoff.
                GameState = GameState.ReloadingFailed;
                GameState = GameState.NeedToReload;
            }
            else
            {
                // Success: the UI is started on the new instance, purchases are pointed at it and
                // lost purchases reprocessed, and the backoff counter is reset.
                authCoroutine = null;
                RealStrategyGameInstance.InitUI();
                Purchases.Instance.UpdateStrategyGameInstance(RealStrategyGameInstance);
                Purchases.Instance.ProcessLostPurchases();
                reconnectAttemptsCount = 0;
            }
        }

        /// <summary>
        /// Throws for a null instance. The battle components on the same game object are removed
        /// along with it, each Destroy taking effect after the current frame's update.
        /// </summary>
        public void DestroyStrategyGameInstance(StrategyGameInstance sgi)
        {
            if (sgi == null) throw new ArgumentNullException("sgi");
            Log.Info("destroy StrategyGameInstance: " + sgi.GetInstanceID());
            UnityEngine.Object.Destroy(sgi);
            if (gameObject.HasComponent<TacticalGameInstance>())
            {
                UnityEngine.Object.Destroy(gameObject.GetComponent<TacticalGameInstance>());
            }
            if (gameObject.HasComponent<TutorialTacticalGameInstance>())
            {
                UnityEngine.Object.Destroy(gameObject.GetComponent<TutorialTacticalGameInstance>());
            }
        }

        /// <summary>
        /// Adds a new strategy component, subscribes this manager to its events and gives it the
        /// settings, a new ServerApi that also replaces this property's value, and the authorized
        /// PlayerApi when Auth has produced one.
        /// </summary>
        public StrategyGameInstance CreateStrategyGameInstance()
        {
            Log.Info("Create StrategyGameInstance: ");
            RealStrategyGameInstance = gameObject.AddComponent<StrategyGameInstance>();
            RealStrategyGameInstance.EventQueue.Subscribe("UI_MANAGER", this);
            RealStrategyGameInstance.GameSettings = GameSettings;
            ServerApi = new ServerApi(GameSettings);
            RealStrategyGameInstance.ServerApi = ServerApi;
            if(auth!=null&& auth.PlayerApi!=null)
                RealStrategyGameInstance.PlayerApi = auth.PlayerApi;

            if(TutorialStrategyGameInstance !=null)
                TutorialStrategyGameInstance.Sgi = RealStrategyGameInstance;
            return RealStrategyGameInstance;
        }



        /// <summary>
        /// Only in the tutorial: adds a tutorial battle component, loads the mission's hints and
        /// shows the battle screen. Once the fake mission has started, it subscribes to the battle
        /// events and fills the load screen.
        /// </summary>
        public void StartTutorialMission(string missionId)
        {
            if (!UiTutorial.IsTutorial) return;
            var battleInstance = gameObject.AddComponent<TutorialTacticalGameInstance>();
            UiTutorial.FillHints(missionId);
            battleInstance.MissionId = missionId;
            UiScreenManager.RedirectTo(UiScreen.UiBattle);
            battleInstance.StartFakeMission(TutorialStrategyGameInstance).ContinueWith(p =>
            {
                battleInstance.EventQueue.Subscribe("UiManagerTutorialTacticalSubscriber", this);
                var battleLoadScreen = UiCanvasManager.FindCanvas<UiBattleLoadScreen>();
                battleLoadScreen.SetMission(missionId);
                battleLoadScreen.SetOpponents(battleInstance.Opponents);
            });
        }

        /// <summary>
        /// Runs on every initialization. After an ordinary ad it opens the city map and then the
        /// saved screen with its path; after an ad from the battle results it opens the fake
        /// results screen with the saved reward. All ad fields are reset afterwards and the back
        /// button is enabled again.
        /// </summary>
        private void CheckReconnectAfterVideoAds()
        {
            if (!adsFromBattleResult)
            {
                if (LastVideoAdScreen != UiScreen.None)
                {
                    UiScreenManager.RedirectTo(UiScreen.UiCityMap);
                    UiScreenManager.RedirectTo(LastVideoAdScreen, lastVideoPathScreen, false, true);
                }
            }
            else
            {
                UiScreenManager.RedirectTo(UiScreen.UiFakeBattleResults);
                var result = UiCanvasManager.GetOrCreateCanvasForUiScreenManager<UiFakeBattleResults>();
                if (result != null)
                {
                    result.SetData(afterBatteReward);
                }
            }

            UiBackButton.ChangeState(true);
            VideoAdWatched = false;
            VideoFinished = false;
            lastVideoPathScreen = null;
            LastVideoAdScreen = UiScreen.None;
            adsFromBattleResult =false;
        }

        /// <summary>
        /// Records where the player was before the ad and disables the back button until
        /// CheckReconnectAfterVideoAds restores the screen.
        /// </summary>
        public void WatchedVideoAds(UiScreen screen, Dictionary<string, string> path, bool needReward)
        {
            UiBackButton.ChangeState(false);
            LastVideoAdEndTime = Time.realtimeSinceStartup;
            IsWatchingVideoAd = false;
            VideoAdWatched = true;
            LastVideoAdScreen = screen;
            lastVideoPathScreen = path;
            adsFromBattleResult = false;
            afterBatteReward = null;
            VideoFinished = needReward;
        }

        /// <summary>
        /// Like WatchedVideoAds, but it marks the ad as coming from the battle results and keeps
        /// the reward to show again. It also lengthens the resume grace period to 4.5 seconds.
        /// </summary>
        public void WatchedVideoAdsAfterBattle(ItemsWithQuantity reward, bool needReward)
        {
            UiBackButton.ChangeState(false);
            LastVideoAdEndTime = Time.realtimeSinceStartup;
            IsWatchingVideoAd = false;
            VideoAdWatched = true;
            LastVideoAdScreen = UiScreen.None;
            lastVideoPathScreen = null;
            adsFromBattleResult = true;
            afterBatteReward = reward;
            TimeToWaitVideoAds = 4.5f;
            VideoFinished = needReward;
        }

        /// <summary>
        /// Optionally shows the loading screen, then disposes the current instance's Player; no
        /// reconnect is started directly here.
        /// </summary>
        public void ReconnectAfterVideoAds(bool needLoadingScreen)
        {
            if (needLoadingScreen)
            {
                UiScreenManager.RedirectTo(UiScreen.Loading);
            }
            StrategyGameInstance.Player.Dispose();
        }

        /// <summary>
        /// Stores a number for the city map to read back through GetCurrectCityCase; this class
        /// does not interpret it.
        /// </summary>
        public void SetCurrectCityCase(int caseN)
        {
            cityMapShowedCase = caseN;
        }

        public int GetCurrectCityCase()
        {
            return cityMapShowedCase;
        }

        /// <summary>
        /// Clears the flag set by GetDailyQuestBecameAvailable once the UI has shown its popup.
        /// </summary>
        public void DailyQuestBecameAvailablePopUpShowned()
        {
            DailyQuestBecameAvailable = false;
        }

        /// <summary>
        /// True when no battle is on screen, read through the static instance.
        /// </summary>
        public static bool CheckForCity()
        {
            return !instance.UiScreenManager.IsBattle;
        }
    }

}
