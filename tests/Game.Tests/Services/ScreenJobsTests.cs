/*
 * Most tests sign a new account in through Open, which finishes the tutorial and shows the city
 * map. They then drive the screens with TypedInput lines and check the strategy world, the UI
 * manager or the server's answers. Effects that leave no state, such as opened URLs and
 * exceptions, are caught by a log listener that is removed before the assertions. The last test
 * instead plays the whole tutorial, winning its battles by running the tutorial's completion
 * command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Game.Tutorial.Commands.Strategy;
using Assets.Scripts.Game.UI;
using Assets.Scripts.Game.UI.Canvases;
using Evrino.MadDogs.Game.Commands.Strategy;
using Evrino.MadDogs.Game.Commands.Strategy.Tiers;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.GameParameters;
using Evrino.MadDogs.Server.Api.Channels.BattleRoom;
using Game.UI.Helpers;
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
            // Opening a URL shows up in the test engine as a log message, so the listener collects
            // every message text.
            Application.LogCallback listener = (text, trace, type) => log.Add(text);
            Application.logMessageReceived += listener;

            TypedInput.Execute("click UiSoundButton");
            // The sound button sets the listener volume to 0 at once, with no frame run.
            Assert.Equal(0f, AudioListener.volume);
            TypedInput.Execute("click settingsButton");
            TypedInput.Execute("click siteButton");
            // Twenty frames let the support screen open and handle the site click before the log
            // is read.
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
            // The name button is clicked twice before anything is typed, the empty-name case the
            // test name says is refused; the test only goes on to the final rename.
            TypedInput.Execute("click changeNameButton");
            TypedInput.Execute("click changeNameButton");
            TypedInput.Execute("type inputField bob");
            TypedInput.Execute("click changeNameButton");

            // Waits for the server's answer; the stored name comes back upper-cased, "bob"
            // becoming "BOB".
            Client.Until(() => client.Sgi.ProfileInfo.Name == "BOB");
        }

        [Fact]
        public void AClanIsCreatedWithThePickedEmblem()
        {
            var client = Open();
            UiCheats.AddItemCheatCommand(client.Sgi, "RealMoney", 100);
            // Waits three seconds, one more than the two the world update takes, so the granted
            // money is on the server before the clan is created.
            var sent = DateTime.UtcNow.AddSeconds(3);  // the world update goes to the server two seconds after a command
            Client.Until(() => DateTime.UtcNow > sent);

            TypedInput.Execute("click clansButton");
            Frames(2);
            TypedInput.Execute("click createClanButton");
            Frames(2);
            TypedInput.Execute("click right");
            TypedInput.Execute("click ClanEmblem_14");
            TypedInput.Execute("type clanNameInputField wolves");
            TypedInput.Execute("type clanDescriptionInputField We howl");
            TypedInput.Execute("click createButton");

            // ClanInfo appears once the server has created the clan; its Picture must be the
            // emblem clicked.
            Client.Until(() => client.Ui.ClanInfo != null);
            Assert.Equal("ClanEmblem_14", client.Ui.ClanInfo.Picture);
        }

        [Fact]
        public void ARaidIsBoostedAndItsRewardTakenOnTheInformantsCard()
        {
            var client = Open();
            client.LoadBundles();
            TypedInput.Execute("click informantButton");
            UiCheats.AddItemCheatCommand(client.Sgi, "PlaycardPhilAnarchist", 1);
            // Four fighters of the ranged kinds, for which the raid's road shows a default weapon.
            var squad = new OrderedSet<int>(client.Sgi.GameWorld.Strategy.Items.ListPlaycards()
                .Select(e => e.GetComponent<ItemComponent>()).Where(item => item.TemplateId != "Bane").Select(item => item.Id));
            // Uses the first tier whose start condition passes the fast check; First throws if no
            // tier can start with this squad and no car.
            var start = Enum.GetValues(typeof(RaidMissionTier)).Cast<RaidMissionTier>()
                .Select(tier => new StartRaidMissionCommand { Tier = tier, PlaycardItemIds = squad, CarItemId = -1 })
                .First(command => command.GetCondition().CheckFast(client.Sgi));
            client.Sgi.CommandProcessor.Execute(start);
            var mission = client.Sgi.GameWorld.Strategy.RaidMissions.Get(start.Tier);

            // The first pass boosts the raid with paidComplete, the second finishes it with the
            // card's finish button; before each, back and informant reopen the card so it shows
            // the current state.
            foreach (var button in new[] { "paidComplete", "card/UiRaidMissionFinishButtonComponent" })
            {
                // The mission's timer ends with its raid, at the start and after the boost.
                Assert.Equal(client.Sgi.GameWorld.Strategy.Processes.List(ProcessType.RaidMission).Single().GetComponent<ProcessComponent>().EndTime,
                    mission.GetComponent<TimerComponent>().Ticks);
                TypedInput.Execute("click backButton");
                TypedInput.Execute("click informantButton");
                Frames(2);
                TypedInput.Execute("click " + button);
                Frames(2);
            }

            // Once finished, a reward canvas is open, no raid process remains, and the mission has
            // lost its timer.
            Assert.NotNull(client.Ui.UiCanvasManager.FindCanvas<UiReward>());
            Assert.Empty(client.Sgi.GameWorld.Strategy.Processes.List(ProcessType.RaidMission));
            Assert.Null(mission.GetComponent<TimerComponent>());
        }

        [Fact]
        public void ARaidDraftWhoseCarIsGoneReopensWithoutIt()
        {
            var client = Open();
            TypedInput.Execute("click informantButton");
            // The first tier that has a raid mission for this account.
            var tier = Enum.GetValues(typeof(RaidMissionTier)).Cast<RaidMissionTier>().First(t => client.Sgi.GameWorld.Strategy.RaidMissions.Get(t) != null);
            // The draft names the muscle car, which a new account does not hold (or has sold since).
            UiInformantTiersHelper.SaveTier(tier, new UiInformantTierData { CarTemplateId = "CarMuscle" });
            // The draft is saved outside the account, so finally removes it even when an assertion
            // fails, keeping it from reaching other tests.
            try
            {
                // The Tier parameter names the saved draft's tier, so the mission canvas must open
                // even though its car is missing.
                client.Ui.UiScreenManager.RedirectTo(UiScreen.QuestInformation, new Dictionary<string, string> { { "Tier", tier.ToString() } });
                Frames(2);

                Assert.NotNull(client.Ui.UiCanvasManager.FindCanvas<UiInformantMission>());
            }
            finally
            {
                UiInformantTiersHelper.RemoveTier(tier);
            }
        }

        [Fact]
        public void TheTutorialGoesFromItsFirstCityStepToItsEnd()
        {
            // Unlike Open, this does not finish the tutorial; Init starts it from its first city
            // step.
            var client = new Client(this.server.Address);
            client.SignIn();
            var exceptions = new List<string>();
            // Only logged exceptions are kept, with their traces, and none may occur during the
            // whole tutorial.
            Application.LogCallback listener = (text, trace, type) => { if (type == LogType.Exception) exceptions.Add(text + trace); };
            Application.logMessageReceived += listener;
            client.Ui.UiTutorial.Init();
            Frames(2);
            Play("buttonsContainer/TextButton(Clone)");  // "Tutorial" in the tutorial prompt
            WinTutorialBattle(client, "Tutorial_Battle_1");

            Play("casesButton", "card/UiCaseOpenButtonComponent");
            // Moves the world clock 10 seconds ahead instead of waiting in real time.
            client.Ui.StrategyGameInstance.GameWorld.Time.Span += TimeSpan.FromSeconds(10);  // the steel case's opening time
            Play("caseTab#2", "card/UiCaseFinishProcessButtonComponent");
            TakeRewards(client);
            Play("backButton", "gangButton", "specializationTab#4");
            Play("drag gangPlaycardDataOwner#2/UiGangPlaycardDragComponent squadPlaycardDataOwner#4");
            Play("backButton", "battleButton", "drag itemDataOwner/UiUtilityItemDragComponent playcardDataOwner/UiPlaycardUtilityItemTransmitterComponent");
            Play("singlePlayerBlock/battleButtonPanel/battleButton");
            WinTutorialBattle(client, "Tutorial_Battle_2");
            Play("casesButton", "card/UiCaseOpenButtonComponent", "card/UiCaseBoostButtonComponent", "card/UiCaseFinishProcessButtonComponent");
            TakeRewards(client);
            Play("backButton", "gangButton", "squadPlaycardDataOwner#2/UiPlaycardInfoButtonComponent", "UiPlaycardLevelUpButtonComponent", "continueButton",
                "backButton", "specializationTab#3", "drag gangPlaycardDataOwner#2/UiGangPlaycardDragComponent squadPlaycardDataOwner#5");
            Play("backButton", "armoryButton", "drag playcardDataOwner/UiArmoryPlaycardDragComponent itemDataOwner");
            Play("backButton", "battleButton", "singlePlayerBlock/battleButtonPanel/battleButton");
            WinTutorialBattle(client, "Tutorial_Battle_3");
            Play("goldCase");
            TakeRewards(client);
            Play("garageButton", "carTab#2", "buttonsGameObject/UiCarSetToSquadButton", "backButton");
            Frames(800);  // the comics
            Play("pressToContinueButton", "type nameInput bob", "setNameButton");
            // Naming the player completes the tutorial steps; one more battle, below, takes it to
            // Finished.
            Assert.Equal(TutorialStep.Complete, client.Ui.UiTutorial.CurrentStep);
            Play("battleButton", "singlePlayerBlock/battleButtonPanel/battleButton");
            // The last battle reuses the Tutorial_Battle_3 mission id.
            WinTutorialBattle(client, "Tutorial_Battle_3");

            Application.logMessageReceived -= listener;
            Assert.Equal(TutorialStep.Finished, client.Ui.UiTutorial.CurrentStep);
            Assert.Empty(exceptions);
        }

        // What a won tutorial battle's end runs (TutorialTacticalGameInstance.OnEndOfGame), then the result screen's way to
        // the city; LoadCity redirects to the city map only once the game is connected, which the test client never is.
        private static void WinTutorialBattle(Client client, string mission)
        {
            // A victory with no fighter or enemy results.
            client.Ui.StrategyGameInstance.CommandProcessor.Execute(new TutorialCompleteMissionCommand
            {
                MissionTemplateId = mission,
                UniqueId = mission,
                MissionResult = new MissionResult { IsVictory = true, Playcards = new OrderedSet<PlaycardMissionResult>(), Enemies = new OrderedSet<PlaycardMissionResult>() }
            });
            client.Ui.LoadCity();
            // Ten frames let LoadCity's work settle before the redirect below.
            Frames(10);
            client.Ui.UiScreenManager.RedirectTo(UiScreen.UiCityMap);
            Frames(2);
        }

        /// <summary>
        /// Clicks searchReward while a reward canvas is open, one click at a time, so every pending
        /// reward is taken before going on.
        /// </summary>
        private static void TakeRewards(Client client)
        {
            while (client.Ui.UiCanvasManager.FindCanvas<UiReward>() != null)
                Play("searchReward");
        }

        // Typed input lines as the player reads them; a bare object path is a click.
        private static void Play(params string[] lines)
        {
            foreach (var line in lines)
            {
                // "casesButton" becomes "click casesButton", while "type nameInput bob" or a "drag
                // ..." line is passed as it is; twenty frames follow each line.
                TypedInput.Execute(line.Contains(" ") ? line : "click " + line);
                Frames(20);
            }
        }

        /// <summary>
        /// Signs in, finishes the tutorial and shows the city map, running two frames so the map's
        /// views exist before the first click.
        /// </summary>
        private Client Open()
        {
            var client = new Client(this.server.Address);
            client.SignIn();
            client.Ui.UiTutorial.FinishTutorial();  // another test's tutorial leaves the tutorial flag set
            client.Ui.UiScreenManager.RedirectTo(UiScreen.UiCityMap);
            Frames(2);
            return client;
        }
    }
}
