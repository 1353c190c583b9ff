/*
 * Plays game events from the tactical game's event queue as view action sequences, frame by frame.
 * Offer wraps each event with EventWrapper.Create, tagging it with a link id and the command
 * counter, and queues it in events. The Update coroutine starts a queued wrapper only when no
 * sequence of its link is still running, unless the wrapper is flagged immediatelly, and then
 * advances every running sequence once per frame. linkCountEventInProcess is the shared gate:
 * starting raises a link's count, and completion in Update or removal in RemoveActions lowers it,
 * so events of one link play in order while different links run side by side.
 */
using System;
using Evrino.MadDogs.Game.Components.Tactical;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.Server.Api.Channels.BattleRoom;
using Game.Tactical.View;
using Evrino.MadDogs;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Game.Events;
using Assets.Plugins.Logs;

public class EventQueueHandler : IEventSubscriber {
    /// <summary>
    /// Per link id, the number of started sequences not yet finished; while it is above zero,
    /// queued wrappers of that link wait.
    /// </summary>
    Dictionary<string, int> linkCountEventInProcess = new Dictionary<string, int>();
    List<SequenceOfAction> actionsInProcess = new List<SequenceOfAction>();
    List<ReplaceAction> replaceActionOnExecute = new List<ReplaceAction>();

    private CommandExecutedEvent lastCommand;
    public List<EventWrapper> events = new List<EventWrapper>();
    private TacticalViewInstance tvi;
    /// <summary>
    /// Fallback link id for newly wrapped events; Offer updates it from command batches and from
    /// wrapped events.
    /// </summary>
    private string lastLinkId;
    private uint commandId = 0;

    public EventQueueHandler(TacticalViewInstance viewinstance) {
        tvi = viewinstance;
        if (tvi.tacticalGame != null)
            tvi.tacticalGame.EventQueue.Subscribe("TACTICALVIEW_INSTANCE", this);
        tvi.StartCoroutine(Update());
    }

    static readonly ILog _log = UnityLogManager.Default.GetLogger(typeof(EventQueueHandler));
    public void Log() {
        _log.Debug("events: " + events.Count + " actionsInProcess " + actionsInProcess.Count + " ***********************************************************************************************************");
        for (int i = 0; i < events.Count; i++) {
            var _evt = events[i].isWithdrawn ? "null" : events[i].evt.ToString();
            var _sourceId = events[i].isWithdrawn ? "null" : events[i].sourceId;
            _log.Debug(_sourceId + " " + i + " " + _evt);
        }
        _log.Debug("actions -----------------------------------------------------------------------------------------------------------------------");
        for (int i = 0; i < actionsInProcess.Count; i++) {
            _log.Debug(actionsInProcess[i].evt.linkId + " " + actionsInProcess[i].evt.sourceId + " :  " + actionsInProcess[i].evt.evt);
        }
        _log.Debug("linkCountEventInProcess -----------------------------------------------------------------------------------------------------------------------");
        foreach (KeyValuePair<string, int> iter in linkCountEventInProcess) {
            _log.Debug(iter.Key + " " + iter.Value);
        }
    }

    private System.Collections.IEnumerator Update() {
        while (true) {
            for (int i = 0; i < events.Count; i++) {
                EventWrapper evt = events[i];
                if (evt == null) {
                    continue;
                }
                if (evt.isWithdrawn) continue;


                // Starting a wrapper raises its link count, so a second wrapper of the same link
                // waits, even within this pass, until the first sequence completes.
                var isLinkInProcess = linkCountEventInProcess.GetValueOrCreate(evt.linkId) > 0;
                // Flagged wrappers, such as a surrender resolution, start even while their link is
                // busy.
                if (!isLinkInProcess || evt.immediatelly) {
                    AddEventToExecute(evt);
                }
            }

            for (int i = 0; i < actionsInProcess.Count; i++) {
                SequenceOfAction cEvt = actionsInProcess[i];
                if (cEvt == null) {
                    continue;
                }
                if (cEvt.IsComplete) {
                    continue;
                }
                // The count is lowered only when this Next call leaves the sequence complete.
                if (cEvt.Next()) {
                    if (cEvt.IsComplete) {
                        linkCountEventInProcess.AddOrIncrement(cEvt.evt.linkId, -1);
                    }
                }
            }
            // Started wrappers are only flagged inside the loop and removed here, which keeps
            // indexes valid while iterating.
            events.RemoveAll(x => x.isWithdrawn);
            // A sequence removed through RemoveActions lowers its link count there; Clear resets
            // the counts itself.
            actionsInProcess.RemoveAll(x => x.IsComplete);
            // Resumes on the next frame, so both loops run once per frame.
            yield return null;
        }
    }

    /// <summary>
    /// Starts a wrapper at once, ignoring the link gate: it raises the link count, takes the
    /// sequence from the first matching replace rule (which is consumed) or from GetActions, and
    /// flags the wrapper withdrawn. The wrapper need not be in events.
    /// </summary>
    public void AddEventToExecute(EventWrapper evt) {
        linkCountEventInProcess.AddOrIncrement(evt.linkId, 1);

        SequenceOfAction action = null;

        for (int i = 0; i < replaceActionOnExecute.Count; i++) {
            var replaceRule = replaceActionOnExecute[i];
            if (replaceRule.predicate(evt)) {
                action = replaceRule.action(evt);
                replaceActionOnExecute.Remove(replaceRule);
                UnityEngine.Debug.Log("replaceActionOnExecute " + evt.evt);
                break;
            }
        }

        if (action == null) {
            action = evt.GetActions();
        }

        actionsInProcess.Add(action);
        evt.isWithdrawn = true;
    }

    /// <summary>
    /// Compares exact runtime types, so subclasses of eventType are kept.
    /// </summary>
    public void DiscardEvents(Type eventType, string targetId) {
        RemoveEvents(x => x != null && !x.isWithdrawn && x.evt.GetType() == eventType && x.targetId == targetId);
        RemoveActions(x => x != null && !x.IsComplete && x.evt.GetType() == eventType && x.evt.targetId == targetId);
    }

    /// <summary>
    /// Because lastLinkId is passed as the fallback, this returns lastLinkId whenever that is set;
    /// only when it is empty does the first accepted event's own id come back, e.g. a move by mover
    /// u1 yields u1.
    /// </summary>
    private string GetCommandLinkId(IList<IEvent> events) {
        foreach (var evt in events) {
            EventWrapper eventWrapper = EventWrapper.Create(evt, string.Empty, lastLinkId, 0);
            if (eventWrapper != null && !string.IsNullOrEmpty(eventWrapper.linkId)) {
                return eventWrapper.linkId;
            }

        }
        return string.Empty;
    }


    public EventStatus Offer(IEvent e) {
        if (e is CommandExecutedEvent) {
            // A command batch is not queued itself; it bumps commandId and may set lastLinkId for
            // the events that follow.
            lastCommand = e as CommandExecutedEvent;
            commandId++;
            if (lastCommand.Events.Count > 0) {
                var newlastLinkId = GetCommandLinkId(lastCommand.Events);
                lastLinkId = !string.IsNullOrEmpty(newlastLinkId) ? newlastLinkId : lastLinkId;
            }
        } else if (e is GameWorldStateEvent) {
            // World state and capture counter changes go straight to the view; heartbeats are
            // ignored.
            tvi.OnInitializeWorld();
        } else if (e is BattleHeartbeatEvent) {
        } else if (e is PlaycardCaptureCounterChangedEvent) {
            tvi.UpdateCaptureZone(e as PlaycardCaptureCounterChangedEvent);
        } else {
            if (lastCommand != null) {
                // While the last command is a StartGameCommand, other events are accepted but
                // never queued.
                if (lastCommand.Command is StartGameCommand) {
                    return EventStatus.Accepted;
                }

                // Events of the last command get lastLinkId directly, others get it as a fallback;
                // when it was empty, the wrapper's own source or target id becomes the new
                // lastLinkId.
                if (lastCommand.Events.Contains(e)) {
                    var evt = EventWrapper.Create(e, lastLinkId, lastLinkId, commandId);
                    // Null means Create has no action for this event type, so the event is
                    // dropped.
                    if (evt != null) {
                        events.Add(evt);
                    }
                } else {
                    var evt = EventWrapper.Create(e, string.Empty, lastLinkId, commandId);
                    if (evt != null) {
                        lastLinkId = evt.linkId;
                        events.Add(evt);
                    }
                }
            } else {
                var evt = EventWrapper.Create(e, string.Empty, lastLinkId, commandId);
                if (evt != null) {
                    lastLinkId = evt.linkId;
                    events.Add(evt);
                }
            }
        }
        return EventStatus.Accepted;
    }

    /// <summary>
    /// With removeBefore, queued and running wrappers of the same type and target are discarded
    /// first.
    /// </summary>
    public void Emit(IEvent e, bool removeBefore = false) {
        if (removeBefore) {
            var evt = EventWrapper.Create(e, string.Empty, lastLinkId, commandId);
            if (evt != null) {
                DiscardEvents(e.GetType(), evt.targetId);
            }
        }
        Offer(e);
    }

    /// <summary>
    /// Skips the queue and the link gate. Discarding runs before the start, so the new wrapper is
    /// never among those discarded.
    /// </summary>
    public void EmitImmediatelly(IEvent e, bool removeBefore = false) {
        var evt = EventWrapper.Create(e, string.Empty, lastLinkId, commandId);

        if (removeBefore && evt != null) {
            DiscardEvents(e.GetType(), evt.targetId);
        }

       if (evt != null)
           AddEventToExecute(evt);
    }

    public void RemoveEvents(Func<EventWrapper, bool> predicate) {
        // Matches are copied first so the list can change while walking them; queued wrappers were
        // never counted, so link counts stay as they are.
        var findedEvents = events.Where(predicate).ToList();
        foreach (EventWrapper findedEvent in findedEvents) {
            events.Remove(findedEvent);
        }
    }

    public void RemoveEvent(EventWrapper e) {
        if (e == null) {
            return;
        } else if (!events.Contains(e)) {
            return;
        } else
            events.Remove(e);
    }

    /// <summary>
    /// Only unfinished sequences lower their link count here; completion lowers it in Update.
    /// </summary>
    public void RemoveActions(Func<SequenceOfAction, bool> predicate) {
        var findedActions = actionsInProcess.Where(predicate).ToList();
        foreach (SequenceOfAction findedAction in findedActions) {
            if (!findedAction.IsComplete)
                linkCountEventInProcess.AddOrIncrement(findedAction.evt.linkId, -1);
            actionsInProcess.Remove(findedAction);
        }
    }

    public void ReplaceActionOnExecute(Predicate<EventWrapper> predicate, Func<EventWrapper, SequenceOfAction> action) {
        replaceActionOnExecute.Add(new ReplaceAction() { predicate = predicate, action = action });
    }

    /// <summary>
    /// Replace rules stay registered; with counts reset, wrappers queued later start at once.
    /// </summary>
    public void Clear() {
        actionsInProcess.Clear();
        linkCountEventInProcess.Clear();
        events.Clear();
    }

    /// <summary>
    /// After clearing, restarts at most one event on its own, by priority: the first queued
    /// BattleResolutionEvent, then a running resolution, then the last queued EndOfTurnEvent, then
    /// a running end of turn. A running one gets a fresh sequence starting from its first step.
    /// </summary>
    public void ExecuteAndClear(TeamId plyerTeam) {

        var resolutionEvent = events.FirstOrDefault(x => x != null && !x.isWithdrawn && x.evt is BattleResolutionEvent);
        if (resolutionEvent != null) {
            Clear();
            AddEventToExecute(resolutionEvent);
            return;
        }

        var resolutionAction = actionsInProcess.FirstOrDefault(x => x != null && !x.IsComplete && x.evt.evt is BattleResolutionEvent);
        if (resolutionAction != null) {
            Clear();
            AddEventToExecute(resolutionAction.evt);
            return;
        }


        var turnEvent = events.LastOrDefault(x => x != null && x.evt is EndOfTurnEvent);
        if (turnEvent != null) {
            Clear();
            AddEventToExecute(turnEvent);
            return;
        }


        var turnAction = actionsInProcess.FirstOrDefault(x => x != null && !x.IsComplete && x.evt.evt is EndOfTurnEvent);
        if (turnAction != null) {
            Clear();
            AddEventToExecute(turnAction.evt);
            return;
        }


        Clear();
    }

    public static string GetWeaponModificationTemplateId(Identity source) {
        if (source == null)
            return null;
        var weaponModificationIdentity = source.FirstOrDefault(IdentityType.WeaponModification);
        if (weaponModificationIdentity != null) {
            return weaponModificationIdentity.TemplateId;
        }
        return null;
    }

    public static string GetWeaponTemplateId(Identity source) {
        if (source == null)
            return null;

        var weaponIdentity = source.FirstOrDefault(IdentityType.WeaponTemplate);
        if (weaponIdentity != null) {
            return weaponIdentity.TemplateId;
        }
        return null;
    }

    /// <summary>
    /// A Playcard identity wins over an Entity identity; the result is null when neither exists or
    /// source is null.
    /// </summary>
    public static string GetEntityID(Identity source) {
        if (source == null)
            return null;
        var playcarsIdentity = source.FirstOrDefault(IdentityType.Playcard);
        if (playcarsIdentity != null) {
            return playcarsIdentity.Id;
        }
        var entityIdentity = source.FirstOrDefault(IdentityType.Entity);
        if (entityIdentity != null) {
            return entityIdentity.Id;
        }

        return null;
    }

    public static string GetAbilityTemplateId(Identity source) {
        var abilityIdentity = source.FirstOrDefault(IdentityType.AbilityTemplate);
        if (abilityIdentity != null) {
            return abilityIdentity.TemplateId;
        }
        return null;
    }
}
