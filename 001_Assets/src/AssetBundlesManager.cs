/*
 * Downloads, disk-caches and keeps in memory Unity asset bundles described by a JSON manifest, all
 * through static methods on one scene-persistent instance. Initialize must run first, because
 * every later dependency lookup and URL depends on the manifest it fetches. A load request builds
 * one BundleLoader for each needed bundle, including its dependencies, and passes these to a
 * UnityWebRequestProgress for reporting. A coroutine then downloads them with dependencies first.
 * The requested bundles and their transitive dependencies are kept in a name-keyed dictionary,
 * which the asset lookups search and the Unload methods release.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Plugins.Logs;
using Evrino.MadDogs;
using GameDevWare.Serialization;
using UnityEngine;
using UnityEngine.Networking;


public class AssetBundlesManager : MonoBehaviour
{
    /// <summary>
    /// Raised through OnLoadingError when the manifest or any bundle download fails; it carries no
    /// details, which go only to the log.
    /// </summary>
    public delegate void OnLoadingErrorEvent();

    public delegate void OnLoadCompleteEvent();

    #region Constants

    /// <summary>
    /// Path segment placed between the platform and the version in every URL built by GetPathTo.
    /// </summary>
    private const string FOLDER = "Bundles";

    #endregion

    #region Variables

    private static readonly ILog Log = UnityLogManager.Default.GetLogger(typeof(AssetBundlesManager));
    private static AssetBundlesManager _instance;
    /// <summary>
    /// Set by Initialize together with URL; GetPathTo reads both to form every request path.
    /// </summary>
    private static string BUNDLES_VERSION;
    private static string URL = string.Empty;
    private float _startTime;
    /// <summary>
    /// Null until the manifest download succeeds; dependency lookups, CreateLoaders and the
    /// asset-to-bundle mapping all read it.
    /// </summary>
    private Manifest _manifestRoot;
    /// <summary>
    /// Loaded bundles keyed by bundle name; only bundles flagged for in-memory caching are added,
    /// and the asset lookups search only these.
    /// </summary>
    private Dictionary<string, AssetBundle> _bundlesInMemory = new Dictionary<string, AssetBundle>();


    private string platform;
    /// <summary>
    /// True only after the manifest has been parsed; each Initialize resets it to false at the
    /// start.
    /// </summary>
    private bool _IsReady;

    public static event OnLoadingErrorEvent OnLoadingError;

    public static event OnLoadCompleteEvent onLoadedComplete;

    #endregion

    #region Properties

    /// <summary>
    /// Every public method except Initialize goes through this getter, so calling one before any
    /// instance has run Awake throws.
    /// </summary>
    private static AssetBundlesManager instance
    {
        get
        {
            if (_instance == null)
                throw new Exception("AssetBundlesManager was not created");
            return _instance;
        }
    }

    public static bool IsReady
    {
        get { return instance._IsReady; }
    }

    #endregion

    #region Unity methods

    /// <summary>
    /// Keeps the first instance, which survives scene changes; any later instance destroys its own
    /// GameObject.
    /// </summary>
    private void Awake()
    {
        if (_instance != null)
        {
            Destroy(gameObject);
            Log.Error("AssetBundlesManager is Singleton");
            return;
        }

        DontDestroyOnLoad(gameObject);
        _instance = this;
	    // Reference point for the elapsed times written to the debug log.
	    _startTime = Time.realtimeSinceStartup;
    }

    #endregion

    #region Private members

    private void _StopAllLoad()
    {
        StopAllCoroutines();
    }

    private void OnError()
    {
        if (OnLoadingError != null)
        {
            OnLoadingError();
        }
    }

    private IEnumerator _Initialize(string url, string version)
    {
        Log.Debug("Initialize Start " + (Time.realtimeSinceStartup - _startTime));

        URL = url;
        BUNDLES_VERSION = version;
        Log.Info("BUNDLES_VERSION " + BUNDLES_VERSION);
        Log.Info("CDN " + url);

        platform = AssetBundleUtils.GetPlatformName();
        _IsReady = false;
        // Caching.IsVersionCached is used later, so the coroutine waits frame by frame until
        // Unity's cache is usable.
        while (!Caching.ready)
        {
            yield return null;
        }

        // Whole seconds since 1970 in UTC, appended as a query parameter so that each manifest
        // request URL is different.
        var unixTimestamp = (int) (DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1))).TotalSeconds;

        // For example, with URL "base/", platform "P" and version "7" this requests
        // base/P/Bundles/7/P.json followed by the cacheKiller seconds.
        var path = GetPathTo(platform + ".json") + "?cacheKiller=" + unixTimestamp;

        var www = UnityWebRequest.Get(path);
        _IsReady = false;
        yield return www.Send();

        // Transport errors and HTTP status 400 or above both count as failure; listeners get
        // OnLoadingError and _IsReady stays false.
        if (www.isError || www.responseCode >= 400)
        {
            Log.Error(www.error + " responseCode: " + www.responseCode + " path = " + path);
            OnError();
        }
        else
        {
            var data = www.downloadHandler.text;
            _manifestRoot = new Manifest(data);
            _IsReady = true;
        }

        www.Dispose();
        Log.Debug("Initialize Complete " + (Time.realtimeSinceStartup - _startTime));
    }

    /// <summary>
    /// Reduces the name with GetFileName, then loads the asset from the first in-memory bundle that
    /// matches; returns null when no loaded bundle matches and never starts a download.
    /// </summary>
    private UnityEngine.Object _LoadAsset(string assetName)
    {
        var name = GetFileName(assetName);
        var bundle = _FindBundleByAsset(name);
        if (bundle != null)
        {
            return bundle.LoadAsset(name);
        }
        return null;
    }

    private T _LoadAsset<T>(string assetName) where T : UnityEngine.Object
    {
        var name = GetFileName(assetName);
        var bundle = _FindBundleByAsset(name);
        if (bundle != null)
        {
            return bundle.LoadAsset<T>(name);
        }
        return null;
    }

    /// <summary>
    /// Returns null instead of a request when no in-memory bundle matches, so callers must check
    /// the result before yielding on it.
    /// </summary>
    private AssetBundleRequest _LoadAssetAsync(string assetName)
    {
        var name = GetFileName(assetName);
        var bundle = _FindBundleByAsset(name);
        if (bundle != null)
        {
            return bundle.LoadAssetAsync(name);
        }
        return null;
    }

    private AssetBundleRequest _LoadAssetAsync<T>(string assetName) where T : UnityEngine.Object
    {
        var name = GetFileName(assetName);
        var bundle = _FindBundleByAsset(name);
        if (bundle != null)
        {
            return bundle.LoadAssetAsync<T>(name);
        }
        return null;
    }

    /// <summary>
    /// A scene bundle matches when one of its scene paths contains the name as given; any bundle
    /// matches when one of its asset names contains the lower-cased name. The first match in
    /// dictionary order wins, and with no match the default pair's Value is null.
    /// </summary>
    private AssetBundle _FindBundleByAsset(string name)
    {
        return _bundlesInMemory
            .FirstOrDefault(
                x =>
                    (x.Value.isStreamedSceneAssetBundle && x.Value.GetAllScenePaths().Any(s => s.IndexOf(name) >= 0))
                    || x.Value.GetAllAssetNames().Any(a => a.IndexOf(name.ToLower()) >= 0)
        ).Value;
    }

    /// <summary>
    /// Returns every in-memory bundle that contains at least one of the names, using the same
    /// substring rules as _FindBundleByAsset, or an empty array.
    /// </summary>
    private AssetBundle[] _FindBundlesByAssets(string[] assets)
    {
        return _bundlesInMemory
            .Where(
                x => (x.Value.isStreamedSceneAssetBundle
                      && assets.Any(a => x.Value.GetAllScenePaths().Any(s => s.IndexOf(a) >= 0)))
                     ||
                     (assets.Any(a => x.Value.GetAllAssetNames().Any(s => s.IndexOf(a.ToLower()) >= 0)))
        ).Select(x => x.Value).ToArray();
    }

    /// <summary>
    /// The requested names serve both as the list to load and as the list to keep in memory, so
    /// each requested bundle and its transitive dependencies end up in _bundlesInMemory. The
    /// returned progress object tracks the loaders while the coroutine runs them.
    /// </summary>
    private UnityWebRequestProgress _LoadBundles(string[] bundleNames)
    {
        var progress = new UnityWebRequestProgress();
        var loaders = new Dictionary<string, BundleLoader>();
        CreateLoaders(bundleNames, loaders, bundleNames);

        progress.AddRange(loaders.Select(x => x.Value).ToList());
        StartCoroutine(_LoadSequence(loaders, bundleNames));
        return progress;
    }

    /// <summary>
    /// Creates loaders for every bundle in the manifest. Bundles missing from Unity's disk cache
    /// are downloaded to fill it, and the named bundles and their dependencies are also kept in
    /// memory. Without a manifest, it returns an empty progress object, which reports 1.
    /// </summary>
    private UnityWebRequestProgress _PreloadAllAndCacheThese(string[] bundleNames)
    {
        var progress = new UnityWebRequestProgress();


        var bundles = _manifestRoot == null ? null : _manifestRoot.bundles;

        if (bundles == null)
        {
            return progress;
        }

        var loaders = new Dictionary<string, BundleLoader>();

        CreateLoaders(bundles.Select(x => x.name).ToArray(), loaders, bundleNames);

        progress.AddRange(loaders.Select(x => x.Value).ToList());
        StartCoroutine(_LoadSequence(loaders, bundleNames));
        return progress;
    }


    /// <summary>
    /// Depth-first walk of the manifest's dependency graph that returns true when dest appears
    /// anywhere below src; GetAllDependencies throws for a name the manifest lacks.
    /// </summary>
    private bool HaveInDeps(string src, string dest)
    {
        var deps = _manifestRoot.GetAllDependencies(src);

        foreach (var dep in deps)
        {
            if (dep == dest)
            {
                return true;
            }
            if (HaveInDeps(dep, dest))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True when bname is a requested bundle or a direct or indirect dependency of one. For
    /// example, requesting A, where A depends on B and B depends on C, makes A, B and C all true.
    /// The loop stops at the first match.
    /// </summary>
    private bool IsMustCachinginMemory(string bname, string[] bundlescached)
    {
        var ret = false;
        foreach (var bundlecached in bundlescached)
        {
            ret = bundlecached == bname || HaveInDeps(bundlecached, bname);
            if (ret)
            {
                break;
            }
        }

        return ret;
    }


    /// <summary>
    /// Runs each loader in dictionary order. Because _Load loads dependencies first and marks
    /// loaders done, a bundle that is reached again later is skipped; each loader's memory flag
    /// comes from its own name.
    /// </summary>
    private IEnumerator _LoadSequence(Dictionary<string, BundleLoader> loaders, string[] bundlescached)
    {
        foreach (var item in loaders)
        {
            var www = item.Value;
            yield return _Load(www, loaders,
                               IsMustCachinginMemory(www.name, bundlescached)
                );
        }
        // Select is lazy, so ToList enumerates it to run every Dispose call here.
        loaders.Select(x =>
                           {
                               x.Value.Dispose();
                               return false;
                           }).ToList();

        // Fires even when some loads failed, because a failure ends only its own _Load and the
        // loop goes on.
        if (onLoadedComplete != null)
        {
            onLoadedComplete();
        }
    }

    /// <summary>
    /// Returns at once for a finished loader or a bundle already in memory. Otherwise it loads the
    /// dependencies, then skips the request when Unity already has this hash on disk and no
    /// in-memory copy is wanted.
    /// </summary>
    private IEnumerator _Load(BundleLoader www, Dictionary<string, BundleLoader> loaders, bool cacheInMemory)
    {
        const bool IS_CACHED = true;

        if (www.isDone)
            yield break;

        // Marked done without a request so that progress counts it as complete.
        if (_bundlesInMemory.ContainsKey(www.name))
        {
            www.isDone = true;
            yield break;
        }

        // Dependencies are loaded with this call's cacheInMemory flag, not with one computed from
        // their own names.
        yield return _LoadDependencies(www, loaders, cacheInMemory);

        // A bundle already cached on disk still needs a request when it must be loaded into
        // memory; Unity then serves that request from the disk cache.
        var isCache = Caching.IsVersionCached(www.url, Hash128.Parse(www.hash)) == IS_CACHED;

        if (isCache && !cacheInMemory)
        {
            www.isDone = true;
            yield break;
        }

        Log.Debug("Start Load " + (isCache ? "From cache " : string.Empty) + www.url);

        var _time = Time.realtimeSinceStartup;
        yield return www.Send();

        // On failure isDone stays false and nothing is stored; _LoadSequence carries on with the
        // next loader.
        if (www.isError || www.responseCode >= 400)
        {
            Log.Error(www.error + " responseCode: " + www.responseCode + " " + www.name);
            OnError();
            yield break;
        }

        if (cacheInMemory)
        {
            var bundle = www.bundle;
            yield return bundle;
            // An earlier path through the dependency graph may already have stored this bundle, so
            // the add is guarded against a duplicate key.
            if (!_bundlesInMemory.ContainsKey(www.name))
            {
                _bundlesInMemory.Add(www.name, bundle);
            }
            else
            {
                Log.Debug("Already loaded " + www.name);
            }
        }
        Log.Debug(" Loaded " + (Time.realtimeSinceStartup - _time) + " " + www.url);
        www.isDone = true;
    }

    /// <summary>
    /// A dependency with no loader is logged as an error and not waited for. This happens, for
    /// example, when CreateLoaders skipped it because it was already on disk and not needed in
    /// memory.
    /// </summary>
    private IEnumerator _LoadDependencies(BundleLoader www, Dictionary<string, BundleLoader> loaders, bool cacheInMemory)
    {
        if (_manifestRoot != null)
        {
            var dependencies = _manifestRoot.GetAllDependencies(www.name);
            foreach (var dependency in dependencies)
            {
                if (loaders.ContainsKey(dependency))
                {
                    var dep = loaders[dependency];
                    yield return _Load(dep, loaders, cacheInMemory);
                }
                else
                {
                    Log.Error("Loader not found. " + dependency);
                }
            }
        }
        else
        {
            Log.Error("AssetBundleManifest not found.");
        }
    }

    /// <summary>
    /// Recursively adds each name's dependencies before the name itself, and skips names that
    /// already have a loader so shared dependencies get only one. A bundle already on disk for its
    /// manifest hash gets no loader unless it must be kept in memory.
    /// </summary>
    private void CreateLoaders(string[] bundlesAll, Dictionary<string, BundleLoader> loaders,
        string[] cachedInMemoryBundlesName)
    {
        const bool IS_CACHED = true;
        foreach (var name in bundlesAll)
        {
            if (!loaders.ContainsKey(name))
            {
                var dependenciess = _manifestRoot.GetAllDependencies(name);
                CreateLoaders(dependenciess, loaders, cachedInMemoryBundlesName);

                var url = GetPathTo(name);

                bool EqualBundleName(BundleInfo x) { return x.name == name; }
                var bundleInfo = _manifestRoot.bundles.FirstOrDefault(EqualBundleName);
                if (bundleInfo != null)
                {
                    var hash = bundleInfo.hash;
                    var isCache = Caching.IsVersionCached(url, Hash128.Parse(hash)) == IS_CACHED;
                    if (isCache && !IsMustCachinginMemory(name, cachedInMemoryBundlesName))
                    {
                        continue;
                    }

                    var www = new BundleLoader(name, url, hash);
                    loaders.Add(name, www);
                }
                else
                {
                    Log.Error("Bundle not found in manifest: " + name);
                }
            }
        }
    }

    private string[] _GetBundlesNameByAssets(string[] assets)
    {
        return _manifestRoot.GetBundlesByAssets(assets);
    }

    private AssetBundle _GetBundle(string bundleName)
    {
        if (_bundlesInMemory.ContainsKey(bundleName))
            return _bundlesInMemory[bundleName];
        return null;
    }

    /// <summary>
    /// Maps asset names to bundle names by substring match in the manifest, then loads those
    /// bundles into memory the same way LoadBundles does.
    /// </summary>
    private UnityWebRequestProgress _LoadBundlesWithAssets(string[] assetNames)
    {
        var bundleNames = _GetBundlesNameByAssets(assetNames);
        return _LoadBundles(bundleNames);
    }

    /// <summary>
    /// Unload(true) also destroys objects already loaded from the bundles, while false leaves them
    /// alive; either way the dictionary is emptied, so later lookups no longer find these bundles.
    /// </summary>
    private void _UnloadAll(bool unloadAll)
    {
        foreach (var assetBundle in _bundlesInMemory)
        {
            assetBundle.Value.Unload(unloadAll);
        }
        _bundlesInMemory.Clear();
        _bundlesInMemory = new Dictionary<string, AssetBundle>();
    }

    /// <summary>
    /// A name that is not in memory is ignored.
    /// </summary>
    private void _Unload(string bundleName, bool unloadAll)
    {
        if (_bundlesInMemory.ContainsKey(bundleName))
        {
            _bundlesInMemory[bundleName].Unload(unloadAll);
            _bundlesInMemory.Remove(bundleName);
        }
    }

    private void _Unload(string[] bundleNames, bool unloadAll)
    {
        foreach (var bundleName in bundleNames)
        {
            _Unload(bundleName, unloadAll);
        }
    }

    #endregion

    #region Utility methods

    /// <summary>
    /// Examples: "Prefabs/Hero.prefab" and "Hero.prefab" both give "Hero". "Hero" and any path
    /// starting with "Assets/" are returned unchanged, so full project paths are matched whole.
    /// </summary>
    private string GetFileName(string path)
    {
        var split = path.Split('/');
        var fileName = split[split.Length - 1];
        if (split.Length > 1 || fileName.IndexOf(".") > 0)
        {
            if (split[0] != "Assets")
            {
                return Path.GetFileNameWithoutExtension(path);
            }
        }
        return path;
    }

    /// <summary>
    /// No separator is added after URL, so the base URL passed to Initialize must end with one.
    /// </summary>
    private string GetPathTo(string bundleName)
    {
        return URL + platform + "/" + FOLDER + "/" + BUNDLES_VERSION + "/" + bundleName;
    }

    #endregion

    #region Public methods    
    public static AssetBundle GetBundle(string bundleName)
    {
        return instance._GetBundle(bundleName);
    }

    public static UnityEngine.Object LoadAsset(string assetName)
    {
        return instance._LoadAsset(assetName);
    }

    public static T LoadAsset<T>(string assetName) where T : UnityEngine.Object
    {
        return instance._LoadAsset<T>(assetName);
    }

    public static AssetBundleRequest LoadAssetAsync(string assetName)
    {
        return instance._LoadAssetAsync(assetName);
    }

    public static AssetBundleRequest LoadAssetAsync<T>(string assetName) where T : UnityEngine.Object
    {
        return instance._LoadAssetAsync<T>(assetName);
    }

    public static UnityWebRequestProgress LoadBundles(string[] bundleNames)
    {
        return instance._LoadBundles(bundleNames);
    }

    public static UnityWebRequestProgress PreloadAllAndCacheThese(string[] bundleNames)
    {
        return instance._PreloadAllAndCacheThese(bundleNames);
    }

    public static UnityWebRequestProgress LoadBundlesWithAssets(string[] assetNames)
    {
        return instance._LoadBundlesWithAssets(assetNames);
    }

    public static AssetBundle FindBundleWithAsset(string asset)
    {
        return instance._FindBundleByAsset(asset);
    }

    public static AssetBundle[] FindBundlesWithAsset(string[] assets)
    {
        return instance._FindBundlesByAssets(assets);
    }

    public static void UnloadAll(bool unloadAll)
    {
        instance._UnloadAll(unloadAll);
    }

    public static void Unload(string bundleName, bool unloadAll)
    {
        instance._Unload(bundleName, unloadAll);
    }

    public static void Unload(string[] bundleNames, bool unloadAll)
    {
        instance._Unload(bundleNames, unloadAll);
    }

    /// <summary>
    /// Returns the enumerator without starting it, so the caller must run it, for example with
    /// StartCoroutine, and let it finish before loading anything.
    /// </summary>
    public static IEnumerator Initialize(string url, string version)
    {
        return _instance._Initialize(url, version);
    }


    /// <summary>
    /// Stops every coroutine on this manager, including load sequences, so onLoadedComplete does
    /// not fire for those sequences.
    /// </summary>
    public static void StopAllLoad()
    {
        instance._StopAllLoad();
    }

    #endregion
}
