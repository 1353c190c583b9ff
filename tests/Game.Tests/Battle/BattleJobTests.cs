/*
 * Drives whole games against the shared ServerHost. Two players queue for a casual match, accept
 * it, load one battle, pass a move and a turn, and end it by surrender. A third test plays the
 * first tutorial battle against its AI. StartPvp calls Join for each player, then subscribes its
 * Recorder to the matchmaker and searches; the Recorder keeps every event and, through React,
 * answers the ones a screen would. WaitFor runs frames until a condition holds, because the server
 * replies on other threads. The order is fixed: subscribe before searching, wait for both battles
 * to load before SetReady, and wait for the start before any command.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Assets.Scripts.Game;
using Assets.Scripts.Game.Net;
using Assets.Scripts.Game.Tutorial;
using Assets.Scripts.Game.UI;
using Assets.Scripts.Game.UI.Canvases;
using Assets.Scripts.Game.UI.Common.Buttons.BuyButton;
using Assets.Scripts.Game.UI.Helpers;
using Evrino.MadDogs;
using Evrino.MadDogs.Game.Commands.Strategy.Missions;
using Evrino.MadDogs.Game.Commands.Tactical;
using Evrino.MadDogs.Game.Components.Tactical;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.Game.Helpers.Strategy;
using Evrino.MadDogs.Game.Helpers.Tactical;
using Evrino.MadDogs.GameParameters;
using Evrino.MadDogs.Server.Api.Channels.BattleRoom;
using Evrino.MadDogs.Server.Api.Channels.Matchmaker;
using Evrino.MadDogs.Server.Api.Channels.PlayerRoom;
using UnityEngine;
using Xunit;

namespace Game.Tests.Battle
{
    // Players on the server stand-in, each a StrategyGameInstance as the game creates it. Where a screen
    // would act, the test does what it does: accept a found match with the squad and car (UiMatchmaker),
    // look for the started mission (UiManager) and say ready once the battle is loaded (UiBattleLoadScreen).
    public class BattleJobTests : EngineTest, IClassFixture<ServerHost>
    {
        /// <summary>
        /// xUnit builds this fixture once for the class and passes the same instance to every test.
        /// </summary>
        private readonly ServerHost server;

        public BattleJobTests(ServerHost server)
        {
            this.server = server;
        }

        [Fact]
        public void TwoSearchingPlayersAreMatchedAndJoinOneBattle()
        {
            var sides = this.StartPvp();

            foreach (var side in sides)
            {
                // Queued is dropped and repeats collapse, so each side must have seen a found
                // match and then battle creation, in that order.
                var statuses = side.Events.OfType<MatchmakerStatusEvent>().Select(e => e.Status).Where(s => s != MatchmakingStatus.Queued).Distinct();
                Assert.Equal(new[] { MatchmakingStatus.MatchFoundWaitingForAccept, MatchmakingStatus.BattleCreatingStarted }, statuses);
                var tactical = side.Battle.GameWorld.Tactical;
                var fighters = tactical.Playcards.List(side.Battle.PlayerTeam).Select(e => tactical.Playcards.GetPlaycard(e).TemplateId);
                // Both lists are sorted, so only which fighters appear matters, not their order.
                Assert.Equal(UiPlaycardsHelper.GetSquadPlaycardsTemplatesIds(side.Strategy.GameWorld).OrderBy(id => id), fighters.OrderBy(id => id));
                Assert.NotEmpty(side.Battle.GetAllAssetsInBattle());
            }
            // Every side reports the same battle room id, so both players are in one battle.
            Assert.Equal(1, sides.SelectMany(s => s.Events.OfType<MatchmakerBattleIsCreatedEvent>()).Select(e => e.BattleRoomId).Distinct().Count());
            Assert.Equal(new[] { TeamId.Team1, TeamId.Team2 }, sides.Select(s => s.Battle.PlayerTeam).OrderBy(t => t));
        }

        [Fact]
        public void TurnsReachTheOpponentAndSurrenderCompletesTheMissionForBoth()
        {
            var sides = this.StartPvp();
            // Single throws unless exactly one side sees its own team holding the turn.
            var first = sides.Single(s => TacticalCommand.Check.TeamHasTurn(s.Battle, s.Battle.PlayerTeam) == true);
            var second = sides.Single(s => s != first);
            // Scores are read before the battle so the change after the surrender can be checked.
            int winnerScore = first.Strategy.GameWorld.Strategy.Player.Score, loserScore = second.Strategy.GameWorld.Strategy.Player.Score;
            var fighter = EntityInfo.Create(first.Battle.GameWorld.Tactical.Playcards.GetCurrent());
            var target = OneStepFrom(first.Battle, fighter);

            first.Battle.CommandProcessor.Execute(new MoveCommand { StuffOrPlaycardId = fighter.Id, Position = target });
            // The position is read from the second player's world, so it matches only once the
            // move has gone through the server.
            this.WaitFor(() => EntityInfo.Create(second.Battle.GameWorld.Tactical.Playcards.Get(fighter.Id)).Position.ToPoint() == target, "the move reaches the opponent");
            first.Battle.CommandProcessor.Execute(new EndTurnCommand { Team = first.Battle.PlayerTeam });
            this.WaitFor(() => TacticalCommand.Check.TeamHasTurn(second.Battle, second.Battle.PlayerTeam) == true, "the turn passes to the opponent");
            second.Battle.CommandProcessor.Execute(new SurrenderCommand { Team = second.Battle.PlayerTeam });
            this.WaitFor(() => sides.All(s => s.Events.OfType<MissionCompletedEvent>().Any()), "both missions are completed");

            Assert.True(first.Events.OfType<MissionCompletedEvent>().Single().IsVictory);
            Assert.False(second.Events.OfType<MissionCompletedEvent>().Single().IsVictory);
            Assert.All(sides, s => Assert.Empty(s.Strategy.GameWorld.Strategy.Missions.List(MissionsFilter.IsStarted)));
            Assert.True(first.Strategy.GameWorld.Strategy.Player.Score > winnerScore);
            Assert.True(second.Strategy.GameWorld.Strategy.Player.Score < loserScore);
            // The winner's battle world also marks the opponent's team as defeated.
            Assert.True(TeamsFilter.IsDefeated(first.Battle.GameWorld.Tactical.Teams.Get(second.Battle.PlayerTeam)));
        }

        [Fact]
        public void TutorialBattleOneIsPlayedAgainstItsAiAndEndsOnSurrender()
        {
            UnityEngine.Object.Instantiate(Resources.Load<GameObject>("AssetBundlesManager"));
            UnityEngine.Object.Instantiate(Resources.Load<GameObject>("UiConnectionIndicator")).AddComponent<Canvas>();
            var game = new GameObject("GameStarter").AddComponent<GameInstance>();
            game.Init(this.server.Settings);
            var strategy = game.UiManager.CreateStrategyGameInstance();
            this.WaitFor(() => strategy.Loading != null && strategy.Loading.IsCompleted, "the player is loaded");
            strategy.InitUI();
            // The tutorial either starts at once or first shows a confirm prompt; the wait accepts
            // either.
            this.WaitFor(() => game.GetComponent<TutorialTacticalGameInstance>() != null || game.UiManager.UiCanvasManager.FindCanvas<UiConfirm>() != null, "the tutorial begins");
            var skipPrompt = game.UiManager.UiCanvasManager.FindCanvas<UiConfirm>();
            // The true argument includes inactive children, so the button is found even when
            // hidden.
            if (skipPrompt != null) skipPrompt.GetComponentsInChildren<UiButtonComponent>(true).First(b => b.Text == "Tutorial").OnClick.Invoke();
            var tutorial = game.GetComponent<TutorialTacticalGameInstance>();
            this.WaitFor(() => tutorial.Loading.IsCompleted, "the tutorial battle is loaded");
            // These recorders have no React; they only log the tutorial battle's events and the
            // tutorial strategy's events.
            var battle = new Recorder();
            var missions = new Recorder();
            tutorial.EventQueue.Subscribe("test", battle);
            game.UiManager.TutorialStrategyGameInstance.EventQueue.Subscribe("test", missions);
            var tactical = tutorial.GameWorld.Tactical;
            Func<TeamId, IEnumerable<string>> squad = team => tactical.Playcards.List(team).Select(e => tactical.Playcards.GetPlaycard(e).TemplateId).OrderBy(id => id);

            Assert.Equal("Tutorial_Battle_1", tutorial.MissionId);
            Assert.Equal(new[] { "Alf", "Barger" }, squad(TeamId.Team1));
            Assert.Equal(new[] { "TutorBola", "TutorFudoHarada" }, squad(TeamId.Team2));
            // Unlike the squad lists, this order is kept as the data gives it.
            Assert.Equal(new[] { "Barger", "Alf" }, tutorial.Opponents.Single().PlaycardTemplateIds);
            var barger = EntityInfo.Create(tactical.Playcards.GetCurrent());
            Assert.Equal("Barger", barger.Playcard.TemplateId);

            tutorial.CommandProcessor.Execute(new MoveCommand { StuffOrPlaycardId = barger.Id, Position = OneStepFrom(tutorial, barger) });
            // Ending Team1's turn hands the turn to the tutorial AI; its current fighter is taken
            // right after.
            tutorial.CommandProcessor.Execute(new EndTurnCommand { Team = TeamId.Team1 });
            var enemy = EntityInfo.Create(tactical.Playcards.GetCurrent());
            // Ten frames let the AI act: it spends action points, and the turn passes on to Alf.
            Frames(10);

            Assert.Equal(TeamId.Team2, enemy.Team.Id);
            Assert.True(enemy.Activity.ActionPoints < enemy.Activity.MaxActionPoints);
            Assert.Equal("Alf", tactical.Playcards.GetPlaycard(tactical.Playcards.GetCurrent()).TemplateId);

            tutorial.CommandProcessor.Execute(new SurrenderCommand { Team = tutorial.PlayerTeam });
            Frames(10);

            // After the surrender Team2 wins by Defeat, and the tutorial mission ends as a loss.
            var resolution = battle.Events.OfType<BattleResolutionEvent>().Single();
            Assert.Equal(TeamId.Team2, resolution.WinningTeam);
            Assert.Equal(MissionVictoryType.Defeat, resolution.VictoryType);
            Assert.False(missions.Events.OfType<MissionCompletedEvent>().Single().IsVictory);
            Assert.Equal(TutorialStep.Battle1, game.UiManager.UiTutorial.CurrentStep);
        }

        /// <summary>
        /// Takes the cells within one step of the fighter and returns the first that is not its own
        /// cell; First throws if there is none.
        /// </summary>
        private static Point OneStepFrom(TacticalGameInstance battle, EntityInfo fighter)
        {
            var position = fighter.Position.ToPoint();
            return battle.GameWorld.Tactical.Grid.GetMoveGraph().GetMovementRange(position, 1).First(p => p != position);
        }

        /// <summary>
        /// Returns the two recorders in join order, not by team; the tests find the side with the
        /// turn themselves.
        /// </summary>
        private Recorder[] StartPvp()
        {
            var sides = new[] { this.Join("first"), this.Join("second") };
            foreach (var side in sides)
            {
                // The recorder subscribes before FindGame, so it sees the found-match status and
                // accepts it through React.
                side.Strategy.Matchmaker.EventQueue.Subscribe("test", side);
                side.Strategy.Matchmaker.FindGame(MatchType.Casual);
            }
            this.WaitFor(() => sides.All(s => s.Battle != null && s.Battle.Loading.IsCompleted), "both players join the battle");
            foreach (var side in sides)
                side.Strategy.Matchmaker.SetReady(true);
            this.WaitFor(() => sides.All(s => TacticalCommand.Check.GameIsStarted(s.Battle) == true), "the battle starts");
            return sides;
        }

        // Each player signs up as a new account, as on a device of its own, on the GameStarter object as the player builds it.
        private Recorder Join(string name)
        {
            var strategy = Start.StartTest.StarterObject().AddComponent<StrategyGameInstance>();
            strategy.GameSettings = this.server.Settings;
            strategy.ServerApi = new ServerApi(this.server.Settings);
            var side = new Recorder { Strategy = strategy };
            // React accepts a found match with the player's squad playcards and car, and on a
            // StartMissionCommand update looks for the started mission.
            side.React = e =>
            {
                var status = e as MatchmakerStatusEvent;
                if (status != null && status.Status == MatchmakingStatus.MatchFoundWaitingForAccept)
                    strategy.Matchmaker.AcceptMatchRequest(true, UiPlaycardsHelper.GetSquadPlaycardsIds(strategy.GameWorld), UiCarsHelper.GetSquadCarItemId(strategy.GameWorld));
                var update = e as GameWorldUpdateEvent;
                if (update != null && update.Command is StartMissionCommand) strategy.LookForStartedMissions();
            };
            strategy.EventQueue.Subscribe("test", side);
            // Loading is null until the instance begins to load, so it is checked first.
            this.WaitFor(() => strategy.Loading != null && strategy.Loading.IsCompleted, name + " is loaded");
            Assert.False(strategy.Loading.HasErrors);
            // The account id stored for this player is removed once it has loaded, so the next
            // Join finds none and signs up again.
            PlayerPrefs.DeleteKey(StrategyGameInstance.ACCOUNT_ID_PREFS_KEY);
            return side;
        }

        // The server answers on its own threads; frames pass until it has.
        private void WaitFor(Func<bool> done, string what)
        {
            // Each pass runs one frame and sleeps a millisecond to give the server threads time;
            // the loop stops after 15 seconds.
            var clock = Stopwatch.StartNew();
            while (!done() && clock.Elapsed < TimeSpan.FromSeconds(15))
            {
                Frames(1);
                Thread.Sleep(1);
            }
            // done is asked once more, so a condition met on the last pass still counts; otherwise
            // the message names what was awaited.
            Assert.True(done(), "Timed out waiting until " + what + ".");
        }

        /// <summary>
        /// Logs every event offered to it, then runs React; it always accepts.
        /// </summary>
        private sealed class Recorder : IEventSubscriber
        {
            public readonly List<IEvent> Events = new List<IEvent>();
            public Action<IEvent> React;
            public StrategyGameInstance Strategy;

            public TacticalGameInstance Battle
            {
                // The battle instance sits on the same object as the strategy one and is null
                // until it is added, which StartPvp waits on.
                get { return this.Strategy.GetComponent<TacticalGameInstance>(); }
            }

            public EventStatus Offer(IEvent eventObject)
            {
                this.Events.Add(eventObject);
                // React runs after logging, so a reaction already finds the event in Events.
                if (this.React != null) this.React(eventObject);
                return EventStatus.Accepted;
            }
        }
    }
}
