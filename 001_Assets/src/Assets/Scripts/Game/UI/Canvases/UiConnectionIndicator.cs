/*
 * Keeps a persistent overlay showing the state of the strategy room, the tactical battle room and
 * the internet connection. It also shows FPS, a countdown for server messages, and blocking
 * windows for maintenance, bans, version mismatches, content downloads and lost connections. Room
 * lost or established events reach OnEvent, and NeedUpdateConnection records each one as a pending
 * status with a delay. Update counts that delay down and then applies the status through
 * UpdateConnection, which refreshes the icons and arms a disconnect timer. If a room stays down
 * for the whole wait, CheckConnection opens the connection-closed window, and a later established
 * event closes it. Internet availability is polled on its own cycle, and the static SendLogs
 * uploads log reports through ServerApi.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Text;
using Assets.Plugins.Async;
using Assets.Plugins.Logs;
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.Events;
using Assets.Scripts.Game.Net;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.UI.Canvases.Battle;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Buttons;
using Assets.Scripts.Game.UI.Common.Canvas;
using Assets.Scripts.Game.UI.Helpers;
using Evrino.MadDogs;
using Evrino.MadDogs.Artemis;
using Evrino.MadDogs.Game;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.Game.Helpers.Strategy;
using Game.Tactical.View;
using UnityEngine;
using UnityEngine.UI;
using Utils;
using Object = UnityEngine.Object;
using BuyButton = Assets.Scripts.Game.UI.Common.Buttons.BuyButton;

namespace Assets.Scripts.Game.UI.Canvases
{
    [UiResource("UiConnectionIndicator")]
    public class UiConnectionIndicator : UiCanvas
    {
        #region Fields

        [SerializeField]
        private UiConnectionImage tacticalRoomConnection;
        [SerializeField]
        private UiConnectionImage strategyRoomConnection;
        [SerializeField]
        private UiConnectionImage internetConnection;
        [SerializeField]
        private GameObject slowConnection;
        [SerializeField]
        private Button slowConnectionButton;
        [SerializeField]
        private GameObject connectionClosedWindow;
        [SerializeField]
        private GameObject maintenanceWindow;
        [SerializeField]
        private GameObject noInternetConnection;
        [SerializeField]
        private GameObject serverUnavailable;
        [SerializeField]
        private GameObject versionCheckFailed;
        [SerializeField]
        private Button downloadButton;
        [SerializeField]
        private GameObject banned;
        [SerializeField]
        private Button bannedButton;
        [SerializeField]
        private GameObject contactSupport;
        [SerializeField]
        private GameObject contentDownload;
        [SerializeField]
        private Button contentDownloadButton;
        [SerializeField]
        private Text serverLabel;
        [SerializeField]
        private Text fpsLabel;
        [SerializeField]
        private Button logsButton;
        [SerializeField]
        private GameObject logsGameObject;
        [SerializeField]
        private Button restartTimerButton;
        [SerializeField]
        private Text restartTimerLabel;
        [SerializeField]
        private GameObject logsPopup;
        [SerializeField]
        private Button okLogsButton;
        [SerializeField]
        private Button cancelLogsButton;

        /// <summary>
        /// The message text, its remaining countdown and the Time.time at which it arrived let
        /// UpdateRestartTimer work out the time left using only local game time.
        /// </summary>
        private string serverMessage;
        private TimeSpan serverMessageTimeToWait;
        private float serverMessageRecievedTime;
        /// <summary>
        /// Limits UpdateRestartTimer to about one refresh per second; it is only advanced while the
        /// timer panel is visible.
        /// </summary>
        private float lastRestartUpdateTime;

        /// <summary>
        /// Room ids are compared with this room's RoomId to decide whether an event belongs to the
        /// tactical slot or the strategy slot.
        /// </summary>
        private BattleRoomClient battleRoom;
        /// <summary>
        /// Each slot has a pending flag, the status to apply and the room id. NeedUpdateConnection
        /// fills them and Update applies them after the slot's wait. Both statuses start as true,
        /// so rooms count as connected until an event says otherwise.
        /// </summary>
        private bool needUpdateStrategyConnectionStatus = false;
        private bool connectionStrategyStatus = true;
        private bool needUpdateTacticalConnectionStatus = false;
        private bool connectionTacticalStatus = true;
        private string connectionStrategyRoomId;
        private string connectionTacticalRoomId;

        /// <summary>
        /// Samples FPS; its LastUpdateTime is read before each check and used as the start of the
        /// sample.
        /// </summary>
        private TimeElapser timer = new TimeElapser(true);
        /// <summary>
        /// Delays in seconds: room statuses wait 2.5 s before they are applied, and internet
        /// availability is polled every 5 s.
        /// </summary>
        private const float StrategyWaitTime = 2.5f;
        private float strategyCurrentWaitTime = 0;
        private const float TacticalWaitTime = 2.5f;
        private float tacticalCurrentWaitTime = 0;
        private const float CheckInternetAvailabilityWaitTime = 5f;
        private float currentInternetAvailabilityWaitTime = 0;

        /// <summary>
        /// Holds the battle-lost popup so EachSecondUpdate opens it only once and destroys it when
        /// the condition clears.
        /// </summary>
        private UiConfirm goToCityNotification;

        private int frameCount = 0;

        /// <summary>
        /// connectionClosed is true while the closed window is shown. waitForDisconect is how many
        /// seconds a room must stay down before that window opens. needToCheeckConnection is armed
        /// by a disconnect, and serverDoesntMatch blocks the no-internet window after a version
        /// mismatch.
        /// </summary>
        private bool connectionClosed;
        private float waitForDisconect = 30;
        private float currentWaitTimeForDiconnect = 0;
        private bool needToCheeckConnection;
        private bool serverDoesntMatch;
        private bool checkInternetConnection = true;

        #endregion

        #region Properties

        public BattleRoomClient BattleRoom
        {
            get { return battleRoom; }
            // Assigning a room marks the tactical icon connected at once, and null drops it. The
            // value also decides which slot later room events update.
            set
            {
                battleRoom = value;
                if (value == null)
                {
                    tacticalRoomConnection.DropConnection();
                }
                else
                {
                    tacticalRoomConnection.UpdateConnection(true);
                }
            }
        }

        public GameObject LogsGameObject
        {
            get { return logsGameObject; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Runs once when the canvas is set up. DontDestroyOnLoad keeps the overlay alive across
        /// scene loads. The timer panel stays hidden until a server message arrives.
        /// </summary>
        public override void Initialize()
        {
            DontDestroyOnLoad(gameObject);

            strategyRoomConnection.UpdateColor();
            logsButton.onClick.AddListener(SendLogs);
            strategyRoomConnection.UpdateConnection(true);
            slowConnectionButton.onClick.AddListener(CloseSlowConnection);
            restartTimerButton.transform.parent.gameObject.Disable();
            // Shows the last path segment of CodeOrigin in upper case; for example "a/b/dev"
            // becomes "DEV".
            serverLabel.text = BuildParameters.CodeOrigin.Split('/').Last().ToUpper();
            downloadButton.onClick.AddListener(DownloadPressed);
            bannedButton.onClick.AddListener(BanPressed);
            UpdateVisibility();
            // The OK button of the logs popup first tries the current server API and strategy
            // instance. If that throws, it logs the error and sends again through a new ServerApi
            // built from settings, without an account.
            okLogsButton.onClick.AddListener(() =>
            {
                try
                {
                    SendLogs(UiManager.ServerApi, UiManager.RealStrategyGameInstance);
                    logsPopup.Disable();
                }
                catch (Exception e)
                {
                    Log.Error(e);
                    SendLogs(new ServerApi(UiManager.GameSettings));
                    logsPopup.Disable();
                }
            });
            cancelLogsButton.onClick.AddListener(() =>
            {
                logsPopup.Disable();
            });
        }

        /// <summary>
        /// The logs button is shown in test builds, or when the player has cheats enabled. Because
        /// &amp;&amp; binds tighter than ||, the null checks only guard the cheats branch.
        /// </summary>
        public void UpdateVisibility()
        {
            logsGameObject.SetActiveFast(BuildParameters.IsTestBuild || StrategyGameInstance != null && StrategyGameInstance.Player != null && StrategyGameInstance.Player.IsCheatsEnabled);
        }

        private void Update()
        {
            // Does nothing until UiManager is available.
            if (UiManager == null) return;
            if (Time.time - lastRestartUpdateTime >= 1) UpdateRestartTimer();

            #region FPS Tracking

            // Counts frames and, about every third of a second, divides the count by the elapsed
            // time. That time is taken as DateTime ticks, converted to seconds and clamped to
            // 0.1–5 s. For example, 20 frames in 0.333 s gives 60 fps and keeps the label's own
            // color, 21–26 fps is gold, and 20 or less uses the hit-points color.
            ++frameCount;
            var lastTime = timer.LastUpdateTime;
            if (timer.TimeIsElapsed(0.33333f))
            {
                var time = Mathf.Clamp((float)((DateTime.Now.Ticks - lastTime) / 10000000.0), 0.1f, 5.0f);
                var fps = (int)(frameCount / time);
                var color = fps > 26 ? fpsLabel.color : (fps > 20 ? UiColor.GoldColor : UiColor.HitPointsColor);
                fpsLabel.text = UiColorHelper.AddHtmlColorCode(fps, color);
                frameCount = 0;
            }

            #endregion

            // Connection handling pauses while a video ad plays and for TimeToWaitVideoAds seconds
            // after it ends, so pending delays and the disconnect countdown stop rather than fire.
            if (UiManager.IsWatchingVideoAd || Time.time - UiManager.LastVideoAdEndTime <= UiManager.TimeToWaitVideoAds) return;

            // Applies the pending strategy status once its delay runs out. A newer
            // NeedUpdateConnection call overwrites the pending one, so only the latest status is
            // shown. For example, a loss sets 2.5 s, and if an established event arrives 1 s later
            // with no delay, connected is applied instead.
            if (needUpdateStrategyConnectionStatus)
            {
                if (strategyCurrentWaitTime <= 0)
                {
                    needUpdateStrategyConnectionStatus = false;
                    UpdateConnection(connectionStrategyRoomId, connectionStrategyStatus);
                }
                else
                {
                    strategyCurrentWaitTime -= Time.deltaTime;
                }
            }
            if (needUpdateTacticalConnectionStatus)
            {
                if (tacticalCurrentWaitTime <= 0)
                {
                    needUpdateTacticalConnectionStatus = false;
                    UpdateConnection(connectionTacticalRoomId, connectionTacticalStatus);

                }
                else
                {
                    tacticalCurrentWaitTime -= Time.deltaTime;
                }
            }
            // Polls internet availability every 5 s, and the result only changes the internet
            // icon. While polling is off, the countdown keeps dropping below zero, so the next
            // poll runs at once when polling is turned back on.
            if (checkInternetConnection && currentInternetAvailabilityWaitTime <= 0)
            {
                currentInternetAvailabilityWaitTime = CheckInternetAvailabilityWaitTime;

                FetchCallbackResult(ConnectionStatusChecker.CheckInternetAvailability());
            }
            else
            {

                currentInternetAvailabilityWaitTime -= Time.deltaTime;
            }

            // Runs after the statuses above have been applied, so it sees this frame's state.
            CheckConnection();
        }

        private void FetchCallbackResult(bool state)
        {
            // A forced update touches only the internet icon and leaves the room slots and
            // disconnect timer alone.
            UpdateConnection(string.Empty, state, true);
        }

        /// <summary>
        /// When strategy is up, a battle screen is active with a battle room set, and the tactical
        /// room is down, the battle-lost popup opens once. It is skipped if a started mission
        /// exists and the battle canvas reports the battle complete. In every other case an open
        /// popup is destroyed.
        /// </summary>
        public override void EachSecondUpdate()
        {
            base.EachSecondUpdate();
            if (strategyRoomConnection.IsConnected && UiManager.UiScreenManager.IsBattle && battleRoom != null && !tacticalRoomConnection.IsConnected)
            {
                if (goToCityNotification != null) return;
                // LookForStartedMissions is called before the started-mission list is queried.
                StrategyGameInstance.LookForStartedMissions();
                var missionStarted = StrategyGameInstance.GameWorld.Strategy.Missions.List(MissionsFilter.IsStarted).Any();
                var battleCanvas =  UiCanvasManager.FindCanvas<UiBattle>();

                if (missionStarted && battleCanvas != null && battleCanvas.BattleIsComplete)
                    return;
                goToCityNotification = UiManager.PopUpHelper.BattleLost();
                tacticalRoomConnection.UpdateMessage(true);
            }
            else
            {
                if (goToCityNotification != null)
                {
                    goToCityNotification.Destroy();
                }
                goToCityNotification = null;
            }
        }

        private void SendLogs()
        {
            // Before InGame, the logs are sent at once through a new ServerApi, and the account id
            // then comes from PlayerPrefs. In game, the popup asks for confirmation first.
            if (UiManager.GameState < GameState.InGame)
            {
                SendLogs(new ServerApi(UiManager.GameSettings));
            }
            else
            {
                logsPopup.Enable();
            }
        }

        /// <summary>
        /// Builds a multipart issue report and sends it. If a tactical view exists, its event queue
        /// is logged before the in-memory log is encoded. The player identifier is the account id,
        /// "@", and the machine name.
        /// </summary>
        public static void SendLogs(ServerApi serverApi, StrategyGameInstance strategyGameInstance = null, bool showResult = true)
        {
            if (TacticalViewInstance.Instance != null)
            {
                TacticalViewInstance.Instance.EventsQueue.Log();
            }

            var accountId = strategyGameInstance != null
                ? strategyGameInstance.AccountId
                : PlayerPrefs.GetString("AccountId");

            var playerIdentifier = accountId + "@" + Environment.MachineName;
            var feedbackType = "Improvement";
            var message = "Logs from client.";
            var files = new List<KeyValuePair<NameValueCollection, byte[]>>();
            var logFiles = new List<string>();
            // The in-memory log is encoded as UTF-8 and attached as memorylogs.log, with
            // Content-Length equal to the byte count.
            var encode = MemoryLogs.Encode(Encoding.UTF8);
            files.Add(new KeyValuePair<NameValueCollection, byte[]>(
                new NameValueCollection
                {
                    {"Content-Disposition", "attachment; name=\"memorylogs.log\""},
                    {"Content-Type", "text/plain; charset=utf-8"},
                    {"Content-Length", encode.Length.ToString()}
                }, encode));
            // Each path in logFiles that exists is read whole and attached as JSON, and missing
            // paths are skipped. FileShare.ReadWrite lets a file that another writer still holds
            // open be read.
            foreach (var file in logFiles)
            {
                if (!File.Exists(file)) continue;
                byte[] content = null;
                using (var stream = File.Open(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    content = new byte[stream.Length];
                    stream.Read(content, 0, content.Length);
                }
                files.Add(new KeyValuePair<NameValueCollection, byte[]>(
                    new NameValueCollection
                    {
                        {"Content-Disposition", "attachment; name=\"" + Path.GetFileName(file) + "\""},
                        {"Content-Type", "application/json"},
                        {"Content-Length", content.Length.ToString()}
                    }, content));
            }
            var sendIssueReportPromise = serverApi.SendIssueReport(
                playerIdentifier,
                feedbackType,
                message,
                files);
            // When showResult is set, the Uri returned by the server is copied to the clipboard
            // and opened.
            if (showResult)
            {
                sendIssueReportPromise.ContinueWith((p) => ShowResult(p.GetResult()));
            }
        }

        private static void ShowResult(Uri logsPath)
        {
            GUIUtility.systemCopyBuffer = logsPath.ToString();
            Application.OpenURL(logsPath.ToString());
        }

        /// <summary>
        /// Dispatches on the event type. Each branch returns after handling, except the
        /// version-check and ban checks at the end, which are tested one after the other.
        /// </summary>
        public override void OnEvent(IEvent eventObject)
        {
            base.OnEvent(eventObject);

            var uiConnectionEvent = eventObject as UIConnectionToRoomLostEvent;
            if (uiConnectionEvent != null)
            {
                if (UiManager.IsWatchingVideoAd)
                {
                    return;
                }
                var roomId = uiConnectionEvent.RoomId;

                // A loss is queued with the default delay, so drops shorter than 2.5 s do not
                // change the icon. Notifications are refreshed only when the battle room was
                // closed. The whole branch is ignored while a video ad plays.
                NeedUpdateConnection(roomId, false);

                if (battleRoom != null && roomId == battleRoom.RoomId && uiConnectionEvent.IsClosed)
                {
                    UiManager.Notifications.Update();
                }
                return;
            }
            var uiConnectionEstablishedEvent = eventObject as UIConnectionToRoomEstablishedEvent;
            if (uiConnectionEstablishedEvent != null)
            {
                var roomId = uiConnectionEstablishedEvent.RoomId;

                // An established connection is applied without delay, and it also closes the
                // connection-closed window.
                NeedUpdateConnection(roomId, true, true);

                UiManager.Notifications.Update();

                CloseConnectionChangeState(true);
                return;
            }
            var uiSlowConnection = eventObject as UISlowConnectionStatusEvent;
            if (uiSlowConnection != null)
            {
                var status = uiSlowConnection.status;
                // Only a true status opens the slow-connection window; false is ignored, and the
                // window is closed by its button.
                if (status)
                {
                    ShowSlowConnection();
                }
                return;
            }
            var uiMaintenance = eventObject as UiServerOnMaintenanceEvent;
            if (uiMaintenance != null)
            {
                ShowMaintanceWindow();
                return;
            }
            var uiServerMessage = eventObject as UiServerMessageEvent;
            if (uiServerMessage != null)
            {
                var uiMessageFromServerEvent = (UiServerMessageEvent)eventObject;
                // The wait is the countdown minus the absolute gap between the current server time
                // and the time the message was sent. For example, 10 minutes sent 3 minutes ago
                // leaves 7. Messages with no time left are ignored.
                var timeToWait = uiMessageFromServerEvent.countDown - (StrategyGameInstance.PlayerApi.ServerTime - uiMessageFromServerEvent.messageServerTime).Duration();
                if (timeToWait > TimeSpan.Zero)
                {
                    serverMessage = uiMessageFromServerEvent.message;
                    serverMessageTimeToWait = timeToWait;
                    serverMessageRecievedTime = Time.time;
                    Log.Debug("Server Message Information: " + serverMessage + " CountDown " + serverMessageTimeToWait);
                    ShowServerMessageTimer();
                }
                return;
            }
            if (eventObject is UiVersionCheckFailedEvent)
            {
                versionCheckFailed.Enable();
            }
            if (eventObject is UiUserIsBannedEvent)
            {
                banned.Enable();
            }
        }

        /// <summary>
        /// Opens a confirm popup with the server message, unless a confirm is already open. The
        /// message is localized if it is a known key, and shown as raw text otherwise. Its single
        /// button has an empty action.
        /// </summary>
        void OnRestartTimerPressed()
        {
            var uiConfirm = UiCanvasManager.FindCanvas<UiConfirm>();
            if (uiConfirm == null)
            {
                var confirm = UiCanvasManager.GetOrCreatePopup<UiConfirm>();
                confirm.DisableBackGroundButton();
                confirm.Title = StrategyGameInstance.GameData.LocalizationStrings.ServerMessagePopUpTitle();
                confirm.Message = !StrategyGameInstance.GameData.HasLocalizationString(serverMessage) ? serverMessage :
                    StrategyGameInstance.GameData.GetLocalizationString(serverMessage).Text_ByLanguage;
                confirm.AddTextButton(BuyButton.UiButtonStyleEnum.Red, StrategyGameInstance.GameData.LocalizationStrings.YesButton(),
                                      () => { }, UiSound.CancelButton, false);
            }
        }

        /// <summary>
        /// Remaining time is the stored wait minus the seconds since the message arrived. At zero
        /// or below the panel hides, and from then on this method does nothing until a new message
        /// shows it.
        /// </summary>
        void UpdateRestartTimer()
        {
            if (restartTimerButton.transform.parent.gameObject.activeInHierarchy)
            {
                lastRestartUpdateTime = Time.time;
                var timeToWait = serverMessageTimeToWait.Subtract(TimeSpan.FromSeconds(Time.time - serverMessageRecievedTime));
                if (timeToWait <= TimeSpan.Zero)
                {
                    restartTimerButton.transform.parent.gameObject.Disable();
                    return;
                }
                restartTimerLabel.text = UiTimeHelper.ParseProcessTime(timeToWait, 1);
            }
        }

        /// <summary>
        /// Shows the countdown panel, wires its button and draws the first value right away.
        /// </summary>
        void ShowServerMessageTimer()
        {
            restartTimerButton.transform.parent.gameObject.Enable();
            restartTimerButton.onClick.AddListener(OnRestartTimerPressed);
            UpdateRestartTimer();
        }

        public void ShowMaintanceWindow()
        {
            maintenanceWindow.Enable();
        }

        private void ShowSlowConnection()
        {
            // Stays hidden while the closed window is up or while either room is marked down,
            // since those states already show their own indicators.
            if (connectionClosedWindow.activeInHierarchy || !connectionStrategyStatus || !connectionTacticalStatus) return;
            slowConnection.Enable();
        }

        private void CloseSlowConnection()
        {
            slowConnection.Disable();
        }

        /// <summary>
        /// Opens the closed window only when a room is marked down, the window is not already
        /// shown, and a disconnect armed the check. It then counts waitForDisconect down. For
        /// example, a loss is applied after 2.5 s and the window opens about 30 s later if no
        /// established event arrives first.
        /// </summary>
        private void CheckConnection()
        {
            if (!connectionStrategyStatus || !connectionTacticalStatus)
            {
                if (!connectionClosed)
                {
                    if (needToCheeckConnection)
                    {
                        if (currentWaitTimeForDiconnect <= 0)
                        {
                            CloseConnectionChangeState(false);
                        }
                        else
                        {
                            currentWaitTimeForDiconnect -= Time.deltaTime;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// true hides the closed window. false shows it, then queues immediate connected statuses
        /// for the battle room (or the strategy slot if there is none) and for the strategy slot.
        /// This stops CheckConnection from counting and sets the icons to connected.
        /// </summary>
        private void CloseConnectionChangeState(bool state)
        {
            connectionClosed = !state;
            needToCheeckConnection = false;
            if (state)
            {
                connectionClosedWindow.Disable();
            }
            else
            {
                connectionClosedWindow.Enable();
                NeedUpdateConnection(battleRoom == null ? string.Empty : battleRoom.RoomId, true, true);
                NeedUpdateConnection(string.Empty, true, true);
                // Internet polling is paused here; UpdateConnection sets the flag again from the
                // status it applies.
                checkInternetConnection = false;
            }
        }

        /// <summary>
        /// An id equal to the battle room's goes to the tactical slot, and any other id, including
        /// empty, goes to the strategy slot. dontWait sets the delay to zero so Update applies it
        /// next frame.
        /// </summary>
        private void NeedUpdateConnection(string roomId, bool isConnected, bool dontWait = false)
        {
            if (battleRoom != null && roomId == battleRoom.RoomId)
            {
                connectionTacticalRoomId = roomId;
                connectionTacticalStatus = isConnected;
                tacticalCurrentWaitTime = !dontWait ? TacticalWaitTime : 0f;
                needUpdateTacticalConnectionStatus = true;
            }
            else
            {
                connectionStrategyRoomId = roomId;
                connectionStrategyStatus = isConnected;
                needUpdateStrategyConnectionStatus = true;
                strategyCurrentWaitTime = !dontWait ? StrategyWaitTime : 0;
            }
        }

        /// <summary>
        /// force only sets the internet icon. Otherwise the internet icon is shown as connected,
        /// polling follows the status, a disconnect arms CheckConnection, and each call restarts
        /// the 30 s countdown.
        /// </summary>
        private void UpdateConnection(string roomId, bool isConnected, bool force = false)
        {
            if (force)
            {
                internetConnection.UpdateConnection(isConnected);
                return;
            }
            internetConnection.UpdateConnection(true);
            checkInternetConnection = isConnected;
            if (!isConnected)
            {
                needToCheeckConnection = true;
            }
            currentWaitTimeForDiconnect = waitForDisconect;

            if (battleRoom != null && roomId == battleRoom.RoomId)
            {
                tacticalRoomConnection.UpdateConnection(isConnected);
            }
            else
            {
                strategyRoomConnection.UpdateConnection(isConnected);
            }

            // Reruns the battle-lost check at once so the popup reflects the new status without
            // waiting for the next second.
            EachSecondUpdate();
        }

        public void ResetConnectionStatuses()
        {
            noInternetConnection.Disable();
            serverUnavailable.Disable();
        }

        public bool IsNoConnectionActive()
        {
            return noInternetConnection.activeInHierarchy || serverUnavailable.activeInHierarchy;
        }

        /// <summary>
        /// Shows the server-unavailable window and hides the other blocking windows so they do not
        /// stack.
        /// </summary>
        public void NoConnectionToServer()
        {
            noInternetConnection.Disable();
            serverUnavailable.Enable();
            versionCheckFailed.Disable();
            banned.Disable();
            contactSupport.Disable();
        }

        public void NoInternetConnection()
        {
            // After a version mismatch the no-internet window is not shown over the version-check
            // window.
            if (serverDoesntMatch) return;
            noInternetConnection.Enable();
        }

        public void VersionCheckFailed()
        {
            serverDoesntMatch = true;
            ResetConnectionStatuses();
            versionCheckFailed.Enable();
            contentDownload.Disable();
        }

        /// <summary>
        /// Throws on a null callback. The button ignores clicks while internet is unavailable or a
        /// no-connection window is open. After a successful click the callback runs, the window
        /// hides and all listeners are removed, so it fires only once per call.
        /// </summary>
        public void ShowContentDownload(Action callback)
        {
            if (callback == null) throw new ArgumentNullException("callback");
            contentDownload.Enable();
            contentDownloadButton.onClick.AddListener(() =>
                {
                    if (!ConnectionStatusChecker.CheckInternetAvailability() || IsNoConnectionActive())
                    {
                        return;
                    }

                    callback();
                    contentDownload.Disable();
                    contentDownloadButton.onClick.RemoveAllListeners();
                });
        }

        void DownloadPressed()
        {
            // Opens a fixed store page in the system browser.
            Application.OpenURL("http://play.google.com/store/apps/details?id=com.maddogsgame.mad_dogs");
        }

        void BanPressed()
        {
            // Sets showInitActivated on the UiLoading found in the scene, then replaces the ban
            // window with the contact-support window.
            Object.FindObjectOfType<UiLoading>().showInitActivated = true;
            banned.Disable();
            contactSupport.Enable();
        }

        public void PlayerBanned()
        {
            banned.Enable();
        }
        #endregion
    }
}
