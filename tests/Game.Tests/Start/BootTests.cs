/*
 * Runs the client's boot chain from StartTest against the running server and checks what it leaves
 * behind. That covers the account id on the game instance and in PlayerPrefs, and the loaded
 * world. It also covers the maintenance window when the server is closed, and the account reuse or
 * replacement across a relaunch. Relaunch carries only PlayerPrefs.txt into a new data folder and
 * restarts the engine loop, so a sign-in after it works only from what the earlier run wrote to
 * disk.
 */
using System.IO;
using System.Linq;
using Assets.Plugins.Async;
using Assets.Scripts.Game.Account;
using Assets.Scripts.Game.Net;
using Assets.Scripts.Game.UI.Helpers;
using Evrino.MadDogs.Game.Helpers.Strategy;
using Evrino.MadDogs.Server;
using UnityEngine;
using Xunit;

namespace Game.Tests.Start
{
    // Boot, sign in and load; a closed server stops the load before sign-in; the daily case starts on connect.
    public class BootTests : StartTest
    {
        [Fact]
        public void BootSignsInLoadsTheServersWorldAndStartsTheGame()
        {
            var ui = Boot();

            var instance = ui.RealStrategyGameInstance;
            // Single also asserts that the boot created exactly one account on the server.
            var account = this.Server.Accounts.All.Single();
            Assert.Equal(account.Id, instance.AccountId);
            Assert.Equal(account.Id, PlayerPrefs.GetString("AccountId"));
            Assert.Equal(account.Id, instance.GameWorld.Id);
            Assert.Equal(account.Name, instance.ProfileInfo.Name);
            Assert.NotNull(instance.Matchmaker);
            Assert.Equal(GameState.Connected, ui.GameState);
        }

        [Fact]
        public void TheDailyCaseStartsOpeningOnConnect()
        {
            var instance = Boot().RealStrategyGameInstance;

            // The client's world has the daily case process right after boot. The server's copy is
            // polled because it may lag behind.
            Assert.NotNull(instance.GameWorld.Strategy.Processes.GetDailyCaseProcess());
            var serverWorld = this.Server.PlayerRooms.GetWorld(this.Server.Accounts.All.Single());
            Until(() => serverWorld.Read(w => w.Strategy.Processes.GetDailyCaseProcess() != null));
        }

        [Fact]
        public void ClosedServerStopsTheLoadBeforeSignInAndShowsMaintenance()
        {
            // StartServer picks a new port, and LoadSettings reads the current one, so this boot
            // goes to the closed server.
            this.StopServer();
            this.StartServer(ServerMode.ProductionClosed);
            var ui = BootScene(this.LoadSettings()).UiManager;
            // The window is hidden first, so finding it active afterwards shows that the failed
            // load opened it.
            MaintenanceWindow(ui).SetActive(false);

            var instance = ui.CreateStrategyGameInstance();
            // Loading is checked for null before IsCompleted because it may not be set yet. The
            // two frames after that let the UI react to the result.
            Until(() => instance.Loading != null && instance.Loading.IsCompleted);
            Frames(2);

            // An empty account list shows that the load stopped before any sign-in reached the
            // server.
            Assert.Empty(this.Server.Accounts.All);
            Assert.True(MaintenanceWindow(ui).activeSelf);
            Assert.NotEqual(GameState.Connected, ui.GameState);
        }

        [Fact]
        public void StoredAccountIsSignedInAgainAfterRelaunch()
        {
            var first = this.SignIn();
            this.Relaunch();

            var second = this.SignIn();

            Assert.Equal(first, second);
            Assert.Single(this.Server.Accounts.All);
        }

        [Fact]
        public void AccountTheServerForgotIsReplacedByANewOne()
        {
            var first = this.SignIn();
            // The restart builds a new GameServer.Server that does not know the first account,
            // while the relaunched client still holds that id in PlayerPrefs.
            this.StopServer();
            this.StartServer(ServerMode.ProductionOpen);
            this.Relaunch();

            var second = this.SignIn();

            Assert.NotEqual(first, second);
            Assert.Equal(second, this.Server.Accounts.All.Single().Id);
            Assert.Equal(second, PlayerPrefs.GetString("AccountId"));
            AccountInfo saved;
            // The replacement account's info is also saved locally under the new id.
            Assert.True(AccountInfo.TryLoad(second, out saved));
        }

        /// <summary>
        /// Authorizes with the current settings, waits for the player API and returns its account
        /// id. The using block disposes of the API before returning.
        /// </summary>
        private string SignIn()
        {
            var auth = new Authorization();
            using (var playerApi = Await(new Coroutine<PlayerApi>(auth.Authorize(this.LoadSettings()))))
                return playerApi.AccountId;
        }

        // A new start of the program: a fresh engine that reads PlayerPrefs back from what the last run wrote to disk.
        private void Relaunch()
        {
            // Every relaunch gets a new folder under DataDir, named after the number of folders
            // already there. With no subfolders yet the name is relaunch0, and the next one is
            // relaunch1.
            var next = Path.Combine(this.DataDir, "relaunch" + Directory.GetDirectories(this.DataDir).Length);
            Directory.CreateDirectory(next);
            // The environment variable is switched to the new folder before the engine loop is
            // reset and initialized, so the fresh engine reads the copied PlayerPrefs.
            File.Copy(Path.Combine(System.Environment.GetEnvironmentVariable("UNITY_DATA_DIR"), "PlayerPrefs.txt"), Path.Combine(next, "PlayerPrefs.txt"));
            System.Environment.SetEnvironmentVariable("UNITY_DATA_DIR", next);
            EngineLoop.Reset();
            EngineLoop.Initialize();
        }

        // Hidden in the scene until the indicator shows it.
        private static GameObject MaintenanceWindow(Assets.Scripts.Game.UI.UiManager ui)
        {
            // The search includes inactive children because the window starts hidden. First throws
            // if no child is named maintenanceWindow.
            return ui.UiCanvasManager.UiConnectionIndicator.GetComponentsInChildren<Transform>(true).First(t => t.name == "maintenanceWindow").gameObject;
        }
    }
}
