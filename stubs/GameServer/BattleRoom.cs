// Stand-in for the game's server: one battle. The server keeps the tactical world, applies the players' commands to it
// with the program's own command code and sends each one to both players; it sends heartbeats, starts the game when both
// players are ready, and lets BattleRules decide turns and the end of the battle.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Assets.Plugins.Logs;
using Assets.Scripts.Game.Commands;
using Evrino.MadDogs;
using Evrino.MadDogs.Artemis;
using Evrino.MadDogs.Game;
using Evrino.MadDogs.Game.Commands;
using Evrino.MadDogs.Game.Components.Tactical;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.Game.Helpers.Tactical;
using Evrino.MadDogs.GameParameters;
using Evrino.MadDogs.Server.Api.Channels.BattleRoom;
using Evrino.MadDogs.Server.Api.Channels.PlayerRoom;

namespace GameServer
{
    public sealed class BattleRoom : IServiceProvider
    {
        private static readonly TimeSpan HeartbeatInterval = TimeSpan.FromSeconds(5);
        private static readonly TimeSpan ReadyTimeout = TimeSpan.FromSeconds(60);

        private readonly Server server;
        private readonly DateTime origin = DateTime.UtcNow;
        private readonly Queue<Action> followUps = new Queue<Action>();
        private readonly Timer timer;

        public BattleRoom(Server server, string id, string missionTemplateId, List<BattlePlayer> players, TeamId aiTeam)
        {
            this.AiTeam = aiTeam;
            this.server = server;
            this.Id = id;
            this.MissionTemplateId = missionTemplateId;
            this.Players = players;
            this.GameData = server.GameData;
            this.GameWorld = new GameWorld(this, new GameWorldInfo
            {
                GameWorldId = id,
                WorldType = "Tactical",
                Revision = Guid.NewGuid().ToString("N"),
                GameTime = 0,
                GameDataVersion = server.GameData.Version
            }, new EntityWorld());
            lock (this) BattleRules.Setup(this);
            this.timer = new Timer(_ => this.Tick(), null, HeartbeatInterval, HeartbeatInterval);
        }

        public string Id { get; private set; }
        public string MissionTemplateId { get; private set; }
        public TeamId AiTeam { get; private set; }
        public List<BattlePlayer> Players { get; private set; }
        public GameData GameData { get; private set; }
        public GameWorld GameWorld { get; private set; }
        public Server Server { get { return this.server; } }
        public bool IsStarted { get; private set; }
        public bool IsResolved { get; private set; }
        public DateTime TurnStartTime { get; set; }

        public TimeSpan Now
        {
            get { return DateTime.UtcNow - this.origin; }
        }

        public BattlePlayer Find(Account account)
        {
            return this.Players.FirstOrDefault(p => p.Account == account);
        }

        public void OnJoined(Account account)
        {
            var initialization = new BattleInitializationEvent
            {
                MissionTemplateId = this.MissionTemplateId,
                Opponents = this.Players.Select(p => new OpponentInfo(p.Account.Id, p.Account.Name, p.Team, p.PlaycardTemplateIds.ToArray(), p.CarTemplateId)).ToArray()
            };
            this.Send(account, initialization);
            foreach (var other in this.Players.Where(p => p.Account != account))
                this.Send(other.Account, new BattlePlayerConnectionEvent { PlayerAccountId = account.Id });
        }

        public object Handle(Account account, object content)
        {
            if (this.Find(account) == null) throw new InvalidOperationException(string.Format("Account '{0}' takes no part in battle '{1}'.", account.Id, this.Id));

            if (content is GameWorldStateRequest)
            {
                lock (this) this.Send(account, new GameWorldStateEvent(this.GameWorld.ToState(), this.Now, this.server.CheatsEnabled));
                return null;
            }

            var update = content as GameWorldUpdateRequest;
            var batch = content as BatchGameWorldUpdatesRequest;
            if (update == null && batch == null)
                throw new InvalidOperationException(string.Format("Unknown message '{0}' for the battle room.", content));

            lock (this)
            {
                foreach (var request in update != null ? new[] { update } : batch.Updates ?? new GameWorldUpdateRequest[0])
                {
                    try
                    {
                        CommandRunner.Check(this.GameWorld, request, this.Now);
                        BattleRules.CheckPlayerCommand(this, this.Find(account), request.Command);
                        var events = CommandRunner.Run(this.GameWorld, this, request.Command, request.GameTime, request.ToRevision).Events;
                        this.Broadcast(new GameWorldUpdateEvent(request.FromRevision, request.ToRevision, request.GameTime, DateTime.UtcNow, request.Command));
                        this.AfterCommand(request.Command, events);
                    }
                    catch (Exception error)
                    {
                        Console.WriteLine("Battle '{0}' refused {1} of account '{2}': {3}", this.Id, request, account.Id, error.Message);
                        this.Send(account, new GameWorldStateEvent(this.GameWorld.ToState(), this.Now, this.server.CheatsEnabled));
                        break;
                    }
                }
                this.RunFollowUps();
            }
            return null;
        }

        public ExecutionResult<Command> Execute(Command command)
        {
            var fromRevision = this.GameWorld.Revision;
            var gameTime = this.Now > this.GameWorld.Time.Span ? this.Now : this.GameWorld.Time.Span;
            var toRevision = Journal.ComputeHash(fromRevision, command);
            var context = CommandRunner.Run(this.GameWorld, this, command, gameTime, toRevision);
            this.Broadcast(new GameWorldUpdateEvent(fromRevision, toRevision, gameTime, DateTime.UtcNow, command));
            this.AfterCommand(command, context.Events);
            return new ExecutionResult<Command>(command, context, fromRevision);
        }

        public void Later(Action action)
        {
            this.followUps.Enqueue(action);
        }

        public void SetReady(Account account, bool isReady)
        {
            lock (this)
            {
                var player = this.Find(account);
                if (player == null || this.IsResolved) return;
                player.IsReady = isReady;
                if (!this.IsStarted && this.Players.All(p => p.IsReady)) this.Start();
                this.RunFollowUps();
            }
        }

        // A room that is dropped before its battle is decided stops its timer: no heartbeat, no start, no result.
        public void Close()
        {
            this.timer.Dispose();
        }

        public void Resolve(TeamId winningTeam, MissionVictoryType victoryType)
        {
            if (this.IsResolved) return;
            this.IsResolved = true;
            this.timer.Dispose();
            this.Broadcast(new BattleResolutionEvent(winningTeam, victoryType));
            foreach (var player in this.Players)
            {
                lock (player.Account.Sync)
                {
                    if (player.Team == winningTeam) player.Account.Victories++;
                    else player.Account.Defeats++;
                }
                this.server.PlayerRooms.Execute(player.Account, BattleRules.CompleteMission(this, player, winningTeam, victoryType));
                this.server.Matchmaker.SendStatus(player.Account);
            }
            Console.WriteLine("Battle '{0}' is resolved: {1} wins by {2}.", this.Id, winningTeam, victoryType);
        }

        private void Start()
        {
            this.IsStarted = true;
            BattleRules.Start(this);
            this.TurnStartTime = DateTime.UtcNow;
        }

        private void AfterCommand(Command command, IList<IEvent> events)
        {
            if (!this.IsResolved) BattleRules.AfterCommand(this, command, events);
        }

        private void RunFollowUps()
        {
            while (this.followUps.Count > 0 && !this.IsResolved)
                this.followUps.Dequeue().Invoke();
            this.followUps.Clear();
        }

        private void Tick()
        {
            lock (this)
            {
                if (this.IsResolved) return;
                try
                {
                    if (!this.IsStarted && DateTime.UtcNow - this.origin > ReadyTimeout) this.Start();
                    if (this.IsStarted) BattleRules.OnTick(this);
                    this.RunFollowUps();
                    this.Broadcast(new BattleHeartbeatEvent
                    {
                        WorldRevision = this.GameWorld.Revision,
                        TimeTillEndOfTurn = this.IsStarted ? BattleRules.TimeTillEndOfTurn(this) : TimeSpan.Zero
                    });
                }
                catch (Exception error)
                {
                    Console.WriteLine("Battle '{0}' failed: {1}", this.Id, error);
                }
            }
        }

        private void Broadcast(object content)
        {
            foreach (var player in this.Players) this.Send(player.Account, content);
        }

        private void Send(Account account, object content)
        {
            this.server.Hub.SendToRoom(account.Id, this.Id, content);
        }

        object IServiceProvider.GetService(Type serviceType)
        {
            if (serviceType == typeof(GameData)) return this.GameData;
            if (serviceType == typeof(GameWorld)) return this.GameWorld;
            if (serviceType == typeof(ILogManager)) return UnityLogManager.Default;
            if (serviceType == typeof(GameTime)) return this.GameWorld.Time;
            if (serviceType == typeof(TacticalHelpers)) return this.GameWorld.Tactical;
            if (serviceType == typeof(GridHelper)) return this.GameWorld.Tactical.Grid;
            if (serviceType == typeof(PlaycardsHelper)) return this.GameWorld.Tactical.Playcards;
            if (serviceType == typeof(StuffHelper)) return this.GameWorld.Tactical.Stuff;
            if (serviceType == typeof(TeamsHelper)) return this.GameWorld.Tactical.Teams;
            if (serviceType == typeof(MoveGraph)) return this.GameWorld.Tactical.Grid.GetGrid().GetMoveGraph();
            return null;
        }
    }
}
