/*
 * Keeps a client-side copy of a player's game world in step with the server over one room channel.
 * A full GameWorldStateEvent replaces the world and its CommandProcessor. Each
 * GameWorldUpdateEvent is stored as a link from one revision to the next, and TryApplyUpdates
 * applies these links in order, starting from the world's current revision. Commands run locally
 * come back through OnCommandExecuted, go into the same link tables and are sent to the server in
 * delayed batches. A link that disagrees with a stored one, or a failing or corrupting command,
 * drops all links and requests a full state.
 */
namespace Assets.Scripts.Game.Net
{
    using Evrino.MadDogs;
    using Evrino.MadDogs.Game;
    using Evrino.MadDogs.Game.Commands;
    using Evrino.MadDogs.Server.Api.Channels.PlayerRoom;
    using Evrino.MadDogs.Game.Events;

    using Scripts.Game.Events;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Plugins.Async;
    using Commands;

    public sealed class PlayerRoomClient : RoomClient
    {
        private readonly Promise loadPromise;
        /// <summary>
        /// Updates keyed by the revision they lead to, so a link found in worldUpdatesChains can be
        /// turned into the update to execute.
        /// </summary>
        private readonly Dictionary<string, GameWorldUpdateEvent> worldUpdates;
        /// <summary>
        /// Revision links from one revision to the next; a FromRevision holds one ToRevision, and a
        /// later update that names another one counts as a conflict.
        /// </summary>
        private readonly Dictionary<string, string> worldUpdatesChains;
        /// <summary>
        /// Local updates waiting for the next delayed flush by BatchAndSendGameWorldUpdates.
        /// </summary>
        private readonly Queue<GameWorldUpdateRequest> worldUpdateSendQueue;
        /// <summary>
        /// The pending delayed flush; while it is not completed, new local updates only join the
        /// queue.
        /// </summary>
        private Promise worldUpdateSendTask;
        private IServiceProvider serviceProvider;
        /// <summary>
        /// Raised only when the connection drops after the first load has finished, so the
        /// reconnect handler knows to ask for the state.
        /// </summary>
        private bool lostConnection;
        private SyncState syncState;

        public PlayerRoomClient(string roomId, PlayerApi playerApi) :
            base(roomId, playerApi)
        {
            if (roomId == null) throw new ArgumentNullException("roomId");
            if (playerApi == null) throw new ArgumentNullException("playerApi");

            this.EventQueue = new EventQueue();
            this.worldUpdates = new Dictionary<string, GameWorldUpdateEvent>(StringComparer.OrdinalIgnoreCase);
            this.worldUpdatesChains = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            this.worldUpdateSendQueue = new Queue<GameWorldUpdateRequest>();
            this.loadPromise = new Promise();
            this.syncState = SyncState.Created;
        }

        #region Properties

        public bool IsCheatsEnabled { get; private set; }

        public GameWorld GameWorld { get; private set; }

        public EventQueue EventQueue { get; private set; }

        public CommandProcessor CommandProcessor { get; private set; }

        #endregion

        /// <summary>
        /// Routes one server message to its handler and finishes the returned promise before
        /// returning; its result is always null. A handler that throws fails the promise instead of
        /// throwing to the caller, but a null message still throws directly. Unknown types are only
        /// logged.
        /// </summary>
        public override Promise<object> AcceptMessageAsync(object messageContent)
        {
            if (messageContent == null) throw new ArgumentNullException("messageContent");

            var promise = new Promise<object>();
            object result = null;
            try
            {
                if (messageContent is GameWorldStateEvent)
                    this.OnGameWorldState(messageContent as GameWorldStateEvent);
                else if (messageContent is GameWorldUpdateEvent)
                    this.OnGameWorldUpdate(messageContent as GameWorldUpdateEvent);
                else if (messageContent is PlayerNotificationAddedEvent)
                    this.OnNotificationAdded(messageContent as PlayerNotificationAddedEvent);
                else if (messageContent is PlayerChallengedEvent)
                    this.OnChallenged(messageContent as PlayerChallengedEvent);
                else if (messageContent is ServerMessageEvent)
                {
                    if (this.Log.IsDebugEnabled) this.Log.Debug("ServerMessageEvent " + (messageContent as ServerMessageEvent));
                }
                else
                {
                    if (this.Log.IsWarnEnabled) this.Log.Warn(string.Format("Unknown message type '{0}' received from server.", messageContent));
                }

                promise.SetResult(result);
            }
            catch (Exception ex)
            {
                promise.SetFailed(ex);
            }

            return promise;
        }

        /// <summary>
        /// Events raised by the base class go into the same queue as server events, so the game
        /// reads all of them from EventQueue.
        /// </summary>
        protected override void EmitEvent(IEvent eventToEmit)
        {
            this.EventQueue.Enqueue(eventToEmit);
        }

        private void OnGameWorldUpdate(GameWorldUpdateEvent worldUpdate)
        {
            if (this.Log.IsDebugEnabled)
                this.Log.Debug(string.Format("{0} event received. FromRevision: {1}, ToRevision: {2}, Command: {3}.", worldUpdate.GetType().Name, worldUpdate.FromRevision, worldUpdate.ToRevision, worldUpdate.Command));

            // While a conflict or error reload is pending, further updates are dropped; the full
            // state that follows replaces whatever they would have built.
            if (this.syncState == SyncState.Conflict || this.syncState == SyncState.Error) return;

            if (this.EventQueue != null)
                this.EventQueue.Enqueue(worldUpdate);
            var nextRevision = default(string);
            // A FromRevision already linked to a different ToRevision means two histories split at
            // one revision, e.g. a local command took A to B while the server reports A to C; the
            // links are discarded and a full state is requested.
            if (this.worldUpdatesChains.TryGetValue(worldUpdate.FromRevision, out nextRevision) && !string.Equals(nextRevision, worldUpdate.ToRevision))
            {
                this.syncState = SyncState.Conflict;
                this.ReloadWorld(force: true);
                return;
            }
            else
            {
                // A FromRevision not yet seen means the server has moved past what is known
                // locally; TryApplyUpdates sets Actual again once nothing more can be applied.
                if (!this.worldUpdatesChains.ContainsKey(worldUpdate.FromRevision)) this.syncState = SyncState.Behind;
            }

            // Storing both the link and the update lets updates that arrive out of order wait
            // until the gap before them is filled.
            this.worldUpdatesChains[worldUpdate.FromRevision] = worldUpdate.ToRevision;
            this.worldUpdates[worldUpdate.ToRevision] = worldUpdate;

            this.TryApplyUpdates();
        }

        private void OnGameWorldState(GameWorldStateEvent worldState)
        {
            if (this.Log.IsDebugEnabled)
                this.Log.Debug(string.Format("{0} event received. Info: {1}, Cheats: {2}, Time: {3}",
                    worldState.GetType().Name, worldState.GameWorld.Info,
                    worldState.IsCheatsEnabled, worldState.GameTime));

            // The cheat flag is copied, and its event raised, only when it changes.
            if (worldState.IsCheatsEnabled != this.IsCheatsEnabled)
            {
                this.IsCheatsEnabled = worldState.IsCheatsEnabled;
                this.EmitEvent(new CheatModeChangedEvent(this.IsCheatsEnabled));
            }

            // A state at the revision we already hold is skipped unless a forced reload is pending,
            // so a reconnect reply at our current revision keeps pending local updates and the
            // command processor.
            if (this.GameWorld != null && this.GameWorld.Revision == worldState.GameWorld.Info.Revision &&
                this.syncState != SyncState.Conflict && this.syncState != SyncState.Error) return;

            // Links and updates stored for the previous copy are discarded before the world is
            // rebuilt.
            this.worldUpdatesChains.Clear();
            this.worldUpdates.Clear();

            this.GameWorld = worldState.GameWorld.ToGameWorld(this.serviceProvider);
            // The new processor starts at the state's time and revision and reports each command
            // back through OnCommandExecuted.
            this.CommandProcessor = new CommandProcessor(this.serviceProvider, this.GameWorld.Time, this.GameWorld.Revision, OnCommandExecuted);
            this.syncState = SyncState.Actual;

            // Game time only moves forward: a later server clock is taken, an earlier one is
            // ignored.
            if (worldState.GameTime > this.GameWorld.Time.Span) this.GameWorld.Time.Span = worldState.GameTime;
            if (this.EventQueue != null)
                this.EventQueue.Enqueue(worldState);
            this.TryApplyUpdates();

            // Completes the promise returned by LoadWorld on the first state; the Try form is used
            // because every later state passes here too.
            this.loadPromise.TrySetCompleted();
        }

        private void OnNotificationAdded(PlayerNotificationAddedEvent notificationAdded)
        {
            if (this.Log.IsDebugEnabled)
                this.Log.Debug(string.Format("{0} event received. Value: {1}", notificationAdded.GetType().Name, notificationAdded));

            if (this.EventQueue != null)
                this.EventQueue.Enqueue(notificationAdded);
        }

        private void OnChallenged(PlayerChallengedEvent challenged)
        {
            if (this.Log.IsDebugEnabled)
                this.Log.Debug(string.Format("{0} event received. Value: {1}", challenged.GetType().Name, challenged));

            if (this.EventQueue != null)
                this.EventQueue.Enqueue(challenged);
        }

        /// <summary>
        /// Starts the one-time load by storing the service provider used to build worlds and
        /// command processors, then asking for a full state with no known revision. The returned
        /// promise completes when OnGameWorldState first builds the world, and a second call throws
        /// because the state is no longer Created.
        /// </summary>
        public Promise LoadWorld(IServiceProvider serviceProvider)
        {
            if (serviceProvider == null) throw new ArgumentNullException("serviceProvider");
            if (this.syncState != SyncState.Created) throw new InvalidOperationException(string.Format("{0} is already loading or loaded.", this.GetType().Name));

            this.syncState = SyncState.Loading;
            this.serviceProvider = serviceProvider;
            this.ReloadWorld(force: true);
            return this.loadPromise;
        }

        public Promise<MissionRoomResponse> RequestMissionRoom(TimeSpan timeout = default(TimeSpan))
        {
            var request = new MissionRoomRequest();
            return this.SendRequestAsync<MissionRoomResponse>(request, timeout);
        }

        /// <summary>
        /// Null filters are passed on unchanged, as is a timeout left at its default.
        /// </summary>
        public Promise<NotificationFeedResponse> RequestNotifications(DateTime? fromTime, DateTime? toTime, int? limitCount, TimeSpan timeout = default(TimeSpan))
        {
            var request = new NotificationFeedRequest
            {
                FromTime = fromTime,
                ToTime = toTime,
                LimitCount = limitCount
            };
            return this.SendRequestAsync<NotificationFeedResponse>(request, timeout);
        }

        /// <summary>
        /// Walks the links from the world's current revision, executing one update per step, so
        /// each step depends on the command moving GameWorld.Revision on. E.g. a world at R1 with
        /// links R1 to R2 and R2 to R3 applies both and stops at R3. Nothing happens before the
        /// first state has built a world.
        /// </summary>
        private void TryApplyUpdates()
        {
            if (this.GameWorld == null) return;

            while (true)
            {
                var nextRevision = this.GameWorld.Revision;
                var toRevision = default(string);
                var worldUpdate = default(GameWorldUpdateEvent);

                // Stops at a missing link or a link whose update is absent; a later update can
                // fill the gap and call this again.
                if (!this.worldUpdatesChains.TryGetValue(nextRevision, out toRevision) || !this.worldUpdates.TryGetValue(toRevision, out worldUpdate))
                    break;

                try
                {
                    this.CommandProcessor.Execute(worldUpdate.Command, worldUpdate.Timestamp, toRevision: worldUpdate.ToRevision);
                }
                catch (Exception ex)
                {
                    if (this.Log.IsWarnEnabled)
                        this.Log.Warn(string.Format("Failed to apply world update from revision '{0}' to revision '{1}' by command '{2}':\r\n{3}",
                            worldUpdate.FromRevision, worldUpdate.ToRevision, worldUpdate.Command, ex));

                    // A command that throws leaves the copy unreliable, so applying stops and a
                    // forced reload follows.
                    this.syncState = SyncState.Error;
                    this.ReloadWorld(force: true);
                    return;
                }
            }

            // no more world updatess left to apply.
            if (this.syncState == SyncState.Behind || this.syncState == SyncState.Ahead)
                this.syncState = SyncState.Actual;
        }

        /// <summary>
        /// Called back by the CommandProcessor created in OnGameWorldState.
        /// </summary>
        private void OnCommandExecuted(object sender, CommandExecutedArgs args)
        {
            // A GameWorldCorruptionException forces a full reload; other unsuccessful commands are
            // simply ignored.
            if (args.Error is GameWorldCorruptionException)
            {
                this.syncState = SyncState.Error;
                this.ReloadWorld(true);
                return;
            }

            if (!args.IsSuccessfull) return;

            this.GameWorld.OnCommandExecuted(sender, args);
            this.EventQueue.Enqueue(new CommandExecutedEvent(args));
            this.EventQueue.Enqueue(args.Context.Events);

            if (this.Log.IsInfoEnabled)
                this.Log.Info(string.Format("command: <color=navy>{0}</color> ({1}) has been executed.{2}{2}Events: {2}{3}{2}", args.Command.GetType().Name, args.Command, Environment.NewLine,
                    string.Join(Environment.NewLine, args.Context.Events.Select(e => "    " + e).ToArray())));

            // As with states, game time here is only moved forward.
            if (args.Context.Time.Span > this.GameWorld.Time.Span) this.GameWorld.Time.Span = args.Context.Time.Span;

            // A FromRevision that already has a link means the command came from a stored update,
            // since TryApplyUpdates runs only linked ones, so it is not sent back; otherwise it is
            // a local command.
            if (this.worldUpdatesChains.ContainsKey(args.Context.FromRevision)) return;

            var fromRevision = args.Context.FromRevision;
            var toRevision = args.Context.ToRevision;
            var gameTime = args.Context.Time.Span;
            var command = args.Command;

            this.SendGameWorldUpdate(new GameWorldUpdateRequest
            {
                Command = command,
                GameTime = gameTime,
                FromRevision = fromRevision,
                ToRevision = toRevision
            });

            // The local step is stored like a received one, so a server update naming the same
            // FromRevision with another ToRevision is caught as a conflict in OnGameWorldUpdate.
            this.worldUpdatesChains[fromRevision] = toRevision;
            this.worldUpdates[toRevision] = new GameWorldUpdateEvent(fromRevision, toRevision, gameTime, DateTime.UtcNow, command);
            this.syncState = SyncState.Ahead;
        }

        /// <summary>
        /// Asks the server for the world state. With force, the processor is disposed, all links
        /// are dropped and LastKnownRevision is null, asking for a full state; without it the
        /// current revision is sent. The reply arrives as a GameWorldStateEvent, and until then
        /// Conflict or Error keeps updates from being applied.
        /// </summary>
        private void ReloadWorld(bool force = false)
        {
            if (this.GameWorld != null)
            {
                if (this.Log.IsWarnEnabled)
                {
                    if (force) this.Log.Warn(string.Format("Player GameWorld revision '{0}'[{1}] is out of sync. Requesting state from server.",
                        this.GameWorld.Revision, this.syncState));
                }

                if (this.Log.IsWarnEnabled && !force)
                    this.Log.Warn(string.Format("Player GameWorld revision '{0}'[{1}] is stale. Requesting actual state from server.",
                        this.GameWorld.Revision, this.syncState));
            }

            if (force)
            {
                if (this.CommandProcessor != null) this.CommandProcessor.Dispose();

                this.worldUpdatesChains.Clear();
                this.worldUpdates.Clear();
            }

            this.SendEvent(new GameWorldStateRequest
            {
                LastKnownRevision = force || this.GameWorld == null ? null : this.GameWorld.Revision
            });
        }

        /// <summary>
        /// Queues a local update and starts a two-second delayed flush unless one is already
        /// pending, so commands made close together go out together.
        /// </summary>
        private void SendGameWorldUpdate(GameWorldUpdateRequest gameWorldUpdateRequest)
        {
            this.worldUpdateSendQueue.Enqueue(gameWorldUpdateRequest);

            if (this.worldUpdateSendTask != null && !this.worldUpdateSendTask.IsCompleted) return;
            this.worldUpdateSendTask = Promise.Delayed(TimeSpan.FromSeconds(2))
                                              .ContinueWith(this.BatchAndSendGameWorldUpdates);
        }

        /// <summary>
        /// Sends whatever the queue holds when the delay ends: nothing when it is empty, a plain
        /// request for one, otherwise batches of at most 100. E.g. 250 queued go out as 100, 100
        /// and 50; 101 go out as 100 and then a batch holding one.
        /// </summary>
        private void BatchAndSendGameWorldUpdates(Promise _)
        {
            switch (this.worldUpdateSendQueue.Count)
            {
                case 0:
                    break;
                case 1:
                    this.SendEvent(this.worldUpdateSendQueue.Dequeue());
                    break;
                default:
                    while (this.worldUpdateSendQueue.Count > 0)
                    {
                        if (this.worldUpdateSendQueue.Count > 100)
                        {
                            var updates = new GameWorldUpdateRequest[100];
                            for (int i = 0; i < updates.Length; i++)
                                updates[i] = this.worldUpdateSendQueue.Dequeue();
                            this.SendEvent(new BatchGameWorldUpdatesRequest(updates));
                        }
                        else
                        {
                            var updates = this.worldUpdateSendQueue.ToArray();
                            this.worldUpdateSendQueue.Clear();
                            this.SendEvent(new BatchGameWorldUpdatesRequest(updates));
                        }
                    }
                    break;
            }
        }

        protected override void OnConnectionLost(object sender, ConnectionEventArgs eventArgs)
        {
            if (this.loadPromise.IsCompleted) this.lostConnection = true;
        }

        /// <summary>
        /// After a drop, asks for the state at the current revision without force; GameWorld is set
        /// because the flag is only raised after loading completed. A reply at that same revision
        /// leaves the world as it is.
        /// </summary>
        protected override void OnConnectionEstablished(object sender, ConnectionEventArgs eventArgs)
        {
            if (this.lostConnection)
            {
                this.SendEvent(new GameWorldStateRequest { LastKnownRevision = this.GameWorld.Revision });
            }
            this.lostConnection = false;
        }

        /// <summary>
        /// Base disposal runs first, unhooking the connection handlers and raising Disposed; then
        /// the processor is disposed and the event queue gets a final Update before its subscribers
        /// are removed.
        /// </summary>
        protected override void Dispose(bool isDisposed)
        {
            base.Dispose(isDisposed);

            if (CommandProcessor != null) CommandProcessor.Dispose();

            if (EventQueue != null)
            {
                EventQueue.Update();
                EventQueue.UnsubscribeAll();
            }
        }

        /// <summary>
        /// Created until LoadWorld, Loading until the first state, Actual after a state or once the
        /// links are used up, Ahead after a local command, Behind after an unseen server link,
        /// Conflict or Error while a forced reload is pending.
        /// </summary>
        private enum SyncState
        {
            Created,
            Loading,
            Actual,
            Ahead,
            Behind,
            Conflict,
            Error
        }
    }
}
