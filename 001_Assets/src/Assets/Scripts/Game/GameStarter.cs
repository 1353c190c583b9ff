/*
 * Drives game startup by loading settings, creating the game instance, checking the server's mode
 * and build hashes, authorizing the player, and then creating a strategy game instance while asset
 * bundles download alongside it. The bundle coroutine waits for both the bundles and a strategy
 * instance that finished loading without errors, then builds the UI and destroys the loader and
 * this component. Most failures loop back through OnContinue, which retries every WaitTime seconds
 * while no internet is reported. Update polls connectivity every serverCheckWaitTime seconds and
 * turns a reload requested through Restart into another OnContinue. The component also listens on
 * the strategy instance's event queue under the key "GameStarter".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Plugins.Async;
using Assets.Plugins.Logs;
using Assets.Scripts.Game.Events;
using Assets.Scripts.Game.Net;
using Assets.Scripts.Game.UI;
using Assets.Scripts.Game.UI.Canvases;
using Assets.Scripts.Game.UI.Common;
using Evrino.MadDogs;
using Evrino.MadDogs.GameParameters;
using Evrino.MadDogs.Server;
using Evrino.MadDogs.Server.Api.Rest;
using UnityEngine;
using UnityEngine.UI;
using Utils;

namespace Assets.Scripts.Game {
    public class GameStarter : MonoBehaviour, IEventSubscriber {
        private static readonly ILog Log = UnityLogManager.Default.GetLogger(typeof(GameStarter));
        /// <summary>
        /// Seconds OnContinue waits before retrying when there is no internet or the server status
        /// request fails.
        /// </summary>
        private const float WaitTime = 10f;
        /// <summary>
        /// Used by TryToReconnect, where the delay grows by ReconnectAttempTime per attempt and is
        /// capped here, so attempt 3 waits 15 seconds and attempt 7 is clamped from 35 to 30.
        /// </summary>
        private const int MaxReconnectAttemptsTime = 30;
        private const int ReconnectAttempTime = 5;

        [SerializeField] private Camera uiCamera;

        private GameSettings gameSettings;
        private Authorization _auth;


        [SerializeField] private UiConnectionIndicator connectionIndicator;
        [SerializeField] private UiLoading preloader;
        public UiConnectionIndicator UiConnectionIndicator {
            get { return connectionIndicator; }
        }

        [SerializeField] private AssetsLoader assetsLoader;
        private StrategyGameInstance stratagyInstance;
        private GameInstance gameInstance;

        /// <summary>
        /// Countdown to the next CheckServerStatus; it starts at zero, so the first Update checks
        /// immediately and CheckServerStatus resets it to serverCheckWaitTime.
        /// </summary>
        private float currentServerWaitTime;
        private float serverCheckWaitTime = 5f;
        private bool needCheck = true;

        /// <summary>
        /// Hands the result of the last connectivity check to Update, which applies it to the
        /// indicator once and clears the flag.
        /// </summary>
        private bool needToChangeStatus;
        private bool internetStatus;

        /// <summary>
        /// needToReload is set by Restart; waitingForReload keeps a pending reload from starting
        /// OnContinue again on every later check.
        /// </summary>
        private bool needToReload;
        private bool waitingForReload;
        /// <summary>
        /// Static, so the reconnect backoff persists across GameStarter instances; a successful
        /// InitStrategyGameInstance resets the count.
        /// </summary>
        private static int reconnectAttemptsCount = 0;
        private static int currentReconnectTime = 0;

        /// <summary>
        /// Kept so that OnContinue can stop a bundle download that is still running before the load
        /// chain starts over.
        /// </summary>
        private UnityEngine.Coroutine bundlesLoadingCoroutine;

        /// <summary>
        /// Keeps this object and the UI camera alive across scene loads for the whole startup
        /// sequence.
        /// </summary>
        private void Awake() {
            DontDestroyOnLoad(gameObject);
            DontDestroyOnLoad(uiCamera);
        }

        public void Start() {
            preloader.gameObject.Enable();
            connectionIndicator.gameObject.Enable();
            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            PrintDeviceInfo();
            Init();
        }

        /// <summary>
        /// Runs InitLoading on the Async plugin's coroutine with error logging; InitLoading calls
        /// Init again when loading settings fails.
        /// </summary>
        private void Init() {
            new Assets.Plugins.Async.Coroutine(InitLoading(), null, null, null).LogErrors();
        }

        private IEnumerable InitLoading() {
            GameSettingsLoader gsLoader = new GameSettingsLoader();
            var loadSettingsAsync = gsLoader.LoadDefault();
            yield return loadSettingsAsync;
            // Settings failure retries at once with no delay, so this repeats until the settings
            // load.
            if (loadSettingsAsync.HasErrors) {
                Init();
                yield break;
            }
            gameSettings = loadSettingsAsync.GetResult();

            preloader.SetProgress(0f);
            assetsLoader.Initialization(gameSettings);

            // A separate GameObject hosts Purchases; later it is given the strategy instance
            // through Purchases.Instance.
            GameObject purchasesGameObject = new GameObject("Purchases");
            purchasesGameObject.AddComponent<Purchases>();
            // Its UiManager supplies the server API used in StartLoading and creates and destroys
            // strategy game instances.
            gameInstance = gameObject.AddComponent<GameInstance>();
            gameInstance.Init(gameSettings);
            gameInstance.UiManager.UiCamera = uiCamera;

            OnContinue();
        }

        public void OnContinue() {
            // Stopping the previous bundle coroutine prevents two LoadBundlesCoroutine runs from
            // working at once after a retry.
            if (bundlesLoadingCoroutine != null) {
                StopCoroutine(bundlesLoadingCoroutine);
                bundlesLoadingCoroutine = null;
            }

            // Invoke reschedules this method by its string name, so renaming OnContinue requires
            // changing every Invoke call.
            if (ConnectionStatusChecker.CheckInternetAvailability()) {
                connectionIndicator.ResetConnectionStatuses();
                new Assets.Plugins.Async.Coroutine(StartLoading(), null, null, null).LogErrors();
            } else {
                Invoke("OnContinue", WaitTime);
            }
        }

        private IEnumerable StartLoading() {
            preloader.SetProgress(0f);
            var getServerStatusAsync = gameInstance.UiManager.ServerApi.GetServerStatus();
            yield return getServerStatusAsync;
            if (getServerStatusAsync.HasErrors) {
                // A failed status call restarts the load chain after WaitTime seconds instead of
                // reading its result.
                Invoke("OnContinue", WaitTime);
                yield break;
            }

            ServerStatusResponse serverStatus = getServerStatusAsync.GetResult();
            ServerMode serverMode = serverStatus.Mode;
            // Any mode except Game stops loading and shows the maintenance window with no retry,
            // except that test builds may continue in Restricted mode.
            if (serverMode != ServerMode.Game) {
                if (!BuildParameters.IsTestBuild || serverMode != ServerMode.Restricted) {
                    Log.Warn(string.Format("ServerMode is {0}, stop StartLoading() coroutine", serverMode));
                    connectionIndicator.ShowMaintanceWindow();
                    yield break;
                }
            }

            // Both the code hash and the code origin must match the build; a mismatch stops
            // loading with no retry.
            if ((serverStatus.CodeHash != BuildParameters.CodeHash)
                || (serverStatus.CodeOrigin != BuildParameters.CodeOrigin)) {
                Log.Warn(
                    string.Format("Server version {0}({1}) is not matching client version {2}({3} commit hash {4} ({5})). Please update client.",
                            serverStatus.CodeHash,
                            serverStatus.CodeOrigin,
                            BuildParameters.CodeHash,
                            BuildParameters.CodeOrigin,
                            serverStatus.CodeCommitHash,
                            BuildParameters.CommitHash));
                connectionIndicator.VersionCheckFailed();
                yield break;
            }

            // Bundles start downloading before authorization so the two run concurrently;
            // LoadBundlesCoroutine later waits for the strategy instance created below.
            LoadBundles();

            _auth = new Authorization();

            // A failed authorization goes back to OnContinue, which also stops the bundle
            // coroutine that LoadBundles just started.
            Coroutine<PlayerApi> authenticateAsync = new Coroutine<PlayerApi>(_auth.Authorize(gameSettings), null, null, null);
            yield return authenticateAsync;
            if (authenticateAsync.HasErrors) {
                OnContinue();
                yield break;
            }
            Log.Debug("_auth.PlayerApi is : " + (_auth.PlayerApi != null ? "not null" : "null"));

            Assets.Plugins.Async.Coroutine initStrategyGameInstance = new Assets.Plugins.Async.Coroutine(InitStrategyGameInstance(), null, null, null);
            yield return initStrategyGameInstance;
            if (initStrategyGameInstance.HasErrors) {
                OnContinue();
                yield break;
            }
        }

        /// <summary>
        /// Compares the code hash, commit hash and application version stored in PlayerPrefs with
        /// the current build. If any differs, loading starts only from the callback of the content
        /// download prompt, and the stored values are updated when the download starts, not when it
        /// finishes, so the next launch skips the prompt. If all match, loading starts immediately.
        /// </summary>
        void LoadBundles() {
            string savedCodeHash = PlayerPrefs.GetString("SavedBuildCodeHash");
            string savedCommitHash = PlayerPrefs.GetString("SavedBuildCommitHash");
            string savedAppVersion = PlayerPrefs.GetString("SavedApplicationVersion");

            bool needToLoadAssetBundles = (savedCodeHash != BuildParameters.CodeHash)
                                       || (savedCommitHash != BuildParameters.CommitHash)
                                       || (savedAppVersion != Application.version);

            if (needToLoadAssetBundles) {
                connectionIndicator.ShowContentDownload(() => {
                    bundlesLoadingCoroutine = StartCoroutine(LoadBundlesCoroutine());
                    UnityEngine.PlayerPrefs.SetString("SavedBuildCodeHash", BuildParameters.CodeHash);
                    UnityEngine.PlayerPrefs.SetString("SavedBuildCommitHash", BuildParameters.CommitHash);
                    UnityEngine.PlayerPrefs.SetString("SavedApplicationVersion", Application.version);
                });
            } else {
                bundlesLoadingCoroutine = StartCoroutine(LoadBundlesCoroutine());
            }
        }

        /// <summary>
        /// Builds one tab-indented "key: value" line for each device property and logs them in a
        /// single debug message.
        /// </summary>
        private void PrintDeviceInfo() {
            string info = string.Empty;
            foreach (var kvp in DeviceInformation.GatherDeviceInformation())
                info += "\t" + kvp.Key + ": " + kvp.Value + Environment.NewLine;

            Log.Debug("Device Information: " + Environment.NewLine + info);
        }

        /// <summary>
        /// Polls once per frame, first for the bundles and then for a strategy instance whose
        /// Loading has completed without errors.
        /// </summary>
        private IEnumerator LoadBundlesCoroutine() {
            string[] bundlesToLoad = AssetsLoader.bundlesToLoad;
            assetsLoader.LoadBundles(bundlesToLoad, preloader);
            while (!assetsLoader.IsLoadedComplete) {
                yield return null;
            }

            // Finishing the bundles alone is not enough; this also waits until a strategy instance
            // exists and has finished loading without errors before the UI is built.
            while (stratagyInstance == null || stratagyInstance.Loading == null
                   || !stratagyInstance.Loading.IsCompleted || stratagyInstance.Loading.HasErrors) {
                yield return null;
            }
            // After InitUI, destroying the loader and this component ends startup, which also
            // stops the connectivity polling in Update.
            stratagyInstance.InitUI();

            Destroy(assetsLoader);
            Destroy(this);
            yield break;
        }

        /// <summary>
        /// Any previous strategy instance is unsubscribed and destroyed first, so its events no
        /// longer reach this component before a new one is created and subscribed.
        /// </summary>
        private IEnumerable InitStrategyGameInstance() {
            if (stratagyInstance != null) {
                stratagyInstance.EventQueue.Unsubscribe("GameStarter");
                gameInstance.UiManager.DestroyStrategyGameInstance(stratagyInstance);
            }

            stratagyInstance = gameInstance.UiManager.CreateStrategyGameInstance();
            stratagyInstance.EventQueue.Subscribe("GameStarter", this);
            if (_auth.PlayerApi != null) {
                stratagyInstance.PlayerApi = _auth.PlayerApi;
            } else {
                Log.Info("PlayerApi is null");
            }

            // Waits only for Loading to exist and complete; errors are examined below, after the
            // server mode check.
            while (stratagyInstance.Loading == null || !stratagyInstance.Loading.IsCompleted) {
                yield return null;
            }
            // Same server mode rule as in StartLoading, but here the coroutine ends without
            // showing a window or retrying.
            if (stratagyInstance.ServerMode != ServerMode.Game) {
                if (!BuildParameters.IsTestBuild || stratagyInstance.ServerMode != ServerMode.Restricted) {
                    Log.Warn(string.Format("StrategyGameInstance ServerMode is {0}, stop connect to game", stratagyInstance.ServerMode));
                    yield break;
                }
            }

            // A loading error logs what it can, shows the no-connection state and restarts through
            // OnContinue, which builds a fresh strategy instance on the next pass.
            if (stratagyInstance.Loading.HasErrors ) {
                if (stratagyInstance.PlayerApi.IsDisposed) {
                    Log.Error("PlayerApi.IsDisposed");
                }
                if (stratagyInstance.Loading.HasErrors) {
                    Log.Error(stratagyInstance.Loading.Error.Message);
                }
                if (stratagyInstance.Player.IsAbandoned) {
                    Log.Error("Player.IsAbandoned");
                }
                connectionIndicator.NoConnectionToServer();
                OnContinue();
                yield break;
            }
            Log.Debug("stratagyInstance.IsComplete");
            string language = LanguageHelper.GetSavedLanguage();
            gameInstance.UiManager.SetCurrentLanguage(language, true);

            PlayerPrefs.SetString("AccountId", stratagyInstance.PlayerApi.AccountId);
            PlayerPrefs.Save();
            // Attach may return null, in which case this step is skipped; IgnoreFault lets a
            // failed attach finish without failing this coroutine, and the new credentials are
            // saved only if it succeeded and NewRsaCreds is set.
            Promise<CredentialsResponse> attachTask = _auth.Attach(stratagyInstance.AccountInfo, stratagyInstance.PlayerApi);
            if (attachTask != null) {
                Log.Debug("Attaching...");
                yield return attachTask.IgnoreFault();
                if ((attachTask != null) && !attachTask.HasErrors && _auth.NewRsaCreds != null) {
                    Log.Debug("Attach finished");
                    CredentialsResponse attachResult = attachTask.GetResult();
                    foreach (var c in attachResult.Credentials) {
                        Log.Debug(c.Type + " " + c.Identifier);
                    }
                    stratagyInstance.AccountInfo.Credentials.Add(_auth.NewRsaCreds);
                    stratagyInstance.AccountInfo.Save();
                }
            }
            Log.Debug("InitStrategyGameInstance Done");
            // A successful initialization resets the backoff counter that TryToReconnect uses.
            reconnectAttemptsCount = 0;

            Purchases.Instance.UpdateStrategyGameInstance(stratagyInstance);
            yield return null;
        }

        private void Update() {
            // While the countdown is above zero it decreases by the frame time; when it reaches
            // zero, CheckServerStatus runs and refills it.
            if (needCheck && currentServerWaitTime <= 0) {
                CheckServerStatus();
            } else {
                currentServerWaitTime -= Time.deltaTime;
            }

            if (!needToChangeStatus) {
                return;
            }
            needToChangeStatus = false;
            if (internetStatus) {
                connectionIndicator.ResetConnectionStatuses();
            } else {
                connectionIndicator.NoInternetConnection();
            }
        }

        /// <summary>
        /// When online, a pending reload triggers OnContinue once. When offline while the strategy
        /// instance is still loading, Restart requests a reload for the next online check. Either
        /// way, the result is stored for Update to show.
        /// </summary>
        private void CheckServerStatus() {
            needCheck = true;
            currentServerWaitTime = serverCheckWaitTime;
            if (ConnectionStatusChecker.CheckInternetAvailability()) {
                if (needToReload && !waitingForReload) {
                    waitingForReload = true;
                    OnContinue();
                }
                needToChangeStatus = true;
                internetStatus = true;
            } else {
                needToChangeStatus = true;
                internetStatus = false;
                if (stratagyInstance != null && !stratagyInstance.Loading.IsCompleted) {
                    Restart();
                }
            }
        }

        public void ErrorWhileLoadingBundles() {
            connectionIndicator.NoInternetConnection();
        }

        public void GameDataLoaded(GameData data) {
            preloader.GameDataLoaded(data);
        }

        /// <summary>
        /// Waits the current backoff and does nothing if the strategy instance has finished
        /// loading; otherwise it counts the attempt, sets the next delay, for example 5 seconds
        /// after the first attempt, and requests a reload.
        /// </summary>
        private IEnumerator TryToReconnect() {
            yield return new WaitForSeconds(currentReconnectTime);
            if ((stratagyInstance != null) && stratagyInstance.Loading.IsCompleted) {
                yield break;
            }
            reconnectAttemptsCount++;
            currentReconnectTime = Mathf.Clamp(ReconnectAttempTime * reconnectAttemptsCount, 0, MaxReconnectAttemptsTime);
            Restart();
            yield break;
        }

        /// <summary>
        /// Only sets the flag; the reload itself happens in CheckServerStatus the next time
        /// internet is available.
        /// </summary>
        public void Restart() {
            needToReload = true;
        }

        /// <summary>
        /// UIGameInitializedEvent unsubscribes and removes this component, and
        /// UiGameIsDestroyedEvent restarts the load chain; every event is accepted.
        /// </summary>
        public EventStatus Offer(Evrino.MadDogs.Game.Events.IEvent eventObject) {
            if (eventObject is UIGameInitializedEvent) {
                stratagyInstance.EventQueue.Unsubscribe("GameStarter");
                Destroy(this);
            }
            if (eventObject is UiGameIsDestroyedEvent) {
                OnContinue();
            }
            return EventStatus.Accepted;
        }
    }
}
