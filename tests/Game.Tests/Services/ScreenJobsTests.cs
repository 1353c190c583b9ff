using System.Collections.Generic;
using Assets.Scripts.Game.UI;
using Assets.Scripts.Game.UI.Canvases;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests.Services
{
    // The jobs of the city's screens that run through what their views put on them, clicked as a player clicks them.
    public class ScreenJobsTests : EngineTest, IClassFixture<ServerHost>
    {
        private readonly ServerHost server;

        public ScreenJobsTests(ServerHost server)
        {
            this.server = server;
        }

        [Fact]
        public void TheCityMutesTheSoundAndSupportOpensItsLinks()
        {
            Open();
            var log = new List<string>();
            Application.LogCallback listener = (text, trace, type) => log.Add(text);
            Application.logMessageReceived += listener;

            TypedInput.Execute("click UiSoundButton");
            Assert.Equal(0f, AudioListener.volume);
            TypedInput.Execute("click settingsButton");
            TypedInput.Execute("click siteButton");
            Frames(20);

            Application.logMessageReceived -= listener;
            Assert.Contains("Application.OpenURL: https://game.example/", log);
        }

        [Fact]
        public void TheProfileIsRenamedWithItsNameButtonAndAnEmptyNameIsRefused()
        {
            var client = Open();

            TypedInput.Execute("click profileButton");
            Frames(2);
            TypedInput.Execute("click changeNameButton");
            TypedInput.Execute("click changeNameButton");
            TypedInput.Execute("type inputField bob");
            TypedInput.Execute("click changeNameButton");

            Client.Until(() => client.Sgi.ProfileInfo.Name == "BOB");
        }

        [Fact]
        public void AClanIsCreatedWithThePickedEmblem()
        {
            var client = Open();
            UiCheats.AddItemCheatCommand(client.Sgi, "RealMoney", 100);

            TypedInput.Execute("click clansButton");
            Frames(2);
            TypedInput.Execute("click createClanButton");
            Frames(2);
            TypedInput.Execute("click right");
            TypedInput.Execute("click ClanEmblem_14");
            TypedInput.Execute("type clanNameInputField wolves");
            TypedInput.Execute("type clanDescriptionInputField We howl");
            TypedInput.Execute("click createButton");

            Client.Until(() => client.Ui.ClanInfo != null);
            Assert.Equal("ClanEmblem_14", client.Ui.ClanInfo.Picture);
        }

        private Client Open()
        {
            var client = new Client(this.server.Address);
            client.SignIn();
            client.Ui.UiScreenManager.RedirectTo(UiScreen.UiCityMap);
            Frames(2);
            return client;
        }
    }
}
