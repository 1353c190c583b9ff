// Stand-in for the game's server: the server's copy of one player's strategy world. Commands are checked and run with
// the program's own command code at the revision and game time the client names, as the client's CommandProcessor runs
// them, so both copies stay in step; the server's own commands get their revision from the program's Journal.
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Plugins.Logs;
using Assets.Scripts.Game.Commands;
using Evrino.MadDogs;
using Evrino.MadDogs.Artemis;
using Evrino.MadDogs.Game;
using Evrino.MadDogs.Game.Commands;
using Evrino.MadDogs.Game.Commands.Strategy;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.Game.Helpers.Strategy;
using Evrino.MadDogs.GameParameters;
using Evrino.MadDogs.Server.Api.Rest;

namespace GameServer
{
    public sealed class PlayerWorld : IServiceProvider
    {
        private readonly GameData gameData;
        private readonly DateTime origin;

        public PlayerWorld(GameData gameData, string accountId)
        {
            this.gameData = gameData;
            this.origin = DateTime.UtcNow;
            var info = new GameWorldInfo
            {
                GameWorldId = accountId,
                WorldType = "Strategy",
                Revision = Guid.NewGuid().ToString("N"),
                GameTime = 0,
                GameDataVersion = gameData.Version
            };
            this.GameWorld = EntityWorldUtils.CreateNewPlayerWorld(this, info, new GameRandom(info.Revision.GetHashCode()), this.origin, new List<IEvent>());
        }

        public GameWorld GameWorld { get; private set; }

        public TimeSpan Now
        {
            get { return DateTime.UtcNow - this.origin; }
        }

        public GameWorldStateEvent GetState(bool isCheatsEnabled)
        {
            lock (this) return new GameWorldStateEvent(this.GameWorld.ToState(), this.Now, isCheatsEnabled);
        }

        public GameWorldUpdateEvent Apply(GameWorldUpdateRequest update, out IList<IEvent> events)
        {
            lock (this)
            {
                CommandRunner.Check(this.GameWorld, update, this.Now);
                events = CommandRunner.Run(this.GameWorld, this, update.Command, update.GameTime, update.ToRevision).Events;
                return new GameWorldUpdateEvent(update.FromRevision, update.ToRevision, update.GameTime, DateTime.UtcNow, update.Command);
            }
        }

        public GameWorldUpdateEvent Execute(Command command, out IList<IEvent> events)
        {
            lock (this)
            {
                var fromRevision = this.GameWorld.Revision;
                var gameTime = this.Now > this.GameWorld.Time.Span ? this.Now : this.GameWorld.Time.Span;
                var toRevision = Journal.ComputeHash(fromRevision, command);
                events = CommandRunner.Run(this.GameWorld, this, command, gameTime, toRevision).Events;
                return new GameWorldUpdateEvent(fromRevision, toRevision, gameTime, DateTime.UtcNow, command);
            }
        }

        public T Read<T>(Func<GameWorld, T> read)
        {
            lock (this) return read(this.GameWorld);
        }

        public PlayerStats GetStats()
        {
            lock (this)
            {
                var items = this.GameWorld.Strategy.Items;
                var player = this.GameWorld.World.Player;
                var playcards = items.ListPlaycards().Select(items.GetPlaycard).ToList();
                return new PlayerStats
                {
                    Level = player == null ? 0 : player.GetComponent<PlayerComponent>().Level,
                    Score = items.GetQuantity("Score"),
                    PlaycardTemplateIds = playcards.Select(p => p.TemplateId).Distinct().ToList(),
                    Playcards = playcards,
                    Cars = items.ListCars().Select(items.GetCar).ToList()
                };
            }
        }

        object IServiceProvider.GetService(Type serviceType)
        {
            if (serviceType == typeof(GameData)) return this.gameData;
            if (serviceType == typeof(GameWorld)) return this.GameWorld;
            if (serviceType == typeof(GameTime)) return this.GameWorld.Time;
            if (serviceType == typeof(ItemsHelper)) return this.GameWorld.Strategy.Items;
            if (serviceType == typeof(PlayerHelper)) return this.GameWorld.Strategy.Player;
            if (serviceType == typeof(MissionsHelper)) return this.GameWorld.Strategy.Missions;
            if (serviceType == typeof(RaidMissionsHelper)) return this.GameWorld.Strategy.RaidMissions;
            if (serviceType == typeof(DailyQuestsHelper)) return this.GameWorld.Strategy.DailyQuests;
            if (serviceType == typeof(EventsTracker)) return this.GameWorld.Strategy.Player.EventsTracker;
            if (serviceType == typeof(ShopHelper)) return this.GameWorld.Strategy.Shop;
            if (serviceType == typeof(ProcessesHelper)) return this.GameWorld.Strategy.Processes;
            if (serviceType == typeof(ILogManager)) return UnityLogManager.Default;
            return null;
        }
    }
}
