/*
 * Supplies UI code with squad-ordered playcard lists and lookups over the strategy items, plus a
 * small standalone tactical world used to spawn a single playcard outside a real battle. The
 * static helpers read playcards through ItemsHelper and order them by their SquadOrdinalNumber.
 * MiniWorld builds its own GameWorld from a GameData, runs an InitializeCommand on it and then
 * serves the world's helpers to the commands it executes through IServiceProvider. One MiniWorld
 * is cached in a static field and rebuilt only when a different GameData is passed in, so repeated
 * spawns reuse that world and clear previously spawned cards first.
 */
namespace Assets.Scripts.Game.UI.Helpers
{
    using Evrino.MadDogs;
    using Evrino.MadDogs.Artemis;
    using Evrino.MadDogs.Game;
    using Evrino.MadDogs.Game.Commands;
    using Evrino.MadDogs.Game.Commands.Tactical;
    using Evrino.MadDogs.Game.Components.Strategy;
    using Evrino.MadDogs.Game.Components.Tactical;
    using Evrino.MadDogs.Game.Helpers.Strategy;
    using Evrino.MadDogs.Game.Helpers.Tactical;
    using Evrino.MadDogs.GameParameters;
    using Plugins.Logs;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using PlaycardComponent = Evrino.MadDogs.Game.Components.Strategy.PlaycardComponent;

    public static class UiPlaycardsHelper
    {
        #region Fields
        /// <summary>
        /// Cached MiniWorld shared by all callers; replaced whenever GetOrCreateMiniWorld is given
        /// a GameData that differs from the one it was built from.
        /// </summary>
        private static MiniWorld Instance;
        #endregion

        #region Methods
        #region Public
        /// <summary>
        /// Returns the cached MiniWorld when it was built from this same GameData, otherwise builds
        /// a new one and stores it in its place, so only one world is kept at a time. Throws
        /// ArgumentNullException for a null gameData.
        /// </summary>
        public static MiniWorld GetOrCreateMiniWorld(GameData gameData)
        {
            if (gameData == null)
            {
                throw new ArgumentNullException("gameData");
            }

            if (Instance != null && Instance.GameData == gameData)
            {
                return Instance;
            }

            return Instance = new MiniWorld(gameData);
        }

        /// <summary>
        /// Looks up the level template for the playcard's current Level and returns how many
        /// playcards that upgrade needs, or -1 when the level has no template.
        /// </summary>
        public static int GetPlaycardsUpdateCount(PlaycardComponent dataOwnerPlaycardComponent, GameData gameData)
        {
            var levelTemplate = gameData.FindPlaycardLevelTemplate(dataOwnerPlaycardComponent.Level);

            return levelTemplate != null
                ? levelTemplate.PlaycardsForUpgrade
                : -1;
        }

        /// <summary>
        /// Ids of the squad's playcard components, in the same order that GetSquadPlaycards
        /// produces.
        /// </summary>
        public static List<int> GetSquadPlaycardsIds(GameWorld gameWorld)
        {
            return GetSquadPlaycards(gameWorld)
                .Select(gameWorld.Strategy.Items.GetPlaycard)
                .Select(c => c.Id)
                .ToList();
        }

        /// <summary>
        /// Template ids of the squad's playcards, in the same order that GetSquadPlaycards
        /// produces.
        /// </summary>
        public static List<string> GetSquadPlaycardsTemplatesIds(GameWorld gameWorld)
        {
            return GetSquadPlaycards(gameWorld)
                .Select(gameWorld.Strategy.Items.GetPlaycard)
                .Select(c => c.TemplateId)
                .ToList();
        }

        /// <summary>
        /// Lists playcards filtered as in-squad and sorts them ascending by SquadOrdinalNumber, so
        /// ordinals 3, 1, 2 come back as 1, 2, 3. List.Sort is not stable, so cards sharing an
        /// ordinal may come back in any order. Throws if a listed entity has no PlaycardComponent.
        /// </summary>
        public static List<Entity> GetSquadPlaycards(GameWorld gameWorld)
        {
            var playcards = gameWorld
                .Strategy
                .Items
                .ListPlaycards(PlaycardsFilter.IsInSquad)
                .ToList();

            playcards.Sort((a, b) => GetSquadOrdinalIndex(a) - GetSquadOrdinalIndex(b));
            return playcards;
        }

        /// <summary>
        /// Extension returning the first playcard entity listed for the template id, or the default
        /// value when none match.
        /// </summary>
        public static Entity GetPlaycardEntity(this ItemsHelper itemsHelper, string playcardTemplateId)
        {
            return itemsHelper
                .ListPlaycards(playcardTemplateId)
                .FirstOrDefault();
        }

        /// <summary>
        /// Resolves the template id to its first playcard entity and reads that entity's playcard
        /// component through ItemsHelper.GetPlaycard.
        /// </summary>
        public static PlaycardComponent GetPlaycardComponent(this ItemsHelper itemsHelper, string playcardTemplateId)
        {
            var playcardEntity = GetPlaycardEntity(itemsHelper, playcardTemplateId);
            var playcardComponent = itemsHelper.GetPlaycard(playcardEntity);
            return playcardComponent;
        }

        /// <summary>
        /// Sort key for GetSquadPlaycards; throws ArgumentNullException naming the entity when it
        /// carries no PlaycardComponent.
        /// </summary>
        static int GetSquadOrdinalIndex(Entity e)
        {
            if (!e.HasComponent<PlaycardComponent>())
            {
                throw new ArgumentNullException("PlaycardComponent is null in entity " + e);
            }

            return e.GetComponent<PlaycardComponent>().SquadOrdinalNumber;
        }

        /// <summary>
        /// Three-way comparison by SquadOrdinalNumber usable as a Comparison&lt;Entity&gt;:
        /// ordinals 2 and 5 give -1, 5 and 2 give 1, equal ordinals give 0.
        /// </summary>
        public static int SquadCompare(Entity x, Entity y)
        {
            var xPlaycard = x.GetComponent<PlaycardComponent>();
            var yPlaycard = y.GetComponent<PlaycardComponent>();

            return xPlaycard.SquadOrdinalNumber <= yPlaycard.SquadOrdinalNumber
                ? xPlaycard.SquadOrdinalNumber == yPlaycard.SquadOrdinalNumber
                    ? 0
                    : -1
                : 1;
        }
        #endregion
        #endregion

        #region Nested Types
        /// <summary>
        /// Minimal tactical world that is also the service provider handed to every command it
        /// executes, so those commands resolve GameData, the world and its tactical helpers from
        /// here.
        /// </summary>
        public class MiniWorld : IServiceProvider
        {
            #region Fields
            readonly GameWorld gameWorld;
            readonly GameData gameData;
            #endregion

            #region Constructors
            /// <summary>
            /// Builds a fresh world at game time 0 with one generated id used as both world id and
            /// revision, then runs InitializeCommand for the first Raid mission template with two
            /// teams, an NPC team, no first-turn team and world level 1. First throws
            /// InvalidOperationException when GameData has no Raid mission template.
            /// </summary>
            public MiniWorld(GameData gameData)
            {
                var gameWorldId = this.NewId();
                this.gameData = gameData;

                this.gameWorld = new GameWorld(this, new GameWorldInfo
                {
                    GameDataVersion = gameData.Version,
                    GameTime = 0,
                    GameWorldId = gameWorldId,
                    Revision = gameWorldId,
                    WorldType = "Tactical"
                }, new EntityWorld());

                var initCommand = new InitializeCommand
                {
                    MissionTemplateId = gameData.GetMissionTemplates().First(m => m.Type == MissionType.Raid).Id,
                    FirstTurnTeam = TeamId.None,
                    NpcTeam = TeamId.Npc,
                    WorldLevel = 1,
                    NumberOfTeams = 2
                };
                // The command runs with this MiniWorld as its service provider, so it resolves its
                // dependencies through GetService below.
                initCommand.Execute(new ExecutionContext(initCommand, this, gameWorld.Time, this.NewId()));
            }
            #endregion

            #region Implementation
            /// <summary>
            /// Maps each supported service type to this world's data or helpers; any other type
            /// yields null. The MoveGraph is fetched from the current grid on every request rather
            /// than stored, and logging goes to UnityLogManager.Default.
            /// </summary>
            object IServiceProvider.GetService(Type serviceType)
            {
                if (serviceType == typeof(GameData))
                {
                    return this.gameData;
                }
                if (serviceType == typeof(GameWorld))
                {
                    return this.gameWorld;
                }
                if(serviceType == typeof(GameTime))
                {
                    return this.gameWorld.Time;
                }
                if (serviceType == typeof(TacticalHelpers))
                {
                    return this.gameWorld.Tactical;
                }
                if (serviceType == typeof(PlaycardsHelper))
                {
                    return this.gameWorld.Tactical.Playcards;
                }
                if (serviceType == typeof(StuffHelper))
                {
                    return this.gameWorld.Tactical.Stuff;
                }
                if (serviceType == typeof(GridHelper))
                {
                    return this.gameWorld.Tactical.Grid;
                }
                if (serviceType == typeof(MoveGraph))
                {
                    return this.gameWorld.Tactical.Grid.GetGrid().GetMoveGraph();
                }
                if (serviceType == typeof(TeamsHelper))
                {
                    return this.gameWorld.Tactical.Teams;
                }
                if (serviceType == typeof(ILogManager))
                {
                    return UnityLogManager.Default;
                }
                return null;
            }
            #endregion

            #region Properties
            public GameData GameData
            {
                get { return this.gameData; }
            }
            #endregion

            #region Methods
            #region Public
            /// <summary>
            /// Builds a spawn command for the player's team from a strategy playcard item id and
            /// spawns it through the overload below.
            /// </summary>
            public EntityInfo SpawnPlaycard(StrategyHelpers strategy, int playcardItemId)
            {
                var spawnCommand = SpawnPlaycardCommand.Create(strategy, playcardItemId, TeamId.Player);
                return this.SpawnPlaycard(spawnCommand);
            }

            /// <summary>
            /// Replaces whatever playcard is in this world with the one the command spawns and
            /// returns it wrapped in EntityInfo. Throws ArgumentNullException for a null command.
            /// </summary>
            public EntityInfo SpawnPlaycard(SpawnPlaycardCommand spawnCommand)
            {
                if (spawnCommand == null)
                {
                    throw new ArgumentNullException();
                }

                // Deletes every entity in the PLAYCARD group so that, after spawning, the first
                // listed playcard is the new one.
                foreach (var playcard in this.gameWorld.World.GroupManager.GetEntities("PLAYCARD"))
                {
                    playcard.Delete();
                }

                // Artemis applies entity deletions during Update, so this runs before spawning to
                // remove the deleted cards from the world.
                this.gameWorld.World.Update();
                {
                    var grid = this.Resolve<GridHelper>().GetGrid();
                    // Sets the origin cell's state to Grass, giving the spawn at Point.Zero a
                    // known cell state.
                    grid.Cells[0][0] = CellState.Grass;

                    // Position and team are overwritten here regardless of what the caller set on
                    // the command.
                    spawnCommand.Position = Point.Zero;
                    spawnCommand.Team = TeamId.Player;
                    spawnCommand.Execute(new ExecutionContext(spawnCommand, this, gameWorld.Time, this.NewId()));
                    {
                        var playcards = this.Resolve<PlaycardsHelper>();
                        // First throws InvalidOperationException if the spawn left no playcard in
                        // the world.
                        var playcard = playcards.List().First();
                        return new EntityInfo(playcard);
                    }
                }
            }
            #endregion

            #region Private
            /// <summary>
            /// Ends the current team's turn repeatedly until the turn returns to the team that held
            /// it at the start; with two teams A and B where A holds the turn, A ends, B ends, and
            /// the loop stops on A. Single throws unless exactly one team has the turn at each
            /// step.
            /// </summary>
            void RollEndOfTurn()
            {
                var teams = this.Resolve<TeamsHelper>();

                var first = teams.List(TeamsFilter.HasTurn).Single();
                var it = first;

                do
                {
                    var teamId = teams.GetTeam(it).Id;
                    var command = new EndTurnCommand { Team = teamId };
                    var context = new ExecutionContext(command, this, this.gameWorld.Time, this.NewId());
                    command.Execute(context);
                    it = teams.List(TeamsFilter.HasTurn).Single();

                } while (first != it);
            }

            /// <summary>
            /// Random GUID as a 32-character hex string with hyphens removed, used for world,
            /// revision and execution context ids.
            /// </summary>
            string NewId()
            {
                return Guid.NewGuid().ToString().Replace("-", string.Empty);
            }
            #endregion
            #endregion
        }
        #endregion
    }
}
