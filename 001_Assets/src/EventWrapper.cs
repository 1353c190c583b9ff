/*
 * Wraps one game event for the playback queue: it picks the entity ids the event concerns, a link
 * id that decides which events play in order, and a deferred factory for its view actions. Create
 * tests the event against each handled type in turn. Types it doesn't handle, and an
 * EndOfTurnEvent with no next team, get no factory, so Create returns null and callers drop them.
 * Most factories call TacticalViewInstance methods only when GetActions runs; Create itself
 * changes view state only for a resolution.
 */
using Evrino.MadDogs.Game.Components.Tactical;
using Evrino.MadDogs.Game.Events;
using System;
using Evrino.MadDogs;
using Assets.Plugins.Logs;
using Evrino.MadDogs.Server.Api.Channels.BattleRoom;
using Game.Tactical.View;

public class EventWrapper {
    static readonly ILog _log = UnityLogManager.Default.GetLogger(typeof(EventWrapper));
    /// <summary>
    /// Entity ids resolved through EventQueueHandler.GetEntityID; either can be null.
    /// </summary>
    public string sourceId;
    public string targetId;
    /// <summary>
    /// Events with the same link id play one after another in EventQueueHandler.
    /// </summary>
    public string linkId;
    public IEvent evt;
    /// <summary>
    /// Set once the handler has started this wrapper; the wrapper is then removed from the queue at
    /// the end of that frame.
    /// </summary>
    public bool isWithdrawn;
    public uint commandId;
    /// <summary>
    /// Lets the handler start this wrapper even while its link is busy.
    /// </summary>
    public bool immediatelly = false;

    /// <summary>
    /// Factory for the action sequence; Create returns only wrappers where it is set.
    /// </summary>
    private Func<SequenceOfAction> sequenceOfAction;
    public static EventWrapper Create(IEvent evt, string linkId, string lastLinkId, uint commandId) {
        EventWrapper result = new EventWrapper();
        result.evt = evt;
        // The view instance is read once at wrap time and captured by the factories below.
        var tvi = TacticalViewInstance.Instance;
        result.commandId = commandId;
        if (evt is EndOfTurnEvent) {
            if ((evt as EndOfTurnEvent).NextTeam != Evrino.MadDogs.Game.Components.Tactical.TeamId.None) {
                // Each factory captures result itself, so the view sees the linkId assigned at the
                // end of Create.
                result.sequenceOfAction = () => tvi.OnEndOfTurnEvent(result);
            }
        } else if (evt is EntityHasMovedEvent) {
            EntityHasMovedEvent es = evt as EntityHasMovedEvent;
            result.sourceId = EventQueueHandler.GetEntityID(es.Mover);
            result.targetId = EventQueueHandler.GetEntityID(es.Entity);
            // A move with no identifiable mover is attributed to the moved entity, which then also
            // decides the fallback link id.
            result.sourceId = result.sourceId != null ? result.sourceId : result.targetId;
            result.sequenceOfAction = () => tvi.MoveEntity(result);
        } else if (evt is EntityHasDiedEvent) {
            _log.Debug("EntityHasDiedEvent " +evt);
            EntityHasDiedEvent es = evt as EntityHasDiedEvent;
            result.sourceId = EventQueueHandler.GetEntityID(es.DamageSource);
            result.targetId = EventQueueHandler.GetEntityID(es.Entity);
            result.sequenceOfAction = () => tvi.OnDie(result);
        } else if (evt is ShotHitTargetEvent) {
            ShotHitTargetEvent es = evt as ShotHitTargetEvent;
            result.sourceId = EventQueueHandler.GetEntityID(es.Ability);
            result.targetId = EventQueueHandler.GetEntityID(es.Target);
            // An empty factory still makes a wrapper that holds its link: the sequence has no
            // steps, so it completes on its first Next, e.g. the link count goes 0, 1, 0 within
            // one frame when Update starts it.
            result.sequenceOfAction = SequenceOfAction.Empty();
        } else if (evt is ShotCriticalStrikeTargetEvent) {
            ShotCriticalStrikeTargetEvent es = evt as ShotCriticalStrikeTargetEvent;
            result.sourceId = EventQueueHandler.GetEntityID(es.Ability);
            result.targetId = EventQueueHandler.GetEntityID(es.Target);
            result.sequenceOfAction = SequenceOfAction.Empty();
        } else if (evt is ShotMissTargetEvent) {
            ShotMissTargetEvent es = evt as ShotMissTargetEvent;
            result.sourceId = EventQueueHandler.GetEntityID(es.Ability);
            result.targetId = EventQueueHandler.GetEntityID(es.Target);
            result.sequenceOfAction = () => tvi.OnMissWepon(result);
        } else if (evt is AbilityIsUsedEvent) {
            AbilityIsUsedEvent es = evt as AbilityIsUsedEvent;
            result.sourceId = EventQueueHandler.GetEntityID(es.Ability);
            result.targetId = EventQueueHandler.GetEntityID(es.Target);
            result.sequenceOfAction = () => tvi.OnApplyAbility(result);
        } else if (evt is AbilityRollFailedEvent) {
            AbilityRollFailedEvent es = evt as AbilityRollFailedEvent;
            result.sourceId = EventQueueHandler.GetEntityID(es.Ability);
            result.targetId = EventQueueHandler.GetEntityID(es.Target);
            result.sequenceOfAction = SequenceOfAction.Empty();
        } else if (evt is EffectIsAppliedEvent) {
            EffectIsAppliedEvent es = evt as EffectIsAppliedEvent;
            result.sourceId = EventQueueHandler.GetEntityID(es.Source);
            result.targetId = EventQueueHandler.GetEntityID(es.Target);
            result.sequenceOfAction = SequenceOfAction.Empty();
        } else if (evt is EntityStatusEffectsChangedEvent) {
            EntityStatusEffectsChangedEvent es = evt as EntityStatusEffectsChangedEvent;
            result.sourceId = EventQueueHandler.GetEntityID(es.ChangeSource);
            result.targetId = EventQueueHandler.GetEntityID(es.Entity);
            result.sequenceOfAction = () => tvi.OnEntityStatusEffectsChangedEvent(result);
        } else if (evt is EffectIsWithdrawedEvent) {
            EffectIsWithdrawedEvent es = evt as EffectIsWithdrawedEvent;
            result.sourceId = EventQueueHandler.GetEntityID(es.Source);
            result.targetId = EventQueueHandler.GetEntityID(es.Target);
            result.sequenceOfAction = SequenceOfAction.Empty();
        } else if (evt is EntityWeaponMagazineShotsChangedEvent) {
            EntityWeaponMagazineShotsChangedEvent es = evt as EntityWeaponMagazineShotsChangedEvent;
            result.sourceId = EventQueueHandler.GetEntityID(es.ChangeSource);
            result.targetId = EventQueueHandler.GetEntityID(es.Weapon);
            result.sequenceOfAction = () => tvi.OnUpdateEntityWeaponMagazine(result);
        } else if (evt is EntityArmorPointsChangedEvent) {
            EntityArmorPointsChangedEvent es = evt as EntityArmorPointsChangedEvent;
            result.sourceId = EventQueueHandler.GetEntityID(es.ChangeSource);
            result.targetId = EventQueueHandler.GetEntityID(es.Entity);
            result.sequenceOfAction = () => tvi.OnUpdateEntityArmor(result);
        } else if (evt is EntityMaxArmorPointsChangedEvent) {
            EntityMaxArmorPointsChangedEvent es = evt as EntityMaxArmorPointsChangedEvent;
            result.sourceId = EventQueueHandler.GetEntityID(es.ChangeSource);
            result.targetId = EventQueueHandler.GetEntityID(es.Entity);
            result.sequenceOfAction = () => tvi.OnUpdateEntityMaxArmor(result);
        } else if (evt is EntityHitPointsChangedEvent) {
            EntityHitPointsChangedEvent es = evt as EntityHitPointsChangedEvent;
            result.sourceId = EventQueueHandler.GetEntityID(es.ChangeSource);
            result.targetId = EventQueueHandler.GetEntityID(es.Entity);
            result.sequenceOfAction = () => tvi.OnHitPointsChanged(result);
        } else if (evt is EntityActionPointsChangedEvent) {
            EntityActionPointsChangedEvent es = evt as EntityActionPointsChangedEvent;
            result.sourceId = EventQueueHandler.GetEntityID(es.ChangeSource);
            result.targetId = EventQueueHandler.GetEntityID(es.Entity);
            result.sequenceOfAction = () => tvi.OnUpdateEntityActionPoints(result);
        } else if (evt is EntityOverwatchStartedEvent) {
            EntityOverwatchStartedEvent es = evt as EntityOverwatchStartedEvent;
            result.sourceId = EventQueueHandler.GetEntityID(es.Entity);
            result.targetId = null;
            result.sequenceOfAction = () => tvi.OnOverwatchStarted(result);
        } else if (evt is EntityOverwatchInterruptedEvent) {
            EntityOverwatchInterruptedEvent es = evt as EntityOverwatchInterruptedEvent;
            result.sourceId = EventQueueHandler.GetEntityID(es.Entity);
            result.targetId = null;
            if (es.InterruptionSource != null) {
                result.targetId = EventQueueHandler.GetEntityID(es.InterruptionSource);
            }
            result.sequenceOfAction = () => tvi.OnOverwatchInterrupted(result);
        } else if (evt is EntityOverwatchEndedEvent) {
            EntityOverwatchEndedEvent es = evt as EntityOverwatchEndedEvent;
            result.sourceId = EventQueueHandler.GetEntityID(es.Entity);
            result.targetId = null;
            result.sequenceOfAction = () => tvi.OnOverwatchEnd(result);
        } else if (evt is BattleResolutionEvent) {
            // Runs at wrap time, not at playback, so any Create call for this event clears
            // isReady, including link lookups and Emit discards.
            TacticalViewInstance.Instance.isReady = false;
            // A constant source, so when no link id is given or inherited, all resolutions share
            // the link BattleResolutionEvent.
            result.sourceId = "BattleResolutionEvent";
            _log.Debug("!!!!!!!!!!!! BattleResolutionEvent "+ tvi.isSurrender);
            // Surrender is read now: a surrender resolution starts even while its link is busy and
            // plays the surrender sequence; any other resolution plays mission completion.
            if (tvi.isSurrender) {
                result.immediatelly = true;
                result.sequenceOfAction = () => tvi.OnTeamHasSurrendered(result);
            }
            else
                result.sequenceOfAction = () => tvi.OnMissionComplete(result);
        } else if (evt is StuffIsSpawnedEvent) {
            StuffIsSpawnedEvent es = evt as StuffIsSpawnedEvent;
            // Spawns carry no ids, so their link comes only from the given or the last link id.
            result.sequenceOfAction = () => tvi.OnSpawnStuff(result);
        } else if (evt is InternalEvent) {
            InternalEvent es = evt as InternalEvent;
            result.sourceId = es.sourceId;
            result.targetId = es.targetId;
            // Internal events carry their own ids and step builder, which receives this wrapper.
            result.sequenceOfAction = () => es.func(result);
        } else if (evt is InternalRotateEntityEvent) {
            InternalRotateEntityEvent es = evt as InternalRotateEntityEvent;
            result.sourceId = es.sourceId;
            result.targetId = es.targetId;
            result.sequenceOfAction = () => tvi.OnRotate(result);
        }

        // Link id precedence is the given linkId, then lastLinkId, then sourceId, then targetId.
        // E.g. Create(e, "", "u7", 3) links to u7 whatever e's ids are; with both empty, a hit
        // point change whose source resolves to u2 links to u2.
        result.linkId = linkId;
        if (string.IsNullOrEmpty(result.linkId)) {
            result.linkId = lastLinkId;
        }

        if (string.IsNullOrEmpty(result.linkId)) {
            result.linkId = !string.IsNullOrEmpty(result.sourceId) ? result.sourceId : result.targetId;
        }

        return result.sequenceOfAction != null ? result : null;
    }

    /// <summary>
    /// Builds a fresh sequence on every call and stamps this wrapper on it, so the handler can read
    /// its link and target while it runs.
    /// </summary>
    public SequenceOfAction GetActions() {
        return sequenceOfAction().SetEvent(this);
    }
}
