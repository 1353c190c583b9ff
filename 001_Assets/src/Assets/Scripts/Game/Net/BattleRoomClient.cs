/*
 * Keeps a local copy of a battle game world in step with a server by routing room messages to
 * handlers, linking revision-to-revision updates, and asking for full state again when the links
 * break. World state messages rebuild GameWorld and CommandProcessor, while world updates are
 * stored in two revision-keyed dictionaries and replayed by TryApplyUpdates. Commands that run
 * locally come back through OnCommandExecuted, which sends them to the server and records them in
 * the same links, so a command replayed from a server update is not sent back. LoadWorld may run
 * only once; it stores the service provider used to build the world and sends the first state
 * request. syncState records whether the copy is current, ahead, behind or waiting for a reload.
 */
using System;
using System.Collections.Generic;
using Assets.Plugins.Async;
using Assets.Scripts.Game.Commands;
using Assets.Scripts.Game.Events;
using Evrino.MadDogs.Game;
using Evrino.MadDogs.Game.Commands;
using UnityEngine;
using Evrino.MadDogs.Server.Api.Channels.BattleRoom;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.Game.Components.Tactical;

namespace Assets.Scripts.Game.Net
{
    public sealed class BattleRoomClient : RoomClient
    {
        /// <summary>
        /// Loading is set by LoadWorld. Actual is set after a state load, or when TryApplyUpdates
        /// finishes while Behind or Ahead. Ahead is set after a local command is sent, and Behind
        /// when a server update adds a new link. Conflict and Error make OnGameWorldUpdate drop
        /// updates until OnGameWorldState resets to Actual.
        /// </summary>
        private enum SyncState
        {
            Created,
            Loading,
            Actual,
            Ahead,
            Behind,
            Conflict,
            Error,
        }

        /// <summary>
        /// Completed after the first world state is applied; TrySetCompleted is used because later
        /// reloads pass through the same path.
        /// </summary>
        private readonly Promise loadPromise;
        private readonly Promise<BattleResolutionEvent> resolvedPromise;
        private readonly Promise<BattleInitializationEvent> initializePromise;
        /// <summary>
        /// Pending updates keyed by their ToRevision; entries stay after they are applied and are
        /// cleared only on a state load or a forced reload.
        /// </summary>
        private readonly Dictionary<string, GameWorldUpdateEvent> worldUpdates;
        /// <summary>
        /// Links each FromRevision to the ToRevision that follows it; TryApplyUpdates walks these
        /// links, and OnGameWorldUpdate uses them to detect forks.
        /// </summary>
        private readonly Dictionary<string, string> worldUpdatesChains;

        /// <summary>
        /// Null until LoadWorld runs; both GameWorld and CommandProcessor are built with it.
        /// </summary>
        private IServiceProvider serviceProvider;
        /// <summary>
        /// Set only when the connection drops after loading has completed, so a reconnect before
        /// the first load sends no extra request.
        /// </summary>
        private bool lostConnection;
        private SyncState syncState;

        public BattleRoomClient(string roomId, PlayerApi playerApi)
            : base(roomId, playerApi)
        {
            if (roomId == null) throw new ArgumentNullException("roomId");
            if (playerApi == null) throw new ArgumentNullException("playerApi");

            EventQueue = new EventQueue();
            // Revision keys in both dictionaries are compared ignoring case.
            worldUpdates = new Dictionary<string, GameWorldUpdateEvent>(StringComparer.OrdinalIgnoreCase);
            worldUpdatesChains = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            loadPromise = new Promise();
            resolvedPromise = new Promise<BattleResolutionEvent>();
            initializePromise = new Promise<BattleInitializationEvent>();
            syncState = SyncState.Created;
        }

        public bool IsCheatsEnabled { get; private set; }
        public OpponentInfo[] Opponents
        {
            // Null until a BattleInitializationEvent has completed initializePromise.
            get { return initializePromise.IsCompleted ? initializePromise.GetResult().Opponents : null; }
        }
        public string MissionTemplateId
        {
            get { return initializePromise.IsCompleted ? initializePromise.GetResult().MissionTemplateId : null; }
        }
        public TeamId WinningTeam
        {
            // Default TeamId until a BattleResolutionEvent arrives.
            get { return resolvedPromise.IsCompleted ? resolvedPromise.GetResult().WinningTeam : default(TeamId); }
        }
        public GameWorld GameWorld { get; private set; }
        public CommandProcessor CommandProcessor { get; private set; }
        public EventQueue EventQueue { get; private set; }
        public Promise Initialization { get { return initializePromise; } }
        public Promise Resolution { get { return resolvedPromise; } }
        public Promise Loading { get { return loadPromise; } }

        /// <summary>
        /// Types are tested in a fixed order and the first match wins; unknown types are only
        /// logged. The result is always null. A null message throws at once, but an exception from
        /// a handler fails the returned promise instead of propagating.
        /// </summary>
        public override Promise<object> AcceptMessageAsync(object messageContent)
        {
            if (messageContent == null) throw new ArgumentNullException("messageContent");

            var returnPromise = new Promise<object>();
            object result = null;
            try
            {
                var initialized = messageContent as BattleInitializationEvent;
                if (initialized != null)
                {
                    OnInitialization(initialized);
                }
                else
                {
                    var worldState = messageContent as GameWorldStateEvent;
                    if (worldState != null)
                    {
                        OnGameWorldState(worldState);
                    }
                    else
                    {
                        var worldUpdate = messageContent as GameWorldUpdateEvent;
                        if (worldUpdate != null)
                        {
                            OnGameWorldUpdate(worldUpdate);
                        }
                        else
                        {
                            var heartbeat = messageContent as BattleHeartbeatEvent;
                            if (heartbeat != null)
                            {
                                OnHeartbeat(heartbeat);
                            }
                            else
                            {
                                var resolved = messageContent as BattleResolutionEvent;
                                if (resolved != null)
                                {
                                    OnResolution(resolved);
                                }
                                else
                                {
                                    var playerConnected = messageContent as BattlePlayerConnectionEvent;
                                    if (playerConnected != null)
                                    {
                                        OnPlayerConnection(playerConnected);
                                    }
                                    else
                                    {
                                        var playerDisconnected = messageContent as BattlePlayerDisconnectionEvent;
                                        if (playerDisconnected != null)
                                        {
                                            OnPlayerDisconnection(playerDisconnected);
                                        }
                                        else if (Log.IsWarnEnabled)
                                        {
                                            Log.Warn(string.Format("Unknown message type '{0}' received from server.", messageContent));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                returnPromise.SetResult(result);
            }
            catch (Exception ex)
            {
                returnPromise.SetFailed(ex);
            }

            return returnPromise;
        }
        /// <summary>
        /// Sends events raised by the base class or by this class into the same queue as server
        /// messages.
        /// </summary>
        protected override void EmitEvent(IEvent eventToEmit)
        {
            EventQueue.Enqueue(eventToEmit);
        }

        private void OnInitialization(BattleInitializationEvent initialized)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug(string.Format(
                    "{0} event received. Opponents:\r\n{1}.",
                    initialized.GetType().Name,
                    string.Join("\r\n", Array.ConvertAll(initialized.Opponents, o => o.ToString()))
                ));
            }

            if (EventQueue != null) { EventQueue.Enqueue(initialized); }

            initializePromise.TrySetResult(initialized);
        }
        private void OnGameWorldUpdate(GameWorldUpdateEvent worldUpdate)
        {
            // While a reload is pending after a conflict or error, updates are discarded without
            // being queued, because they would chain from a world that is about to be replaced.
            if (syncState == SyncState.Conflict || syncState == SyncState.Error)
            {
                return;
            }

            if (EventQueue != null) { EventQueue.Enqueue(worldUpdate); }

            string oldFromRevision;
            // A fork occurs when the same FromRevision already leads somewhere else. For example,
            // if the links hold A->B and the server sends A->C, the histories disagree, so stored
            // updates are dropped and full state is requested. A repeated A->B passes this check.
            if (worldUpdatesChains.TryGetValue(worldUpdate.FromRevision, out oldFromRevision) && !string.Equals(oldFromRevision, worldUpdate.ToRevision))
            {
                syncState = SyncState.Conflict;
                ReloadWorld(true);
                return;
            }
            // A link not seen before means the server is ahead of us. A link that was already
            // recorded, such as the server echoing our own sent command, leaves syncState as it
            // is.
            if (!worldUpdatesChains.ContainsKey(worldUpdate.FromRevision)) { syncState = SyncState.Behind; }
            worldUpdatesChains[worldUpdate.FromRevision] = worldUpdate.ToRevision;
            worldUpdates[worldUpdate.ToRevision] = worldUpdate;

            // Updates that arrive out of order wait in the dictionaries until the missing link
            // arrives.
            TryApplyUpdates();
        }
        private void OnGameWorldState(GameWorldStateEvent worldState)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug(string.Format(
                    "{0} event received. Info: {1}, Cheats: {2}, Time: {3}",
                    worldState.GetType().Name, worldState.GameWorld.Info, worldState.IsCheatsEnabled, worldState.GameTime
                ));
            }

            // The cheat flag is compared before the revision check, so a change is reported even
            // when the world is kept.
            if (worldState.IsCheatsEnabled != IsCheatsEnabled)
            {
                IsCheatsEnabled = worldState.IsCheatsEnabled;

                EmitEvent(new CheatModeChangedEvent(IsCheatsEnabled));
            }

            // If the world is already at this revision and no conflict or error is pending, the
            // current world and its queued updates are kept. A Conflict or Error forces a rebuild
            // even at the same revision.
            if (GameWorld != null && GameWorld.Revision == worldState.GameWorld.Info.Revision && syncState != SyncState.Conflict && syncState != SyncState.Error)
            {
                return;
            }

            // we have successfully loaded GameWorld
            worldUpdates.Clear();
            // Pending updates belonged to the replaced world; updates that arrive later are linked
            // from the new world's revision.
            worldUpdatesChains.Clear();

            GameWorld = worldState.GameWorld.ToGameWorld(serviceProvider);
            // The new processor starts at the loaded world's time and revision and reports back
            // through OnCommandExecuted.
            CommandProcessor = new CommandProcessor(serviceProvider, GameWorld.Time, GameWorld.Revision, OnCommandExecuted);
            syncState = SyncState.Actual;

            // move game time forward in respect to network latency
            if (worldState.GameTime > GameWorld.Time.Span)
            {
                // Time only moves forward. For example, a snapshot at 10.0s with a server game
                // time of 10.3s is set to 10.3s, but a lower server time is ignored.
                GameWorld.Time.Span = worldState.GameTime;
            }

            if (EventQueue != null) { EventQueue.Enqueue(worldState); }

            // try to apply updates we already received
            TryApplyUpdates();

            // Completed only after stored updates have been replayed.
            loadPromise.TrySetCompleted();
        }
        private void OnHeartbeat(BattleHeartbeatEvent heartbeat)
        {
            if (EventQueue != null) { EventQueue.Enqueue(heartbeat); }

            // our world state is stale, so we need to request the last known world update from server
            if (GameWorld != null && GameWorld.Revision != heartbeat.WorldRevision && !worldUpdatesChains.ContainsKey(heartbeat.WorldRevision))
            {
                ReloadWorld(false);
            }
        }
        private void OnResolution(BattleResolutionEvent battleResolvedEvent)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug(string.Format(
                    "{0} event received. WinningTeam: {1}.",
                    battleResolvedEvent.GetType().Name, battleResolvedEvent.WinningTeam
                ));
            }

            if (EventQueue != null) { EventQueue.Enqueue(battleResolvedEvent); }

            resolvedPromise.TrySetResult(battleResolvedEvent);
        }
        private void OnPlayerDisconnection(BattlePlayerDisconnectionEvent playerDisconnection)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug(string.Format(
                    "{0} event received. Account Id: {1}, Time Till Force Defeat: {2}.",
                    playerDisconnection.GetType().Name, playerDisconnection.PlayerAccountId, playerDisconnection.TimeTillForceDefeat
                ));
            }

            if (EventQueue != null) { EventQueue.Enqueue(playerDisconnection); }
        }
        private void OnPlayerConnection(BattlePlayerConnectionEvent playerConnection)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug(string.Format(
                    "{0} event received. Account Id: {1}.",
                    playerConnection.GetType().Name, playerConnection.PlayerAccountId
                ));
            }

            if (EventQueue != null) { EventQueue.Enqueue(playerConnection); }
        }

        public Promise LoadWorld(IServiceProvider serviceProvider)
        {
            if(serviceProvider == null) throw new ArgumentNullException("serviceProvider");
            // Any state other than Created throws, so a second call fails even if the first load
            // never finished.
            if (syncState != SyncState.Created) { throw new InvalidOperationException(string.Format("{0} is already loading or loaded.", GetType().Name)); }

            syncState = SyncState.Loading;
            this.serviceProvider = serviceProvider;
            // With no world yet, this sends a request with no last known revision and
            // IsInitialization set to true, and logs no warning.
            ReloadWorld(true);

            return loadPromise;
        }
        protected override void OnConnectionLost(object sender, ConnectionEventArgs eventArgs)
        {
            // A loss before loading completes is not flagged.
            if (loadPromise.IsCompleted)
            {
                // wait for heartbeat to get info about what was missed
                lostConnection = true;
            }
        }
        protected override void OnConnectionEstablished(object sender, ConnectionEventArgs eventArgs)
        {
            if (lostConnection)
            {
                // GameWorld is not null here, because lostConnection is set only after loadPromise
                // completes, which happens after GameWorld is assigned.
                SendEvent(new GameWorldStateRequest { LastKnownRevision = GameWorld.Revision });
            }

            lostConnection = false;
        }
        /// <summary>
        /// Follows the links from the current revision. For example, at revision A with links
        /// A-&gt;B and B-&gt;C and both updates stored, it executes B's command and then C's, and
        /// stops at C because C has no link. The loop ends only when a lookup fails, so executing
        /// an update must move GameWorld.Revision past currentRevision.
        /// </summary>
        private void TryApplyUpdates()
        {
            if (GameWorld == null)
            {
                return;
            }

            while (true)
            {
                var currentRevision = GameWorld.Revision;
                string nextRevision;
                GameWorldUpdateEvent worldUpdate;

                // Stops when the next link or its stored update is missing; a later update or
                // state load resumes the walk.
                if (!worldUpdatesChains.TryGetValue(currentRevision, out nextRevision) || !worldUpdates.TryGetValue(nextRevision, out worldUpdate))
                {
                    break;
                }

                try
                {
                    CommandProcessor.Execute(worldUpdate.Command, worldUpdate.Timestamp, worldUpdate.ToRevision);
                }
                catch (Exception ex)
                {
                    if (Log.IsWarnEnabled)
                    {
                        Log.Warn(string.Format(
                            "Failed to apply world update from revision '{0}' to revision '{1}' by command '{2}':\r\n{3}",
                            worldUpdate.FromRevision, worldUpdate.ToRevision, worldUpdate.Command, ex
                        ));
                    }

                    // A failed replay discards all pending updates through a forced reload, and
                    // Error blocks new updates until fresh state arrives.
                    syncState = SyncState.Error;
                    ReloadWorld(true);
                    return;
                }
            }

            // Only Behind and Ahead are reset once the chain is drained. Loading, Conflict and
            // Error are left for OnGameWorldState to clear.
            if (syncState == SyncState.Behind || syncState == SyncState.Ahead)
            {
                syncState = SyncState.Actual;
            }
        }
        /// <summary>
        /// Also called for commands replayed by TryApplyUpdates. Those already have a link from
        /// their FromRevision, which is why they are processed locally but not sent again.
        /// </summary>
        private void OnCommandExecuted(object sender, CommandExecutedArgs args)
        {
            // Corruption forces a full reload. Other failures fall through to the next check and
            // are ignored.
            if (args.Error is GameWorldCorruptionException)
            {
                syncState = SyncState.Error;
                ReloadWorld(true);
                return;
            }

            if (!args.IsSuccessfull)
            {
                return;
            }

            // The world is updated before the events are queued, so queue consumers see the
            // post-command world.
            GameWorld.OnCommandExecuted(sender, args);
            EventQueue.Enqueue(new CommandExecutedEvent(args));
            EventQueue.Enqueue(args.Context.Events);

            if (Log.IsInfoEnabled)
            {
                Log.Info(string.Format(
                    "command: <color=navy>{0}</color> ({1}) has been executed.{2}{2}Events: {2}{3}{2}",
                    args.Command.GetType().Name,
                    args.Command,
                    Environment.NewLine,
                    string.Join(Environment.NewLine, System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(args.Context.Events, e => "    " + e)))
                ));
            }

            // move game time forward in respect to processing latency
            if (args.Context.Time.Span > GameWorld.Time.Span)
            {
                // As with state loads, time only moves forward.
                GameWorld.Time.Span = args.Context.Time.Span;
            }

            // we don't need to send updates while receiving from server
            if (worldUpdatesChains.ContainsKey(args.Context.FromRevision))
            {
                return;
            }

            var fromRevision = args.Context.FromRevision;
            var toRevision = args.Context.ToRevision;
            var gameTime = args.Context.Time.Span;
            var command = args.Command;

            // The local command is reported with its game time and the revision link it produced.
            SendEvent(new GameWorldUpdateRequest
            {
                Command = command,
                GameTime = gameTime,
                FromRevision = fromRevision,
                ToRevision = toRevision,
            });
            // Recording the link lets the server's echo of the same link pass the fork check, and
            // lets a heartbeat still at the FromRevision count as known. The stored event's
            // timestamp is local UTC time.
            worldUpdatesChains[fromRevision] = toRevision;
            worldUpdates[toRevision] = new GameWorldUpdateEvent(fromRevision, toRevision, gameTime, DateTime.UtcNow, command);
            syncState = SyncState.Ahead;
        }
        /// <summary>
        /// A forced reload disposes the processor, drops all pending updates and requests state
        /// with no last known revision. A non-forced reload keeps everything and sends the current
        /// revision. IsInitialization is true only when no world exists yet.
        /// </summary>
        private void ReloadWorld(bool force)
        {
            if (GameWorld != null)
            {
                if (Log.IsWarnEnabled && force)
                {
                    Log.Warn(string.Format(
                        "Battle GameWorld revision '{0}' is out of sync. Requesting state from server.",
                        GameWorld.Revision
                    ));
                }
                if (Log.IsWarnEnabled && !force)
                {
                    Log.Warn(string.Format(
                        "Battle GameWorld revision '{0}' is stale. Requesting actual state from server.",
                        GameWorld.Revision
                    ));
                }
            }

            if (force)
            {
                // Dispose command processor; a new one is created when the world state arrives
                if (CommandProcessor != null) { CommandProcessor.Dispose(); }
                worldUpdatesChains.Clear();
                worldUpdates.Clear();
            }

            SendEvent(new GameWorldStateRequest { LastKnownRevision = force || GameWorld == null ? null : GameWorld.Revision, IsInitialization = GameWorld == null });
        }


        /// <summary>
        /// EventQueue.Update runs before UnsubscribeAll, so whatever Update does with queued events
        /// happens while subscribers are still attached.
        /// </summary>
        protected override void Dispose(bool isDisposed)
        {
            base.Dispose(isDisposed);

            if (CommandProcessor != null) { CommandProcessor.Dispose(); }
            if (EventQueue != null)
            {
                EventQueue.Update();
                EventQueue.UnsubscribeAll();
            }
        }
    }
}
