/*
 * Builds a game client inside the test engine. It loads the default settings and repoints their
 * addresses at the given server, instantiates the AssetBundlesManager and GameStarter prefabs
 * without the GameStarter component, and creates a GameInstance. LoadBundles and SignIn are
 * separate later steps, and SignIn must run before anything reads Sgi. Until is how all
 * asynchronous work advances, since frames only run when it runs them.
 */
using System;
using System.Diagnostics;
using Assets.Plugins.Async;
using Assets.Scripts.Game;
using Assets.Scripts.Game.Net;
using Assets.Scripts.Game.UI;
using Assets.Scripts.Game.UI.Canvases;
using Assets.Scripts.Game.UI.Common.Canvas;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Tests.Services
{
    // The client as GameStarter joins it: the boot scene (its GameStarter left out, it would read the shipped
    // settings), the settings pointed at the test server, the GameInstance, then bundles and sign-in on demand.
    internal sealed class Client
    {
        public Client(string serverAddress)
        {
            var loader = new GameSettingsLoader().LoadDefault();
            // Settings load asynchronously, so frames are run until the loader completes.
            Until(() => loader.IsCompleted);
            this.Settings = loader.GetResult();
            this.Settings.ServerAddress = serverAddress + "/";
            this.Settings.ServerWebSocketAddress = serverAddress.Replace("http://", "ws://") + "/ws/";
            this.Settings.CDNAddress = serverAddress + "/cdn/";

            var bundles = Resources.Load<GameObject>("AssetBundlesManager");
            EngineLoop.PlaceInScene(bundles);
            UnityEngine.Object.Instantiate(bundles);
            var prefab = Resources.Load<GameObject>("GameStarter");
            // Every UiCanvas in the loaded prefab, inactive ones included, gets a Canvas and a
            // GraphicRaycaster if it lacks them, so UI raycasts from typed clicks can reach it;
            // the prefab itself is changed, so the instance below carries them.
            foreach (var canvas in prefab.GetComponentsInChildren<UiCanvas>(true))
            {
                if (canvas.GetComponent<Canvas>() == null)
                {
                    canvas.gameObject.AddComponent<Canvas>();
                    canvas.gameObject.AddComponent<GraphicRaycaster>();
                }
            }
            EngineLoop.PlaceInScene(prefab);
            var scene = UnityEngine.Object.Instantiate(prefab);
            // DestroyImmediate removes the component before any frame could run its Start or
            // Update.
            UnityEngine.Object.DestroyImmediate(scene.GetComponent<GameStarter>());
            this.Preloader = scene.GetComponentInChildren<UiLoading>(true);
            this.AssetsLoader = scene.GetComponentInChildren<AssetsLoader>(true);
            this.Game = scene.AddComponent<GameInstance>();
            this.Game.Init(this.Settings);
            // The UI manager draws through the camera found in the instantiated scene, inactive
            // children included.
            this.Ui.UiCamera = scene.GetComponentInChildren<Camera>(true);
        }

        public GameSettings Settings { get; private set; }
        public GameInstance Game { get; private set; }
        public UiLoading Preloader { get; private set; }
        public AssetsLoader AssetsLoader { get; private set; }
        public StrategyGameInstance Sgi { get; private set; }

        public UiManager Ui
        {
            get { return this.Game.UiManager; }
        }

        public void LoadBundles()
        {
            this.AssetsLoader.Initialization(this.Settings);
            this.AssetsLoader.LoadBundles(AssetsLoader.bundlesToLoad, this.Preloader);
            // Blocks, running frames, until every startup bundle is loaded or Until times out.
            Until(() => this.AssetsLoader.IsLoadedComplete);
        }

        public void SignIn()
        {
            var auth = new Authorization();
            // The authorize iterator is wrapped in a Coroutine whose completion is polled, and its
            // PlayerApi is handed to a fresh strategy instance.
            var authorize = new Coroutine<PlayerApi>(auth.Authorize(this.Settings));
            Until(() => authorize.IsCompleted);
            this.Sgi = this.Ui.CreateStrategyGameInstance();
            this.Sgi.PlayerApi = auth.PlayerApi;
            // Loading may still be null right after PlayerApi is set, hence the null check before
            // IsCompleted.
            Until(() => this.Sgi.Loading != null && this.Sgi.Loading.IsCompleted);
            // A loading error surfaces as an exception carrying the original error, so the test
            // fails at sign-in.
            if (this.Sgi.Loading.HasErrors)
                throw new InvalidOperationException("Loading failed", this.Sgi.Loading.Error);
        }

        /// <summary>
        /// Checks the condition before each 0.02 s frame, so an already true condition runs no
        /// frame; after 10 seconds of wall-clock time it throws TimeoutException.
        /// </summary>
        public static void Until(Func<bool> done)
        {
            var clock = Stopwatch.StartNew();
            while (!done())
            {
                if (clock.Elapsed > TimeSpan.FromSeconds(10))
                    throw new TimeoutException();
                EngineLoop.RunFrame(0.02f);
            }
        }
    }
}
