/*
 * Runs an offline tutorial battle on top of an already loaded strategy game. StartFakeMission
 * copies data from the strategy instance, builds a local tactical world and command processor,
 * then calls StartMission, which picks the scripted rules for MissionId, spawns the player's
 * playcards, sets up the AI and starts the game. Commands executed through CommandProcessor report
 * back to OnCommandExecuted, which forwards them to the world and schedules follow-up work (AI
 * turns, defeat checks, end-of-game checks) on actionQueue instead of running it inline. Update
 * drains that queue one action per frame. When the game ends, OnEndOfGame sends a MissionResult to
 * the strategy game's command processor, and later command callbacks are ignored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Plugins.Async;
using Assets.Scripts.Game.Commands;
using Assets.Scripts.Game.Events;
using Assets.Scripts.Game.Tutorial.Ai;
using Assets.Scripts.Game.Tutorial.Commands.Strategy;
using Assets.Scripts.Game.Tutorial.Commands.Tactical;
using Assets.Scripts.Game.UI;
using Assets.Scripts.Game.UI.Canvases;
using Assets.Scripts.Game.UI.Helpers;
using Evrino.MadDogs;
using Evrino.MadDogs.Artemis;
using Evrino.MadDogs.Game;
using Evrino.MadDogs.Game.Ai;
using Evrino.MadDogs.Game.Commands;
using Evrino.MadDogs.Game.Commands.Strategy.Missions;
using Evrino.MadDogs.Game.Commands.Tactical;
using Evrino.MadDogs.Game.Components.Tactical;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.Game.Helpers.Strategy;
using Evrino.MadDogs.Game.Helpers.Tactical;
using Evrino.MadDogs.GameParameters;
using Evrino.MadDogs.Server.Api.Channels.BattleRoom;
using OpponentInfo = Evrino.MadDogs.Server.Api.Channels.BattleRoom.OpponentInfo;

namespace Assets.Scripts.Game.Tutorial {
    public sealed class TutorialTacticalGameInstance : TacticalGameInstance {
        private const TeamId _PlayerTeam = TeamId.Team1;
        private const TeamId _EnemyTeam = TeamId.Team2;
        /// <summary>
        /// Copied from the strategy instance in StartFakeMission and used only as the player's
        /// account id in the single Opponents entry.
        /// </summary>
        private string accountId;

        public TutorialTacticalGameInstance() {}
        public override GameWorld GameWorld { get; protected set; }
        public override CommandProcessor CommandProcessor { get; protected set; }

        /// <summary>
        /// FIFO of deferred work filled from OnCommandExecuted and OnStartGame and drained by
        /// Update at one action per frame. Queuing keeps AI turns and end checks from running
        /// inside the callback of the command that triggered them, so they run after that command
        /// has fully finished.
        /// </summary>
        private Queue<UnityEngine.Events.UnityAction> actionQueue = new Queue<UnityEngine.Events.UnityAction>();
        /// <summary>
        /// Must be set before StartFakeMission: it selects the rule list, the AI type, and the
        /// template and unique ids of the completion command. An unknown value gives an empty rule
        /// list, the RandomMove AI and a squad taken from the strategy world.
        /// </summary>
        public string MissionId;

        #region Tutorial_Battle_1

        /// <summary>
        /// Scripted setup for the first battle. In this class only Order, TemplateId and team are
        /// read: the entry with Order 0 decides which team moves first (Barger, Team1, so the
        /// player starts), and the Team1 entries sorted by Order give the spawn order Barger, Alf.
        /// The whole list, including ruleTurn and Position, is handed to TutorialStartGameCommand;
        /// player spawn points here come from GridHelper, not from Position.
        /// </summary>
        private List<TutorialRules> Tutorial_Battle_1_Rule = new List<TutorialRules>()
        {
            new TutorialRules
            {
                Order = 0, TemplateId = "Barger", Position = new Point( 11, 1 ), team = TeamId.Team1, ruleTurn = new List<RuleTurn>()
                {
                    new RuleTurn
                    {
                        turn = 1, actions = new RuleAction[]
                        {
                            new RuleAction{ focusToPointer = true, availableCoords = new Point( 11,7), showHint = true, hintPointerType = typeof(UiTutorialBattle1TurnPointsHintEvent), showGrid = RuleAction.Grid.Movement, action = 0, hintIndex = 0 },
                            new RuleAction{ autoTurn = false,  showHint = true, hintPointerType = typeof(UiTutorialBattle1EndTurnHintEvent), action = 1, hintIndex = 1 }
                        }
                    },
                    new RuleTurn
                    {
                        turn = 2, actions = new RuleAction[]
                        {
                            new RuleAction{ availableCoords = new Point(10,10), showHint = false, action = 0},
                            new RuleAction{ availableCoords = new Point(10,10), showHint = true, hintPoint = new Point(10, 10), action = 1, hintIndex = 5 }
                        }
                    },
                    new RuleTurn
                    {
                        turn = 3, actions = new RuleAction[]
                        {
                            new RuleAction{ availableCoords = new Point(11,10), showHint = false, hintPoint = new Point(10, 10), action = 0},
                            new RuleAction{ availableCoords = new Point(11,10), showHint = true, hintPoint = new Point(10, 10), action = 1, hintIndex = 7 }
                        }
                    }
                }
            },
            new TutorialRules{
                Order = 2, TemplateId = "Alf", Position = new Point( 13, 1 ), team = TeamId.Team1, ruleTurn = new List<RuleTurn>(){
                    new RuleTurn{ turn = 1, actions = new RuleAction[] {
                            new RuleAction{ focusToPointer = true, availableCoords = new Point( 10,10 ), showHint = true, hintPoint = new Point( 10, 10 ), action = 0, hintIndex = 2 },
                            new RuleAction{ autoTurn = false, availableCoords = new Point( 10, 10 ), showHint = true, hintPoint = new Point( 10, 10 ), action = 1, hintIndex = 3 },
                            new RuleAction{ autoTurn = true, showHint = true, hintPointerType = typeof(UiTutorialBattle1EnemyTurnEvent), action = 2, hintIndex = 4 }
                        }
                    },
                    new RuleTurn{ turn = 2, actions = new RuleAction[] {
                            new RuleAction{ showPointer = false, availableCoords = new Point( -1, -1 ), hintPointerType = typeof(UiTutorialUseReloadEvent), showHint = true, hintIndex = 6 },
                            new RuleAction{ availableCoords = new Point( 11, 10 ), action = 1 }
                        }
                    },
                    new RuleTurn{ turn = 3, actions = new RuleAction[] {
                            new RuleAction{ availableCoords = new Point( 10, 10 ), action = 0 },
                            new RuleAction{ availableCoords = new Point( 10,10 ), showHint = true, hintPoint = new Point( 10, 10 ), action = 1, hintIndex = 7 }
                        }
                    },
                    new RuleTurn{ turn = 4, actions = new RuleAction[] {
                            new RuleAction{ availableCoords = new Point( 11, 10 ), action = 0 },
                            new RuleAction{ availableCoords = new Point( 11, 10 ), action = 1 }
                        }
                    }
                }
            },
            new TutorialRules{ Order = 3, TemplateId = "TutorFudoHarada", Position = new Point( 8, 18 ), team = TeamId.Team2 },
            new TutorialRules{ Order = 1, TemplateId = "TutorBola", Position = new Point( 10, 18 ), team = TeamId.Team2 }
        };
        #endregion

        #region Tutorial_Battle_2
        /// <summary>
        /// Second battle: Order 0 is Barger on Team1, so the player moves first; Team1 entries
        /// sorted by Order (0, 2, 4) spawn Barger, Bane, Alf. Only Barger carries per-turn scripted
        /// actions, which TutorialStartGameCommand receives through SetRules.
        /// </summary>
        private List<TutorialRules> Tutorial_Battle_2_Rule = new List<TutorialRules>()
        {
            new TutorialRules
            {
                Order = 0, TemplateId = "Barger", Position = new Point( 9, 1 ), team = TeamId.Team1, ruleTurn = new List<RuleTurn>()
                {
                    new RuleTurn
                    {
                        turn = 1, actions = new RuleAction[]
                        {
                           new RuleAction{ focusToPointer = true, availableCoords = new Point(9,4), action = 0},
                           new RuleAction { hintPointerType = typeof(UiTutorialBattle3EndTurnHintEvent), showHint = true, showPointer = false, availableCoords = new Point( -1, -1 ), action = 1, hintIndex = 0}
                        }
                    },
                    new RuleTurn
                    {
                        turn = 2, actions = new RuleAction[]
                        {
                           new RuleAction { availableCoords = new Point(9,7), action = 0, showHint = true, hintPointerType = typeof(UiTutorialPrepareToUseUtilityItemEvent ), hintIndex = -1 },
                           new RuleAction { showPointer = false, availableCoords = new Point( -1, -1 ), showHint = true, hintPointerType = typeof(UiTutorialUseUtilityItemEvent), action = 1, hintIndex = 1},
                           new RuleAction { showHint = true, availableCoords = new Point(8,11), action = 2, abilityId = "ItemGrenadeF1", hintIndex = 2 },
                           new RuleAction { unlockUI = true }
                        }
                    }
                }
            },
            new TutorialRules
            {
                Order = 2, TemplateId = "Bane", Position = new Point( 11, 1 ), team = TeamId.Team1
            },
            new TutorialRules
            {
                Order = 4, TemplateId = "Alf", Position = new Point( 13, 1 ), team = TeamId.Team1
            },
            new TutorialRules
            {
                Order = 1, TemplateId = "TutorBane", Position = new Point( 10, 18 ), team = TeamId.Team2
            },
            new TutorialRules
            {
                Order = 3, TemplateId = "TutorFudoHarada", Position = new Point( 8, 18 ), team = TeamId.Team2
            },
            new TutorialRules
            {
                Order = 5, TemplateId = "TutorBola", Position = new Point( 6, 18 ), team = TeamId.Team2
            }
        };
        #endregion

        #region Tutorial_Battle_3
        /// <summary>
        /// Third battle: Order 0 belongs to TutorFudoHarada on Team2, so firstTeam becomes Team2
        /// and OnStartGame queues an AI turn before the player acts. Player spawn order by Order
        /// (1, 3, 5, 7) is Barger, Alf, Bane, Bola.
        /// </summary>
        private List<TutorialRules> Tutorial_Battle_3_Rule = new List<TutorialRules>()
            {
                new TutorialRules
                {
                    Order = 1, TemplateId = "Barger", Position = new Point( 7, 1 ), team = TeamId.Team1, ruleTurn = new List<RuleTurn>()
                    {
                        new RuleTurn
                        {
                            turn = 1, actions = new RuleAction[]
                            {
                                new RuleAction{ showPointer = false, availableCoords = new Point( -1, -1 ), showHint = true, hintPointerType = typeof(UiTutorialUseAbilityEvent), action = 0, hintIndex = 0 },
                                new RuleAction{ showHint = true, availableCoords = new Point(8,6), action = 1, abilityId="CaptureChain", hintIndex=2 },
                                new RuleAction{ unlockUI = true }
                            }
                        }
                    }
                },
                new TutorialRules
                {
                    Order = 3, TemplateId = "Alf", Position = new Point( 13, 1 ), team = TeamId.Team1, ruleTurn = new List<RuleTurn>()
                    {
                        new RuleTurn
                        {
                            turn = 1, actions = new RuleAction[]
                            {
                                new RuleAction{ showPointer = false, availableCoords = new Point( -1, -1 ), showHint = true, hintPointerType = typeof(UiTutorialUseOverwatchEvent), action = 0, hintIndex=1 },
                                new RuleAction{ showPointer = false, availableCoords = new Point( -1,-1), action = 1, showHint = true, hintPointerType = typeof(UiTutorialUnlockUiEvent) },
                                new RuleAction{ unlockUI = true }
                            }
                        }
                    }
                },
                new TutorialRules
                {
                    Order = 5, TemplateId = "Bane", Position = new Point( 11, 1 ), team = TeamId.Team1
                },
                new TutorialRules
                {
                    Order = 7, TemplateId = "Bola", Position = new Point( 9, 1 ), team = TeamId.Team1
                },
                new TutorialRules
                {
                    Order = 4, TemplateId = "TutorBola", Position = new Point( 6, 18 ), team = TeamId.Team2
                },
                new TutorialRules
                {
                    Order = 0, TemplateId = "TutorFudoHarada", Position = new Point( 8, 18 ), team = TeamId.Team2
                },
                new TutorialRules
                {
                    Order = 2, TemplateId = "TutorBane", Position = new Point( 12, 18 ), team = TeamId.Team2
                },
                new TutorialRules
                {
                    Order = 6, TemplateId = "TutorBarger", Position = new Point( 10, 18 ), team = TeamId.Team2
                }
            };
        #endregion

        #region Tutorial_Battle_4
        /// <summary>
        /// Fourth battle: as in the third, Order 0 is the Team2 TutorFudoHarada, so the enemy team
        /// moves first. Player spawn order by Order (1, 3, 5, 7) is Barger, Alf, Bane, Bola; only
        /// Barger has scripted turn actions.
        /// </summary>
        private List<TutorialRules> Tutorial_Battle_4_Rule = new List<TutorialRules>()
        {
            new TutorialRules
            {
                Order = 1, TemplateId = "Barger", Position = new Point( 7, 1 ), team = TeamId.Team1, ruleTurn = new List<RuleTurn>()
                {
                    new RuleTurn
                    {
                        turn = 1, actions = new RuleAction[]
                        {
                            new RuleAction{ showPointer = false, availableCoords = new Point( -1, -1 ), showHint = true, hintPointerType = typeof(UiTutorialUseAbilityEvent), action = 0, hintIndex = 0 },
                            new RuleAction{ showHint = true, availableCoords = new Point(8,6), action = 1, abilityId="CaptureChain", hintIndex=1 },
                            new RuleAction{ unlockUI = true }
                        }
                    }
                }
            },
            new TutorialRules
            {
                Order = 3, TemplateId = "Alf", Position = new Point( 13, 1 ), team = TeamId.Team1
            },
            new TutorialRules
            {
                Order = 5, TemplateId = "Bane", Position = new Point( 9, 1 ), team = TeamId.Team1
            },
            new TutorialRules
            {
                Order = 7, TemplateId = "Bola", Position = new Point( 11, 1 ), team = TeamId.Team1
            },
            new TutorialRules
            {
                Order = 2, TemplateId = "TutorBola", Position = new Point( 6, 18 ), team = TeamId.Team2
            },
            new TutorialRules
            {
                Order = 0, TemplateId = "TutorFudoHarada", Position = new Point( 8, 18 ), team = TeamId.Team2
            },
            new TutorialRules
            {
                Order = 4, TemplateId = "TutorBarger", Position = new Point( 10, 18 ), team = TeamId.Team2
            },
            new TutorialRules
            {
                Order = 6, TemplateId = "TutorBane", Position = new Point( 12, 18 ), team = TeamId.Team2
            }
        };
        #endregion

        /// <summary>
        /// Filled once by StartMission with a single entry describing the player: account, profile
        /// name, team, spawned playcard template ids and car template.
        /// </summary>
        public List<OpponentInfo> Opponents { get; private set; }

        /// <summary>
        /// Entry point for a tutorial battle. The order matters: the strategy data and service
        /// provider must be taken before the world is built, and the command processor must exist
        /// before StartMission executes commands. StartMission runs synchronously here; the
        /// returned Loading promise only tracks the wait in LoadFake for the strategy game to
        /// finish loading.
        /// </summary>
        public Promise StartFakeMission(IStrategyGameInstance strategyGameInstance) {
            Loading = new Coroutine(LoadFake());
            parentServiceProvider = strategyGameInstance;
            GameData = strategyGameInstance.GameData;
            accountId = strategyGameInstance.AccountId;
            GameWorld = CreateFakeTacticalGameWorld();
            // OnCommandExecuted is the callback that sees each executed command, so every command
            // run through this processor feeds the world, the event queue and the deferred checks.
            CommandProcessor = new CommandProcessor(this, GameWorld.Time, GameWorld.Revision, OnCommandExecuted);
            StartMission();
            return Loading;
        }

        /// <summary>
        /// Throws InvalidOperationException if no StrategyGameInstance sits on the same GameObject;
        /// otherwise it waits on the strategy's Loading only while that is still incomplete, and
        /// ends at once if it has already finished.
        /// </summary>
        private IEnumerable LoadFake() {
            var strategy = gameObject.GetComponent<StrategyGameInstance>();
            if (strategy == null) throw new InvalidOperationException("StrategyGameInstance is not found on current GameObject.");
            Log.Debug("Waiting while strategy game complete loading.");
            if (!strategy.Loading.IsCompleted) yield return strategy.Loading;
        }

        /// <summary>
        /// Builds an empty local world with no server behind it. The revision is a fresh GUID with
        /// its hyphens stripped (32 hex characters), used as both world id and revision, and game
        /// time starts at 0.
        /// </summary>
        private GameWorld CreateFakeTacticalGameWorld() {
            var revisionId = Guid.NewGuid().ToString().Replace("-", string.Empty);
            return new GameWorld(this, new GameWorldInfo {
                GameDataVersion = GameData.Version,
                GameTime = 0,
                GameWorldId = revisionId,
                Revision = revisionId,
                WorldType = "Tactical"
            }, new EntityWorld());
        }

        /// <summary>
        /// If the rules gave the first turn to Team2, the AI has to move before the player can do
        /// anything, so its turn is queued for Update. When the player starts, nothing is queued,
        /// and the first AI turn follows the player's EndTurnCommand.
        /// </summary>
        public void OnStartGame() {
            if (firstTeam == TeamId.Team2)
                actionQueue.Enqueue(TryPlayAi);
        }


        /// <summary>
        /// Set by OnEndOfGame; from then on OnCommandExecuted ignores all callbacks, so no further
        /// AI turns or end checks are queued after the result has been sent.
        /// </summary>
        bool missionIsCompleted = false;
        /// <summary>
        /// Team of the rule with Order 0, or Team1 when no rule has Order 0 (including an empty
        /// rule list). Read by OnStartGame.
        /// </summary>
        private TeamId firstTeam;

        #region StartMission
        /// <summary>
        /// Builds the battle through commands in a fixed sequence: initialize the mission, spawn
        /// the player's playcards, apply the car bonus, register and pick the AI, then start the
        /// game with the rules. The start command comes last so the scripted rules see the spawned
        /// units and the chosen AI.
        /// </summary>
        private void StartMission() {

            List<TutorialRules> rules = GetRules(MissionId);

            var playerFirst = rules.FirstOrDefault(x => x.Order == 0);
            firstTeam = playerFirst == null ? TeamId.Team1 : playerFirst.team;
            // The player is always Team1 in these tutorials, whatever team moves first; the
            // initialize command marks Team2 as the NPC team.
            PlayerTeam = TeamId.Team1;

            CommandProcessor.Execute(new InitializeCommand {
                MissionTemplateId = MissionId,
                FirstTurnTeam = firstTeam,
                NpcTeam = TeamId.Team2,
                WorldLevel = 1,
                NumberOfTeams = 2
            });



            // Falls back to "DefaultValue" when the UI state holds no profile name.
            var profileName = gameObject.GetComponent<GameInstance>().UiManager.CustomState.GetString("ProfileName", "DefaultValue");
            var strategy = parentServiceProvider.Resolve<GameWorld>().Strategy;
            var playcards = GetMissionPlaycards(strategy);
            var gridHelper = Resolve<GridHelper>();
            var playcardTemplateIds = new List<string>();
            // Each spawn command is created at Point.Zero and gets its real position and team here
            // just before execution. The stored template id keeps the spawn order, which the
            // Opponents entry reuses.
            foreach (var playcard in playcards) {
                var spawnPoint = gridHelper.GetSpawnPoint(PlayerTeam);
                playcard.Team = PlayerTeam;
                playcard.Position = spawnPoint;
                CommandProcessor.Execute(playcard);
                playcardTemplateIds.Add(playcard.PlaycardTemplateId);
            }

            var carTemplateId = UiCarsHelper.GetSquadCarTemplateId(parentServiceProvider.Resolve<GameWorld>());
            var carBonusCommand = new ApplyCarBonusCommand { CarTemplateId = carTemplateId, Team = PlayerTeam };
            CommandProcessor.Execute(carBonusCommand);
            // Read back after execution so the Opponents entry carries whatever car template the
            // command holds once it has run.
            carTemplateId = carBonusCommand.CarTemplateId;

            Opponents = new List<OpponentInfo> {
                new OpponentInfo(accountId, profileName, PlayerTeam, playcardTemplateIds.ToArray(), carTemplateId)
            };

            // Registration comes before InitAi because GetAiType may select any of these tutorial
            // AIs.
            TeamAi.RegisterAI(AiTypes.TutorialBattle1, new Tutorial1Ai());
            TeamAi.RegisterAI(AiTypes.TutorialBattle2, new Tutorial2Ai());
            TeamAi.RegisterAI(AiTypes.TutorialBattle3, new Tutorial3Ai());
            TeamAi.RegisterAI(AiTypes.TutorialBattle4, new Tutorial4Ai());
            TeamAi.InitAi(GetAiType());

            var startGameCommand = new TutorialStartGameCommand();
            startGameCommand.SetRules(rules);
            CommandProcessor.Execute(startGameCommand);
        }
        #endregion

        /// <summary>
        /// Callback for every command run by CommandProcessor. Failed commands and commands that
        /// arrive after the mission is completed are dropped entirely. Otherwise the world and
        /// event queue are updated, then follow-up work is queued: an AI turn after each
        /// EndTurnCommand, a defeat check when something died, and an end-of-game check after a
        /// surrender. Those last two checks only happen once the game has started.
        /// </summary>
        private void OnCommandExecuted(object sender, CommandExecutedArgs args) {
            if (!args.IsSuccessfull || missionIsCompleted) return;

            UiManager.RaiseUiEvent(new UiTutorialBattleCommandExecutedEvent());
            GameWorld.OnCommandExecuted(sender, args);
            EventQueue.Enqueue(new CommandExecutedEvent(args));
            EventQueue.Enqueue(args.Context.Events);

            if (args.Command is EndTurnCommand) {
                // Queued on every end of turn, including the AI's own. TryPlayAi returns without
                // acting when the team now holding the turn has no AiComponent, so this handoff
                // stops at the player's turn.
                actionQueue.Enqueue(TryPlayAi);
            }

            if (Log.IsInfoEnabled) Log.Info(string.Format("command: <color=navy>{0}</color> ({1}) has been executed.{2}{2}Events: {2}{3}{2}",
                args.Command.GetType().Name, args.Command, Environment.NewLine, string.Join(Environment.NewLine, args.Context.Events.Select(e => "    " + e).ToArray())));

            // Game time only moves forward: a command context with an earlier span never rewinds
            // the world clock.
            if (args.Context.Time.Span > GameWorld.Time.Span) GameWorld.Time.Span = args.Context.Time.Span;

            // A null answer counts as "not started", so the initialization and spawn commands in
            // StartMission never trigger defeat or surrender handling.
            if (TacticalCommand.Check.GameIsNotStarted(this) ?? true) return;

            if (args.Context.Events.Any(e => e is EntityHasDiedEvent))
                actionQueue.Enqueue(CheckTeamsForDefeat);

            // Maps the surrender reason to the result type, starting from Defeat. For example, a
            // Timer surrender gives Timer, a Victory surrender gives Victory, and NoPlaycard (the
            // reason CheckTeamsForDefeat uses) stays Defeat. The value is captured in the queued
            // lambda and is used later, when the end check runs.
            if (args.Command is SurrenderCommand) {
                var victoryType = MissionVictoryType.Defeat;
                var command = (SurrenderCommand)args.Command;
                if (command.Reason == SurrenderReason.Timer)
                    victoryType = MissionVictoryType.Timer;
                if (command.Reason == SurrenderReason.NoPlaycard)
                    victoryType = MissionVictoryType.Defeat;
                if (command.Reason == SurrenderReason.Victory)
                    victoryType = MissionVictoryType.Victory;
                actionQueue.Enqueue(() => CheckEndOfGameConditions(victoryType));
            }
        }

        /// <summary>
        /// Runs at most one queued action per frame. An action that executes commands can queue
        /// more actions, which then run on later frames, so a chain such as death, surrender and
        /// end check spreads over several frames.
        /// </summary>
        private void Update() {
            if (actionQueue.Any())
                actionQueue.Dequeue().Invoke();
        }

        /// <summary>
		/// If current team has AI component then try to play its turn.
		/// </summary>
        private void TryPlayAi() {
            // Does nothing when one or no team is left undefeated, so a finished battle stops
            // handing turns to the AI.
            var helper = Resolve<TacticalHelpers>();

            var notDeadTeamsCount = helper.Teams.List(TeamsFilter.IsNotDefeated).Count();

            if (notDeadTeamsCount <= 1) return;

            var currentTeamEntity = helper.Teams.List(TeamsFilter.HasTurn).FirstOrDefault();
            var currentTeam = helper.Teams.GetTeam(currentTeamEntity);
            var hasAiComponent = currentTeamEntity != null && currentTeamEntity.HasComponent<AiComponent>();

            // Only the team holding the turn with an AiComponent is played, which keeps the
            // player's team under manual control.
            if (!hasAiComponent) return;
            try {
                TeamAi.Play(helper, currentTeam.Id, cmd => CommandProcessor.Execute(cmd), GetAiType());
            } catch (Exception exc) {
                Log.Error("An AI error is occurred.", exc);
            }

            // Kept in a separate try so the AI's turn is still ended even when TeamAi.Play throws.
            // That EndTurnCommand comes back through OnCommandExecuted and queues the next
            // TryPlayAi.
            try {
                if (hasAiComponent) CommandProcessor.Execute(new EndTurnCommand { Team = currentTeam.Id });
            } catch (Exception exc) {
                Log.Error("Failed to end turn of AI Team.", exc);
            }
        }

        /// <summary>
        /// Maps MissionId to an AI type; any id not listed falls back to RandomMove. StartMission
        /// passes the result to InitAi, and TryPlayAi passes it to TeamAi.Play.
        /// </summary>
        private AiTypes GetAiType() {
            switch (MissionId) {
                case "Tutorial_Battle_1":
                    return AiTypes.TutorialBattle1;
                case "Tutorial_Battle_2":
                    return AiTypes.TutorialBattle2;
                case "Tutorial_Battle_3":
                    return AiTypes.TutorialBattle3;
                case "Tutorial_Battle_4":
                    return AiTypes.TutorialBattle4;
                case "Tutorial_Battle_5":
                    return AiTypes.TutorialBattle5;
                default:
                    return AiTypes.RandomMove;
            }
        }

        /// <summary>
        /// With tutorial rules, the player's squad comes from the Team1 rule entries sorted by
        /// Order (for the first battle, Barger then Alf). Without rules it uses the squad stored in
        /// the strategy world. Both paths build commands at Point.Zero; StartMission sets the real
        /// positions. The Select chains are lazy and run when StartMission enumerates them.
        /// </summary>
        private IEnumerable<SpawnPlaycardCommand> GetMissionPlaycards(StrategyHelpers strategy) {
            List<TutorialRules> rules = this.GetRules(MissionId);
            if (rules.Count > 0) {
                var playerPlaycards = rules.OrderBy(x => x.Order).Where(x => x.team == PlayerTeam).Select(x => x.TemplateId).ToArray();
                return CastToSpanwCommands(playerPlaycards, strategy);
            }
            return UiPlaycardsHelper.GetSquadPlaycards(parentServiceProvider.Resolve<GameWorld>())
                 .Select(e => strategy.Items.GetPlaycard(e).Id)
                 .Select(id => SpawnPlaycardCommand.Create(strategy, id, PlayerTeam, Point.Zero));
        }

        /// <summary>
        /// The loop runs eagerly when the method is called: any template the player owns no item
        /// for is granted once through the cheat command, so the lazy lookup below can find a
        /// playcard for it. Each template then maps to the first matching playcard item, and a
        /// spawn command is built from that item's id.
        /// </summary>
        private IEnumerable<SpawnPlaycardCommand> CastToSpanwCommands(string[] playcards, StrategyHelpers strategy) {
            foreach (var playcardTemplateId in playcards) {
                if (!strategy.Items.List(playcardTemplateId).Any()) {
                    UiCheats.AddItemCheatCommand(parentServiceProvider as IStrategyGameInstance, playcardTemplateId, 1);
                }
            }

            return playcards
                .Select(p => strategy.Items.ListPlaycards(p).FirstOrDefault())
                 .Select(e => strategy.Items.GetPlaycard(e).Id)
                 .Select(id => SpawnPlaycardCommand.Create(strategy, id, PlayerTeam, Point.Zero));
        }

        /// <summary>
        /// Returns the shared field list for a known mission, so changes made by a caller change
        /// this instance's rules; an unknown id gets a new empty list. The parameter shadows the
        /// MissionId field.
        /// </summary>
        public List<TutorialRules> GetRules(string MissionId) {
            switch(MissionId) {
                case "Tutorial_Battle_1":
                    return Tutorial_Battle_1_Rule;
                case "Tutorial_Battle_2":
                    return Tutorial_Battle_2_Rule;
                case "Tutorial_Battle_3":
                    return Tutorial_Battle_3_Rule;
                case "Tutorial_Battle_4":
                    return Tutorial_Battle_4_Rule;
                default:
                    return new List<TutorialRules>();
            }            
        }


        #region bettle_end
        /// <summary>
        /// Check participators count in each team.
        /// If there is any team without participators then:
        /// -- surrender team;
        /// -- if this team has its turn then end its turn.
        /// </summary>
        private void CheckTeamsForDefeat() {
            // For each team that is not neutral and not already defeated, zero living playcards
            // means a NoPlaycard surrender. The surrender goes back through OnCommandExecuted,
            // which queues the end-of-game check. A surrender failure is logged and the loop
            // continues.
            var helper = Resolve<TacticalHelpers>();
            foreach (var teamEntity in helper.Teams.List()) {
                var team = (TeamId)helper.Teams.GetTeam(teamEntity);
                if (team == TeamId.Neutral || TeamsFilter.IsDefeated(teamEntity)) continue;

                var remainingPlaycards = helper.Playcards.List(team).Count(PlaycardsFilter.IsNotDead);
                if (remainingPlaycards > 0) continue;

                try {
                    CommandProcessor.Execute(
                         new SurrenderCommand { Team = team, Reason = SurrenderReason.NoPlaycard }
                        );
                } catch (Exception exc) {
                    Log.Error("Failed to surrender Team. Reason to surrender: No alive playcard.", exc);
                }

                // Checked after the surrender so a team that lost its last playcard on its own
                // turn still ends that turn and play can move on.
                var hasOurTurn = TeamsFilter.HasTurn(teamEntity);
                if (hasOurTurn) {
                    CommandProcessor.Execute(new EndTurnCommand { Team = team });
                }
            }
        }


        /// <summary>
        /// Counts undefeated teams, neutral included. With two left, one must be the neutral team,
        /// and the other is the winner; for example, Team2 surrenders, leaving Neutral and Team1,
        /// so Team1 wins. With one left, the result goes to Neutral. Any other count ends nothing.
        /// </summary>
        private void CheckEndOfGameConditions(MissionVictoryType victoryType) {
            var helper = Resolve<TeamsHelper>();
            var aliveTeams = helper.List(TeamsFilter.IsNotDefeated).ToList();
            switch (aliveTeams.Count) {
                case 1:
                    OnEndOfGame(TeamId.Neutral, victoryType);
                    break;
                case 2:
                    // Single throws unless exactly one of the two remaining teams is non-neutral.
                    var winningTeamEntity = aliveTeams.Single(TeamsFilter.IsNotNeutral);
                    var winningTeam = (TeamId)helper.GetTeam(winningTeamEntity);
                    OnEndOfGame(winningTeam, victoryType);
                    break;
            }
        }

        /// <summary>
        /// The flag is set first so commands run while reporting, and any later callbacks, no
        /// longer queue more work. The result goes to the strategy game's command processor, not
        /// the local one, and the battle resolution event is queued after it.
        /// </summary>
        private void OnEndOfGame(TeamId winningTeam, MissionVictoryType victoryType) {
            missionIsCompleted = true;
            var completeCommand = new TutorialCompleteMissionCommand() {
                MissionResult = GetMissionResults(winningTeam, victoryType),
                MissionTemplateId = MissionId,
                UniqueId = MissionId
            };
            parentServiceProvider.Resolve<CommandProcessor>().Execute(completeCommand);

            EventQueue.Enqueue(new BattleResolutionEvent(winningTeam, victoryType));
        }

        /// <summary>
        /// Builds the report sent to the strategy game: every playcard with an external id, split
        /// into player and enemy lists by team, plus the mission's round and turn, the score change
        /// and whether the player's team won. A Neutral winner makes IsVictory false.
        /// </summary>
        private MissionResult GetMissionResults(TeamId winningTeam, MissionVictoryType victoryType) {
            var playerPlaycards = new OrderedSet<PlaycardMissionResult>();
            var enemycards = new OrderedSet<PlaycardMissionResult>();
            var playcardsHelper = Resolve<PlaycardsHelper>();
            var stuffHelper = Resolve<StuffHelper>();
            var gridHelper = Resolve<GridHelper>();
            var missionEntity = gridHelper.GetMission();

            // Kill attribution: for each dead playcard or stuff entity, applied effects on Health
            // or HealthPercentMax that left the value at 0 or below become kill records. Records
            // that come back null are dropped, and the rest are grouped by killer id. A missing
            // key in the lookup gives an empty sequence, so playcards without kills get an empty
            // set.
            var killResults = playcardsHelper.List().Union(stuffHelper.List()).Select(entity => new { entity, info = EntityInfo.Create(entity) }).Where(a => a.info.IsDead)
                .SelectMany(a => (a.info.Effects != null ? a.info.Effects.Applied : Enumerable.Empty<Effect>()), (a, effect) => new { a, effect })
                .Where(c => (c.effect.Attribute == EffectAttribute.Health || c.effect.Attribute == EffectAttribute.HealthPercentMax)
                    && (c.effect.AttributeValueAfterApply <= 0))
                .Select(c => PlaycardKillResult.FromDeathCause(c.a.info, c.effect, this))
                .Where(k => k != null)
                .ToLookup(k => k.KillerId);

            foreach (var playcardEntity in playcardsHelper.List()) {
                var playcard = playcardsHelper.GetPlaycard(playcardEntity);
                // Playcards with ExternalId -1 are left out of the report entirely.
                if (playcard.ExternalId == -1) continue;
                var info = new EntityInfo(playcardEntity);
                var ammoAbility = info.Abilities.FirstOrDefault(ability => ability.Charges.HasValue && ability.GetIdentity().FirstOrDefault(IdentityType.Ammo) != null);
                var brokenArmor = playcard.UtilityItemTemplateId != null && info.Armor != null && GameData.GetUtilityItemTemplate(playcard.UtilityItemTemplateId).Kind == UtilityItemTemplateKind.Armor && info.Armor.ArmorPoints < info.Armor.MaxArmorPoints;
                // Since && binds tighter than ||, this is brokenArmor || (ammoAbility != null &&
                // UseCount > 0). The utility item counts as used when an armor-type item lost any
                // armor points or an ammo ability was used at least once; for example, armor at 3
                // of 5 points counts as used.
                var utilityItemIsUsed = brokenArmor || ammoAbility != null && ammoAbility.UseCount > 0;
                var playcardResult = new PlaycardMissionResult {
                    ItemId = playcard.ExternalId,
                    TemplateId = playcard.TemplateId,
                    RangedWeaponTemplateId = info.RangedWeapon == null ? null : info.RangedWeapon.TemplateId,
                    MeleeWeaponTemplateId = info.MeleeWeapon == null ? null : info.MeleeWeapon.TemplateId,
                    Kills = new OrderedSet<PlaycardKillResult>(killResults[info.Id]),
                    Attacks = (info.MeleeWeapon == null ? 0 : info.MeleeWeapon.AttacksCount) + (info.RangedWeapon == null ? 0 : info.RangedWeapon.AttacksCount),
                    Steps = info.Movement == null ? 0 : info.Movement.TotalDistanceTraveled,
                    UtilityItemIsUsed = utilityItemIsUsed,
                    IsDead = info.IsDead,
                };
                if (PlayerTeam == (TeamId)info.Team)
                    playerPlaycards.Add(playcardResult);
                else
                    enemycards.Add(playcardResult);
            }

            // The formula always gets the same two inputs, 1000 and 1000, so the score change does
            // not depend on how the battle went.
            var scoreChange = (int)GameData.BattleSettings.ScoreGainFormula(1000, 1000);

            return new MissionResult {
                Playcards = playerPlaycards,
                Enemies = enemycards,
                Round = missionEntity.Round,
                Turn = missionEntity.Turn,
                ScoreChange = scoreChange,
                IsVictory = winningTeam == PlayerTeam,
                VictoryType = victoryType
            };
        }
        #endregion
    }
}
