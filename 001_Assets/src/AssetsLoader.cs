/*
 * Downloads a list of asset bundles through AssetBundlesManager while feeding progress to a
 * loading screen, and survives scene changes. Initialization must supply GameSettings before
 * LoadBundles, since loading reads its CDN address and bundle version. Completion and errors come
 * back through static AssetBundlesManager events; an error stops everything and restarts loading
 * unless it already finished, and while loading, Update checks internet availability every ten
 * seconds and treats a failed check as an error.
 */
using Assets.Scripts.Game;
using Assets.Scripts.Game.UI.Canvases;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Utils;

public class AssetsLoader : MonoBehaviour
{
    #region Private Variables

    /// <summary>
    /// Seconds between connectivity checks in Update.
    /// </summary>
    private const float WaitTimeWhileLoading = 10f;

    #endregion Private Variables

    #region Public Const primitives

    public delegate void OnLoadCompleteEvent();

    #endregion Public Const primitives

    #region Public - Static

    /// <summary>
    /// Bundle name lists that callers can pass to LoadBundles.
    /// </summary>
    public static string[] bundlesToLoad = new string[]
    {
        "shaders",
        "common",
        "sounds/ambient",
        "sounds/music",
        "sounds/other",
        "sounds/speech",
        "sounds/tutorial",
        "ui3dscenes",
        "uiback1",
        "uiback2",
        "uiback3",
        "uiback4",
        "uiback5",
        "uiback6",
        "uiback7",
        "uicars",
        "uicharacters",
        "uiother",
        "uiprefabs",
        "iconcars",
        "iconitems",
        "iconother",
        "iconplaycards",
        "uitutorial"
    };

    public static string[] firstTutorialBundles = new string[]
    {
        "shaders",
        "common",
        "uibase",
        "uitutorial",
        "tactical/ability_stuff",
        "tactical/controllers/weaponcontroller",
        "tactical/abilities/chainabilitybehaviour",
        "tactical/abilities/evasionabilitybehaviour",
        "tactical/abilities/reloadabilitybehaviour",
        "tactical/abilities/singleattackabilitybehaviour",
        "tactical/characters/biker",
        "tactical/characters/yakudza",
        "tactical/hud",
        "tactical/battleroom",
        "tactical/maps/assets/greenhouse_map_assets",
        "tactical/maps/tutorial_battle_1",
        "tactical/weapons/bumblebee_sm",
        "tactical/weapons/noweapon",
        "tactical/weapons/remington870",
        "sounds/tutorial"
    };

    #endregion Public - Static

    #region Public Events/Actions

    public event OnLoadCompleteEvent OnLoadComplete;

    #endregion Public Events/Actions

    #region Public Variables

    public UiLoading uiloading_prefab;

    [HideInInspector]
    public UiLoading preloader;

    #endregion Public Variables

    #region Private Variables

    private GameSettings gameSettings;
    /// <summary>
    /// Starts as a placeholder so OnError can call Destroy on it even before InitLoading has
    /// replaced it.
    /// </summary>
    private UnityWebRequestProgress progressLoadingBundles = new UnityWebRequestProgress(null);
    /// <summary>
    /// Starts at zero, so the first Update during a load checks connectivity at once.
    /// </summary>
    private float currentWaitTimeWhileLoading;
    private string[] lastLoadingBundles;

    #endregion Private Variables

    #region Public - Initialization/Destroy

    private void Awake()
    {
        // Static events: OnDestroy must unsubscribe, or the manager would keep calling into this
        // destroyed object.
        AssetBundlesManager.OnLoadingError += OnError;
        AssetBundlesManager.onLoadedComplete += OnLoaded;
        DontDestroyOnLoad(this.gameObject);
    }

    public void Initialization(GameSettings gameSettings)
    {
        this.gameSettings = gameSettings;
    }

    #endregion Public - Initialization/Destroy

    #region Public - Variables/Properties

    public bool IsLoadedComplete { get; private set; }

    private bool IsInProcess { get; set; }
    #endregion Public - Variables/Properties

    #region Public - Main Logic

    public void LoadBundles(string[] bundlesToLoad, UiLoading preloader)
    {
        // A second call during a load is ignored, even with a different bundle list or preloader.
        if (IsInProcess)
        {
            return;
        }

        IsInProcess = true;
        this.lastLoadingBundles = bundlesToLoad;
        this.preloader = preloader;
        StartCoroutine(InitLoading());
    }

    #endregion Public - Main Logic

    #region Private - Main Logic

    private IEnumerator InitLoading()
    {
        IsLoadedComplete = false;
        // Manager setup must finish before preloading starts, so it is awaited as a nested
        // coroutine.
        yield return StartCoroutine(AssetBundlesManager.Initialize(this.gameSettings.CDNAddress, this.gameSettings.BundlesVersion));
        progressLoadingBundles = AssetBundlesManager.PreloadAllAndCacheThese(lastLoadingBundles);
        yield return StartCoroutine(LoadingProgress());
    }

    private void OnError()
    {
        StopAllCoroutines();
        progressLoadingBundles.Destroy();
        AssetBundlesManager.StopAllLoad();

        if (preloader != null)
        {
            preloader.SaveProgress();
        }

        // A failed load restarts from InitLoading with the same lastLoadingBundles, keeping
        // IsInProcess true; after completion the error only ends the process.
        if (!IsLoadedComplete)
        {
            StartCoroutine(InitLoading());
        }
        else
        {
            IsInProcess = false;
        }
    }

    private void OnLoaded()
    {
        // Clearing IsInProcess stops Update's connectivity checks and lets LoadBundles accept a
        // new request.
        IsInProcess = false;
        IsLoadedComplete = true;

        if (OnLoadComplete != null)
        {
            OnLoadComplete();
        }
    }

    private IEnumerator LoadingProgress()
    {
        // Each progress value from the loader is forwarded to the current preloader, which may be
        // null.
        yield return progressLoadingBundles.Process(x =>
        {
            if (preloader != null)
            {
                preloader.SetProgress(x);
            }
        });

        yield return null;
    }

    private void CheckServerConnectionStatus(System.Action<bool> callback)
    {
        if (callback != null)
        {
            callback(ConnectionStatusChecker.CheckInternetAvailability());
        }
    }

    private void Update()
    {
        if (!IsInProcess) return;

        if (!IsLoadedComplete)
        {
            // A check sets the countdown to 10; at 60 frames per second it reaches zero after
            // about 600 frames and the next check runs. A false result calls OnError, which
            // restarts loading.
            if (currentWaitTimeWhileLoading <= 0)
            {
                currentWaitTimeWhileLoading = WaitTimeWhileLoading;
                CheckServerConnectionStatus(state =>
                {
                    if (!state)
                    {
                        OnError();
                    }
                });
            }
            else
            {
                currentWaitTimeWhileLoading -= Time.deltaTime;
            }
        }
    }

    private void OnDestroy()
    {
        AssetBundlesManager.OnLoadingError -= OnError;
        AssetBundlesManager.onLoadedComplete -= OnLoaded;
        StopAllCoroutines();
    }

    #endregion Private - Main Logic
}
