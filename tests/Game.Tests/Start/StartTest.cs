/*
 * Gives every Start test a running server and the client's boot steps. The constructor starts the
 * server, and LoadSettings points the default settings at its current port. Boot then runs the
 * status check, authorization, world loading and UI init in turn. Await and Until block the test
 * thread by running engine frames of 0.02 seconds, throwing after 10 seconds, so promises and
 * coroutines advance without another thread. Dispose destroys the clients first, then resets the
 * engine loop and stops the server.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Assets.Plugins.Async;
using Assets.Scripts.Game;
using Assets.Scripts.Game.UI;
using Assets.Scripts.Game.UI.Common.Canvas;
using Evrino.MadDogs.GameParameters;
using Evrino.MadDogs.Server;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Tests.Start
{
    // A server stand-in on a free 127.0.0.1 port, started the way GameServer.Program starts it, and the client's boot
    // chain in GameStarter's order with the settings pointed at that port.
    public abstract class StartTest : EngineTest, IDisposable
    {
        /// <summary>
        /// Replaced on every StartServer, so after a restart tests must read it again instead of
        /// keeping an earlier reference.
        /// </summary>
        protected GameServer.Server Server;
        private WebApplication app;
        /// <summary>
        /// Changed by every StartServer, and read by LoadSettings when it builds the addresses.
        /// </summary>
        private int port;

        protected StartTest()
        {
            this.StartServer(ServerMode.ProductionOpen);
        }

        protected void StartServer(ServerMode mode)
        {
            // Binding port 0 lets the operating system choose a free loopback port. The probe is
            // stopped at once so the server can bind that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            this.port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            GameServer.Server server;
            this.app = GameServer.Program.Build(new[] { "--port", this.port.ToString(), "--mode", mode.ToString() }, out server);
            this.Server = server;
            var started = this.app;
            // StartAsync runs on the thread pool and is waited on, so the server is listening
            // before the constructor or the test carries on.
            Task.Run(() => started.StartAsync()).Wait();
        }

        protected void StopServer()
        {
            // The field is cleared before stopping, so a second call, such as Dispose after a test
            // already stopped the server, does nothing.
            var running = this.app;
            this.app = null;
            if (running != null)
                Task.Run(async () => { await running.StopAsync(); await running.DisposeAsync(); }).Wait();
        }

        protected GameSettings LoadSettings()
        {
            var settings = Await(new GameSettingsLoader().LoadDefault());
            settings.ServerAddress = "http://127.0.0.1:" + this.port + "/";
            settings.ServerWebSocketAddress = "ws://127.0.0.1:" + this.port + "/ws/";
            return settings;
        }

        // The boot scene as the player builds it, without GameStarter's own start (it would read port 5080).
        protected static GameInstance BootScene(GameSettings settings)
        {
            var gameInstance = StarterObject().AddComponent<GameInstance>();
            gameInstance.Init(settings);
            return gameInstance;
        }

        // The boot scene's GameStarter object as the player places it, its own start left out.
        internal static GameObject StarterObject()
        {
            // The loaded prefab itself is changed before instantiating, so the copy gets the added
            // canvas components and the disabled GameStarter.
            var prefab = Resources.Load<GameObject>("GameStarter");
            foreach (var canvas in prefab.GetComponentsInChildren<UiCanvas>(true))
            {
                // UiCanvas objects that already have a Canvas are left alone. Others get a Canvas
                // and a GraphicRaycaster so their UI can receive raycast clicks.
                if (canvas.GetComponent<Canvas>() != null) continue;
                canvas.gameObject.AddComponent<Canvas>();
                canvas.gameObject.AddComponent<GraphicRaycaster>();
            }
            prefab.GetComponent<GameStarter>().enabled = false;
            EngineLoop.PlaceInScene(prefab);
            return UnityEngine.Object.Instantiate(prefab);
        }

        protected UiManager Boot()
        {
            var settings = this.LoadSettings();
            var ui = BootScene(settings).UiManager;
            // Runs the boot order: server status, then authorization, then the strategy instance,
            // which must receive the authorized player API before its loading is awaited.
            Await(ui.ServerApi.GetServerStatus());
            var auth = new Authorization();
            Await(new Coroutine<Assets.Scripts.Game.Net.PlayerApi>(auth.Authorize(settings)));
            var instance = ui.CreateStrategyGameInstance();
            instance.PlayerApi = auth.PlayerApi;
            // Loading is polled until it exists and is complete. It is then awaited so that a
            // failed load throws here, before InitUI.
            Until(() => instance.Loading != null && instance.Loading.IsCompleted);
            Await(instance.Loading);
            instance.InitUI();
            Frames(2);
            return ui;
        }

        protected static T Await<T>(Promise<T> promise)
        {
            Until(() => promise.IsCompleted);
            return promise.GetResult();
        }

        protected static void Await(Promise promise)
        {
            Until(() => promise.IsCompleted);
            // Errors are unwrapped and rethrown, so a failed promise fails the test at this call.
            if (promise.HasErrors) throw promise.Error.Unwrap();
        }

        protected static void Until(Func<bool> done)
        {
            var clock = Stopwatch.StartNew();
            while (!done())
            {
                // The limit is wall-clock time, so a slow machine runs fewer 0.02-second frames
                // before the TimeoutException.
                if (clock.Elapsed > TimeSpan.FromSeconds(10)) throw new TimeoutException();
                EngineLoop.RunFrame(0.02f);
            }
        }

        // The client goes first, in a frame, so what its OnDestroy starts is taken down with the scene.
        public new void Dispose()
        {
            foreach (var client in UnityEngine.Object.FindObjectsOfType<GameInstance>())
                UnityEngine.Object.Destroy(client.gameObject);
            Frames(1);
            // The engine loop is reset before the server stops, and base.Dispose runs last.
            EngineLoop.Reset();
            this.StopServer();
            base.Dispose();
        }
    }
}
