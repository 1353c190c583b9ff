/*
 * Tests the tactical rules by playing a local battle. Each test calls Begin, which builds a fresh
 * LocalBattle, initializes the PVE_1 mission, spawns three fighters and starts the game. Commands
 * then go through Run to the battle's CommandProcessor, and results are read from the world's
 * Tactical helpers and from the events of each result. Refused asserts that a command throws
 * InvalidOperationException and leaves the journal's top revision where it was. Shoot makes a shot
 * deterministic by searching for a revision whose random draws give the wanted roll, then passing
 * it to Run. Info and Id look fighters up on the current world, so they only work after Begin.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Game;
using Assets.Scripts.Game.Commands;
using Assets.Scripts.Game.Tutorial;
using Assets.Scripts.Game.Tutorial.Commands.Tactical;
using Evrino.MadDogs.Artemis;
using Evrino.MadDogs.Game;
using Evrino.MadDogs.Game.Ai;
using Evrino.MadDogs.Game.Commands;
using Evrino.MadDogs.Game.Commands.Tactical;
using Evrino.MadDogs.Game.Components.Tactical;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.Game.Helpers.Tactical;
using Evrino.MadDogs.GameParameters;
using Evrino.MadDogs.Server.Api.Channels.BattleRoom;
using UnityEngine;
using Xunit;

namespace Game.Tests.Battle
{
    // The tactical rules on a local battle world that the client's own TacticalGameInstance serves and
    // its CommandProcessor runs. PVE_1: Barger (Team1) at (7,2), TutorBola (Team2) at (7,9), Alf (Team1)
    // at (4,2); turn order Barger, TutorBola, Alf; the capture zone is (5..6, 5..6).
    public class TacticalRulesTests : EngineTest
    {
        /// <summary>
        /// Replaced by every Begin call, so each test, and each pass of a loop that calls Begin,
        /// starts from a new world. It is null before the first Begin.
        /// </summary>
        private LocalBattle battle;

        /// <summary>
        /// Read through the current battle on each use, so it reflects the state after the last
        /// command and after any new Begin.
        /// </summary>
        private TacticalHelpers Tactical
        {
            get { return this.battle.GameWorld.Tactical; }
        }

        [Fact]
        public void MoveSpendsActionPointsAndRefusesWhatTheRulesForbid()
        {
            this.Begin();
            var before = this.Info("Barger").Position.ToPoint();

            // TutorBola belongs to Team2, while Begin gives Team1 the first turn.
            this.Refused(new MoveCommand { StuffOrPlaycardId = this.Id("TutorBola"), Position = new Point(7, 8) });
            this.Refused(new MoveCommand { StuffOrPlaycardId = this.Id("Barger"), Position = new Point(2, 10) });
            this.Refused(new MoveCommand { StuffOrPlaycardId = this.Id("Barger"), Position = new Point(3, 4) });
            this.Run(new MoveCommand { StuffOrPlaycardId = this.Id("Barger"), Position = new Point(7, 6) });

            var barger = this.Info("Barger");
            Assert.Equal(new Point(7, 6), barger.Position);
            Assert.Equal(2, barger.Activity.ActionPoints);
            // Grid occupancy follows the move: the cell Barger left is free, and the new cell is
            // taken.
            Assert.True(this.Tactical.Grid.IsFree(before));
            Assert.False(this.Tactical.Grid.IsFree(new Point(7, 6)));
            this.Refused(new MoveCommand { StuffOrPlaycardId = this.Id("Barger"), Position = new Point(7, 3) });
        }

        [Fact]
        public void AttackNeedsRangeAnEnemyAndActionPoints()
        {
            this.Begin();

            // The first shot is from (7,2) at (7,9), seven rows away. The second targets Alf, a
            // teammate. Once Barger stands at (7,6), the same shot as the first is accepted.
            this.Refused(this.Attack("Barger", "TutorBola"));
            this.Refused(this.Attack("Barger", "Alf"));
            this.Run(new MoveCommand { StuffOrPlaycardId = this.Id("Barger"), Position = new Point(7, 6) });
            this.Run(this.Attack("Barger", "TutorBola"));

            // The shot spent the 2 points the move left, so the repeat below is refused for lack
            // of action points.
            Assert.Equal(0, this.Info("Barger").Activity.ActionPoints);
            Assert.Equal(1, this.Info("Barger").RangedWeapon.AttacksCount);
            this.Refused(this.Attack("Barger", "TutorBola"));
        }

        [Fact]
        public void ShotRollDecidesMissHitCriticalAndDeath()
        {
            // Begin runs on every pass, so each outcome is tried on its own fresh world. The
            // asserts after the loop see the world of the last pass, "critical".
            foreach (var outcome in new[] { "miss", "hit", "critical" })
            {
                this.Begin();
                this.Run(new MoveCommand { StuffOrPlaycardId = this.Id("Barger"), Position = new Point(7, 6) });
                var bola = this.Info("TutorBola");
                var shots = this.Info("Barger").WeaponMagazine.ShotsLeft;
                var damage = this.Info("Barger").RangedWeapon.Damage;

                // The outcome maps to Shoot's flags: "miss" gives hit false; "hit" gives hit true
                // and critical false; "critical" gives both true.
                var events = this.Shoot("Barger", "TutorBola", outcome != "miss", outcome == "critical").Context.Events;

                Assert.Equal(shots - 1, this.Info("Barger").WeaponMagazine.ShotsLeft);
                Assert.Equal(outcome == "miss", events.Any(e => e is ShotMissTargetEvent));
                Assert.Equal(outcome == "critical", events.Any(e => e is ShotCriticalStrikeTargetEvent));
                // A critical strike kills TutorBola outright, while a plain hit only takes off the
                // weapon's damage.
                Assert.Equal(outcome == "critical", events.Any(e => e is EntityHasDiedEvent));
                Assert.Equal(outcome == "critical", bola.IsDead);
                if (outcome == "hit") Assert.Equal(bola.Health.MaxHitPoints - damage, bola.Health.HitPoints);
                if (outcome == "miss") Assert.Equal(bola.Health.MaxHitPoints, bola.Health.HitPoints);
            }

            // In the "critical" world TutorBola is dead, so its cell is free. Ending Team1's turn
            // then skips TutorBola and passes straight to Alf.
            Assert.True(this.Tactical.Grid.IsFree(this.Info("TutorBola").Position));
            this.Run(new EndTurnCommand { Team = TeamId.Team1 });
            Assert.Equal(this.Id("Alf"), this.Tactical.Playcards.GetCurrent().Id);
        }

        [Fact]
        public void EndOfTurnPassesTheTurnAndStartsANewRound()
        {
            this.Begin();
            this.Run(new MoveCommand { StuffOrPlaycardId = this.Id("Barger"), Position = new Point(7, 4) });

            // Team2 may not end a turn that belongs to Team1.
            this.Refused(new EndTurnCommand { Team = TeamId.Team2 });
            var end = this.Run(new EndTurnCommand { Team = TeamId.Team1 }).Context.Events.OfType<EndOfTurnEvent>().Single();

            Assert.Equal(TeamId.Team2, end.NextTeam);
            Assert.Equal(this.Id("TutorBola"), this.Tactical.Playcards.GetCurrent().Id);
            Assert.True(TeamsFilter.HasTurn(this.Tactical.Teams.Get(TeamId.Team2)));
            // On Team2's turn, a Team1 fighter may not move.
            this.Refused(new MoveCommand { StuffOrPlaycardId = this.Id("Barger"), Position = new Point(7, 5) });

            this.Run(new EndTurnCommand { Team = TeamId.Team2 });
            Assert.Equal(this.Id("Alf"), this.Tactical.Playcards.GetCurrent().Id);
            // Alf is the last in the turn order, so the round only advances when Alf's turn ends.
            Assert.Equal(1, this.Tactical.Grid.GetMission().Round);
            this.Run(new EndTurnCommand { Team = TeamId.Team1 });

            var barger = this.Info("Barger");
            // Wrapping back to Barger opens round 2 and refills Barger's action points to the
            // maximum.
            Assert.Equal(2, this.Tactical.Grid.GetMission().Round);
            Assert.Equal(barger.Id, this.Tactical.Playcards.GetCurrent().Id);
            Assert.Equal(barger.Activity.MaxActionPoints, barger.Activity.ActionPoints);
        }

        [Fact]
        public void SurrenderDefeatsTheTeamOnceAndItsFightersLoseTheirTurns()
        {
            this.Begin();

            this.Run(new SurrenderCommand { Team = TeamId.Team2, Reason = SurrenderReason.Player });

            Assert.True(TeamsFilter.IsDefeated(this.Tactical.Teams.Get(TeamId.Team2)));
            Assert.False(TeamsFilter.IsDefeated(this.Tactical.Teams.Get(TeamId.Team1)));
            // A team that has already surrendered cannot surrender again.
            this.Refused(new SurrenderCommand { Team = TeamId.Team2 });
            this.Run(new EndTurnCommand { Team = TeamId.Team1 });
            // The defeated team's fighter is skipped, so Barger's end of turn hands over to Alf.
            Assert.Equal(this.Id("Alf"), this.Tactical.Playcards.GetCurrent().Id);
        }

        [Fact]
        public void HoldingTheCaptureZoneCountsDownToVictory()
        {
            this.Begin();
            // (6,5) lies inside the capture zone, so Barger holds it at the end of each of
            // Barger's turns.
            this.Run(new MoveCommand { StuffOrPlaycardId = this.Id("Barger"), Position = new Point(6, 5) });

            var counters = new int[3];
            // Each pass ends the turns of Barger, TutorBola and Alf, so every pass begins on
            // Barger's turn. The counter is read from Barger's end of turn only.
            for (var round = 0; round < 3; round++)
            {
                // Victory is attempted while the last counter is 3, and again while it is 2. Both
                // attempts are refused; the attempt after the loop, once the counter has reached
                // 1, succeeds.
                if (round > 0) this.Refused(new CaptureVictoryCommand { Team = TeamId.Team1 });
                var events = this.Run(new EndTurnCommand { Team = TeamId.Team1 }).Context.Events;
                counters[round] = events.OfType<PlaycardCaptureCounterChangedEvent>().Single().Counter;
                this.Run(new EndTurnCommand { Team = TeamId.Team2 });
                this.Run(new EndTurnCommand { Team = TeamId.Team1 });
            }
            this.Run(new CaptureVictoryCommand { Team = TeamId.Team1 });

            Assert.Equal(new[] { 3, 2, 1 }, counters);
            Assert.True(TeamsFilter.IsDefeated(this.Tactical.Teams.Get(TeamId.Team2)));
            Assert.False(TeamsFilter.IsDefeated(this.Tactical.Teams.Get(TeamId.Team1)));
        }

        [Fact]
        public void EventWrapperMapsTheEventsOfATurnForTheView()
        {
            this.Begin();
            var barger = this.Id("Barger").ToString();
            var bola = this.Id("TutorBola").ToString();

            var move = this.Run(new MoveCommand { StuffOrPlaycardId = this.Id("Barger"), Position = new Point(7, 6) }).Context.Events;
            var shot = this.Shoot("Barger", "TutorBola", true, false).Context.Events;
            var endOfTurn = this.Run(new EndTurnCommand { Team = TeamId.Team1 }).Context.Events.OfType<EndOfTurnEvent>().Single();

            // With both link arguments null, the move event's link is the mover's own id.
            var moved = EventWrapper.Create(move.OfType<EntityHasMovedEvent>().Single(), null, null, 1);
            Assert.Equal(barger, moved.sourceId);
            Assert.Equal(barger, moved.linkId);
            // A hit carries shooter and target. With a null second argument, its link is taken
            // from the third argument.
            var hit = EventWrapper.Create(shot.OfType<ShotHitTargetEvent>().Single(), null, "previous", 2);
            Assert.Equal(barger, hit.sourceId);
            Assert.Equal(bola, hit.targetId);
            Assert.Equal("previous", hit.linkId);
            // A non-null second argument becomes the link of the ability-use event.
            Assert.Equal("link", EventWrapper.Create(shot.OfType<AbilityIsUsedEvent>().Single(), "link", "previous", 2).linkId);
            Assert.NotNull(EventWrapper.Create(shot.OfType<EntityHitPointsChangedEvent>().Single(), null, null, 2));
            // Create gives null for events the view does not map. That covers
            // AbilityHasBeenUsedEvent here, and an end of turn with TeamId.None below.
            Assert.Null(EventWrapper.Create(shot.OfType<AbilityHasBeenUsedEvent>().Single(), null, null, 2));
            Assert.NotNull(EventWrapper.Create(endOfTurn, null, null, 3));
            Assert.Null(EventWrapper.Create(new EndOfTurnEvent(TeamId.None, 0), null, null, 3));
        }

        [Fact]
        public void TheTutorialStartPlacesTheRuledFightersAndWalksTheOthersToTheirStart()
        {
            var start = new TutorialStartGameCommand();
            // Only Barger and TutorBola get rules; Alf, without one, is placed by the tutorial
            // start itself.
            start.SetRules(new List<TutorialRules>
            {
                new TutorialRules { team = TeamId.Team1, TemplateId = "Barger", Position = new Point(5, 3) },
                new TutorialRules { team = TeamId.Team2, TemplateId = "TutorBola", Position = new Point(6, 8), Order = 1 }
            });
            this.Begin(start);

            Assert.Equal(new Point(5, 3), this.Info("Barger").Position);
            Assert.Equal(new Point(6, 8), this.Info("TutorBola").Position);
            // Alf ends up on (7,2), the cell Barger holds after an ordinary start.
            Assert.Equal(new Point(7, 2), this.Info("Alf").Position);
        }

        private void Begin(Command start = null)
        {
            // A new GameObject per call keeps battles from sharing components.
            this.battle = new GameObject("battle").AddComponent<LocalBattle>();
            this.battle.Begin(ShippedGameData.Value);
            this.Run(new InitializeCommand { MissionTemplateId = "PVE_1", FirstTurnTeam = TeamId.Team1, NpcTeam = TeamId.None, WorldLevel = 1, NumberOfTeams = 2 });
            foreach (var fighter in new[] { "Barger:Team1", "TutorBola:Team2", "Alf:Team1" })
            {
                // For example, "Barger:Team1" splits into template "Barger" and team Team1.
                var team = (TeamId)Enum.Parse(typeof(TeamId), fighter.Split(':')[1]);
                // Each fighter spawns at the spawn point the grid gives for its team. Fighters are
                // spawned in the order Barger, TutorBola, Alf.
                this.Run(new SpawnPlaycardCommand { PlaycardTemplateId = fighter.Split(':')[0], Team = team, Position = this.Tactical.Grid.GetSpawnPoint(team) });
            }
            // Without an argument, the ordinary StartGameCommand starts the game. The tutorial
            // test passes its own command instead.
            this.Run(start ?? new StartGameCommand());
        }

        /// <summary>
        /// toRevision is passed through unchanged. Shoot uses it to choose the revision a shot
        /// executes under.
        /// </summary>
        private ExecutionResult<Command> Run(Command command, string toRevision = null)
        {
            return this.battle.CommandProcessor.Execute(command, null, toRevision);
        }

        private void Refused(Command command)
        {
            // A refused command must throw and also must not add a revision to the journal.
            var revision = this.battle.CommandProcessor.Journal.TopRevision;
            Assert.Throws<InvalidOperationException>(() => this.Run(command));
            Assert.Equal(revision, this.battle.CommandProcessor.Journal.TopRevision);
        }

        private UseTargetedAbilityCommand Attack(string shooter, string target)
        {
            // Every attack in these tests uses the RangedAttack ability against a playcard.
            return new UseTargetedAbilityCommand { StuffOrPlaycardId = this.Id(shooter), AbilityTemplateId = "RangedAttack", TargetStuffOrPlaycardId = this.Id(target) };
        }

        // A roll under 5 % always hits and one of 95 % or more always misses, whatever the distance and cover.
        private ExecutionResult<Command> Shoot(string shooter, string target, bool hit, bool critical)
        {
            // The draws of the next command are predicted from this revision together with the
            // candidate one, which is what GameRandom.FromRevisions is given.
            var from = this.battle.GameWorld.Revision;
            var criticalChance = this.Info(shooter).RangedWeapon.CriticalStrikeChance;
            // Candidates are 32-digit lowercase hex forms of 0, 1, 2 and so on; for example 26
            // gives thirty zeros followed by "1a". First throws InvalidOperationException if none
            // of the 100000 fits.
            var revision = Enumerable.Range(0, 100000).Select(i => i.ToString("x32")).First(r =>
            {
                var random = GameRandom.FromRevisions(from, r);
                var toHit = random.NextDouble();
                // The comparison runs before &&, so a hit needs toHit < 0.05 and a second draw
                // whose comparison with criticalChance matches critical. That second draw is only
                // made when the first roll hits.
                return hit ? toHit < 0.05 && random.NextDouble() < criticalChance == critical : toHit >= 0.95;
            });
            return this.Run(this.Attack(shooter, target), revision);
        }

        private EntityInfo Info(string templateId)
        {
            // This takes the first playcard with that template id. Each template is spawned once,
            // and First throws if the template is absent.
            return EntityInfo.Create(this.Tactical.Playcards.List().First(e => this.Tactical.Playcards.GetPlaycard(e).TemplateId == templateId));
        }

        private int Id(string templateId)
        {
            return this.Info(templateId).Id;
        }

        /// <summary>
        /// Gives the test a battle instance with its own world and processor, run without a server.
        /// </summary>
        private sealed class LocalBattle : TacticalGameInstance
        {
            public void Begin(GameData data)
            {
                this.GameData = data;
                // The starting revision has 32 characters, the same width as the candidates Shoot
                // tries.
                this.GameWorld = new GameWorld(this, new GameWorldInfo { GameWorldId = "local", Revision = new string('0', 32), WorldType = "Tactical", GameDataVersion = data.Version }, new EntityWorld());
                // The processor reads the world's time and revision and reports back through
                // OnCommandExecuted, so the world must be built first.
                this.CommandProcessor = new CommandProcessor(this, this.GameWorld.Time, this.GameWorld.Revision, this.GameWorld.OnCommandExecuted);
            }
        }
    }
}
