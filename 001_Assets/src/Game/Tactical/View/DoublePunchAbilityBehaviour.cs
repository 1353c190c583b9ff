/*
 * Plays a two-hit punch ability. Use first calls ExtractAbilityEffects, which scans the shared
 * event queue for this use's hit, miss, damage, effect and death events, folds them into one
 * record per hit and marks most of them withdrawn. Use then queues steps that turn the owner
 * toward the target, swap in the ability's animator controller, fire the "Shot" trigger and wait
 * on _waitReady. Animation callbacks show the first and second records and clear _waitReady, and
 * each callback does nothing unless ActivatedAbility is set. The effects and target fields carry
 * the results from Use to the callbacks.
 */
using Assets.Plugins.Logs;
using Evrino.MadDogs;
using Evrino.MadDogs.Game.Events;
using System;
using System.Collections.Generic;

using System.Linq;

namespace Game.Tactical.View
{
	public class DoublePunchAbilityBehaviour : BaseAbilityBehaviour
	{
        /// <summary>
        /// Static, so all instances share it; it is used only when the first hit callback finds no
        /// collected records.
        /// </summary>
        protected static readonly ILog Log = UnityLogManager.Default.GetLogger(typeof(DoublePunchAbilityBehaviour));

        /// <summary>
        /// Set by Use and cleared only by OnDoublePunchComplete; the While step in Use does not
        /// advance until that animation callback runs.
        /// </summary>
        private bool _waitReady = false;
		/// <summary>
		/// Result of the extraction in Use; the hit callbacks index targets[0] and targets[1], so
		/// it must be filled before the animation reaches them.
		/// </summary>
		private ExtractResult<EventTarget> effects;
		/// <summary>
		/// Resolved once in Use and read later by the queued delegates and by Visualize.
		/// </summary>
		private IDynamicObject target;

		public override SequenceOfAction Use(EventWrapper evt)
		{
            SequenceOfAction sequence = new SequenceOfAction();
            var card = GetOwnerAsCharacter();
            
            // Set before extraction so the animation callbacks, which check this flag, react while
            // the sequence plays.
            ActivatedAbility = true;
            effects = ExtractAbilityEffects(evt);
            if (effects == null)
            {
                return new SequenceOfAction();
            }

            sequence = new SequenceOfAction();
            _waitReady = true;

            // int.Parse throws FormatException if the target id taken from the event wrapper is
            // not an integer string.
            target = TacticalViewInstance.Instance.GetEntityByID(int.Parse(effects.mainTargetId));
            if (target == null)
            {
                return new SequenceOfAction();
            }

            var e = evt.evt as AbilityIsUsedEvent;
            var angle = 0f;
            // Starts from a zero vector and applies the event's target position to get the point
            // the owner turns toward.
            var targetOrthoPosition = Vector3Extend.From(new UnityEngine.Vector3(), e.TargetPosition);

            // The steps run in the order added: use sound, HUD info and highlight, rotation,
            // animation, wait for the callback, then restore.
            sequence.Add(PlayUseSound());
            sequence.Add(new SequenceOfAction.QAction(delegate()
            {
                TacticalViewInstance.Instance.hudManager.ShowAbilityHudInfo(e, null, HUDManager.AbilityTypeEffect.Auto);
                TacticalViewInstance.Instance.hudManager.ShowAbilityLighting(target.Id.ToString(), false);
                return SequenceOfAction.ActionStatus.NextFrame;
            }));

            sequence.Add(new SequenceOfAction.QAction(delegate()
            {
                // The angle is computed when this step runs, so it uses the owner's position at
                // that moment; it is snapped with a step of 45 before rotating, and the sequence
                // advances on Rotate's returned status.
                angle = TileMath.GetSideAngle(Owner.orthoPosition, targetOrthoPosition, TileMath.Forward);

                return card.characterAnimation.movement.Rotate(TileMath.SnapNumber(angle, 45));
            }));

            sequence.Add(new SequenceOfAction.QAction(delegate ()
            {
                PlaySound(Assets.Scripts.Game.Sound.SoundAnimations.AbilityDouble);
                // _controller is the base class's ability controller; it is swapped in before the
                // trigger so "Shot" plays the punch animation.
                card.characterAnimation.animator.runtimeAnimatorController = _controller;

                card.characterAnimation.movement.DiagonalPosition();

                card.characterAnimation.animator.SetTrigger("Shot");
                return SequenceOfAction.ActionStatus.NextFrame;
            }));

            // Keeps the sequence on this step for as long as _waitReady is true.
            sequence.Add(SequenceOfAction.While(() => { return _waitReady; }));

            sequence.Add(new SequenceOfAction.QAction(delegate()
            {
                // Puts the current weapon's controller back and starts it in the idle state.
                card.characterAnimation.SetController(card.weapons.CurrentWeapon.controller, "Base Layer.Idles.Idle", 0);

                ActivatedAbility = false;
                // MyTarget is kept only if the target is still alive; the as cast gives null when
                // the entity is not an ICharacter.
                card.MyTarget = target != null && !target.IsDead ? target as ICharacter : null;
                Owner.OnActionComplete();

                return SequenceOfAction.ActionStatus.NextFrame;
            }));
            return sequence;
        }

        /// <summary>
        /// Shows one collected hit or miss: it turns the target toward the owner, shows damage with
        /// isFirst telling the first punch from the second, shows effects and status changes, and
        /// queues the target's death so it plays after this hit.
        /// </summary>
        void Visualize(EventTarget item, bool isFirst)
		{
            if (target is ICharacter)
            {
                (target as ICharacter).TurnImmediately(Owner.orthoPosition);
            }

            // HitPoints and ArmorPoints hold the delta of the last matching change event that
            // extraction attached to this record.
            TacticalViewInstance.Instance.hudManager.VisualizeDamage(item.Id, Owner.Id.ToString(), item.HitPoints, item.ArmorPoints, DamageType.NoWeapon, AttackType.Double, isFirst);

			if (item.appliedEffects.Count > 0)
			{
				foreach (EffectIsAppliedEvent effect in item.appliedEffects)
				{
                    TacticalViewInstance.Instance.hudManager.ShowAppliedEffects(effect);
                }
			}

			if (item.statusEffects.Count > 0)
			{
				foreach (EntityStatusEffectsChangedEvent status in item.statusEffects)
				{
                    TacticalViewInstance.Instance.hudManager.UpdateStatusEffect(status);
                }
			}

			if (item.deathEvent != null)
			{
                // The death event was withdrawn during extraction and is executed only here, after
                // the damage has been shown.
                TacticalViewInstance.Instance.EventsQueue.AddEventToExecute(item.deathEvent);
			}
        }

		//callBacks from animation
		void OnHitOneDoublePunch()
		{
			// Animation events are ignored unless Use has set ActivatedAbility and the final step
			// has not yet cleared it.
			if (!ActivatedAbility)
				return;
			// Records are kept in queue order, so with the events hit A, HP change A, hit A, HP
			// change A, record 0 is the first punch and record 1 the second.
			if (effects.targets.Count > 0)
			{
				Visualize(effects.targets[0], true);
            }
			else
            {
                Log.Error("Target is Empty");
            }
		}

		void OnHitTwoDoublePunch()
		{
			if (!ActivatedAbility)
				return;
			// If only one record was collected, the second punch shows nothing and logs nothing.
			if (effects.targets.Count > 1)
				Visualize(effects.targets[1], false);
		}

		void OnDoublePunchComplete()
		{
			if (!ActivatedAbility)
				return;
			// Releases the While step in Use, which lets the restore step run.
			_waitReady = false;
		}

        /// <summary>
        /// Builds the result from the ability event, then walks the queue from a start index and
        /// handles each wrapper with the same sourceId and commandId by event type. It stops at the
        /// matching AbilityHasBeenUsedEvent.
        /// </summary>
        public override ExtractResult<EventTarget> ExtractAbilityEffects(EventWrapper evnt)
        {
            AbilityIsUsedEvent ev = evnt.evt as AbilityIsUsedEvent;
            ExtractResult<EventTarget> rez = new ExtractResult<EventTarget>();

            rez.weaponTemplateId = EventQueueHandler.GetWeaponTemplateId(ev.Ability);
            rez.abilityTemplateId = ev.AbilityTemplateId;
            rez.mainTargetId = evnt.targetId;
            rez.mainTargetPosition = ev.TargetPosition;

            var events = TacticalViewInstance.Instance.EventsQueue.events;
            // If a queue entry whose evt equals evnt is found, scanning starts just after it;
            // otherwise it starts at index 0.
            var currentEvent = events.FirstOrDefault(x => x != null && x.evt == evnt);
            int startIndex = 0;
            if (currentEvent != null)
                startIndex = Math.Max(0, events.IndexOf(currentEvent) + 1);

            List<EventTarget> targets = new List<EventTarget>();

            for (var i = startIndex; i < events.Count; i++)
            {
                // Only events with the same source and command as this use are taken; other events
                // in the range are left untouched.
                if (events[i] != null && events[i].sourceId == evnt.sourceId && events[i].commandId == evnt.commandId)
                {
                    // The completion event for the same ability template and main target ends the
                    // scan; events after it stay in the queue as they are.
                    if (events[i].evt is AbilityHasBeenUsedEvent && (events[i].evt as AbilityHasBeenUsedEvent).AbilityTemplateId == ev.AbilityTemplateId && events[i].targetId == rez.mainTargetId)
                    {
                        break;
                    }
                    else if (events[i].evt is EntityHasDiedEvent)
                    {
                        var entityE = events[i].evt as EntityHasDiedEvent;
                        var targetID = EventQueueHandler.GetEntityID(entityE.Entity);

                        // The weapon template id is filled from a later event's source only when
                        // the ability event did not supply one.
                        if (string.IsNullOrEmpty(rez.weaponTemplateId))
                        {
                            rez.weaponTemplateId = EventQueueHandler.GetWeaponTemplateId(entityE.DamageSource);
                        }

                        // A death attaches to the most recent record for that entity; if there is
                        // none, a record holding only the death is added.
                        EventTarget t = targets.LastOrDefault(x => x.Id == targetID);

                        if (t == null)
                            targets.Add(new EventTarget { Id = targetID, deathEvent = events[i] });
                        else
                            t.deathEvent = events[i];
                        events[i].isWithdrawn = true;
                    }
                    else if (events[i].evt is ShotHitTargetEvent)
                    {
                        var shotEvent = events[i].evt as ShotHitTargetEvent;

                        if (string.IsNullOrEmpty(rez.weaponTemplateId))
                        {
                            rez.weaponTemplateId = EventQueueHandler.GetWeaponTemplateId(shotEvent.Ability);
                        }

                        string id = EventQueueHandler.GetEntityID(shotEvent.Target);
                        // Every hit adds a new record, even for an entity that already has one,
                        // which is how two punches on one target become two entries.
                        targets.Add(new EventTarget() { Id = id, IsCriticalStrike = shotEvent.IsCriticalStrike, position = shotEvent.TargetPosition });


                        events[i].isWithdrawn = true;
                    }
                    else if (events[i].evt is ShotMissTargetEvent)
                    {
                        var targetEvent = events[i].evt as ShotMissTargetEvent;
                        if (string.IsNullOrEmpty(rez.weaponTemplateId))
                        {
                            rez.weaponTemplateId = EventQueueHandler.GetWeaponTemplateId(targetEvent.Ability);
                        }
                        string id = EventQueueHandler.GetEntityID(targetEvent.Target);
                        // A miss adds a record flagged IsMissing, so it still takes one of the two
                        // punch slots.
                        targets.Add(new EventTarget() { Id = id, IsMissing = true, position = targetEvent.TargetPosition });

                        events[i].isWithdrawn = true;
                    }
                    else if (events[i].evt is ShotCriticalStrikeTargetEvent)
                    {
                        // Only withdrawn; the critical flag was already copied from the
                        // ShotHitTargetEvent.
                        events[i].isWithdrawn = true;
                    }
                    else if (events[i].evt is EntityHitPointsChangedEvent)
                    {
                        var entityevent = events[i].evt as EntityHitPointsChangedEvent;
                        var targetID = EventQueueHandler.GetEntityID(entityevent.Entity);

                        if (string.IsNullOrEmpty(rez.weaponTemplateId))
                        {
                            rez.weaponTemplateId = EventQueueHandler.GetWeaponTemplateId(entityevent.ChangeSource);
                        }

                        // The delta goes to the latest record for that entity, so each punch gets
                        // the change that follows its hit; a change with no earlier record for
                        // that entity is withdrawn and dropped.
                        EventTarget t = targets.LastOrDefault(x => x.Id == targetID);
                        if (t != null)
                            t.HitPoints = entityevent.Delta;
                        events[i].isWithdrawn = true;
                    }
                    else if (events[i].evt is EntityArmorPointsChangedEvent)
                    {
                        var entityevent = events[i].evt as EntityArmorPointsChangedEvent;
                        var targetID = EventQueueHandler.GetEntityID(entityevent.Entity);

                        if (string.IsNullOrEmpty(rez.weaponTemplateId))
                        {
                            rez.weaponTemplateId = EventQueueHandler.GetWeaponTemplateId(entityevent.ChangeSource);
                        }

                        EventTarget t = targets.LastOrDefault(x => x.Id == targetID);
                        if (t != null)
                            t.ArmorPoints = entityevent.Delta;
                        events[i].isWithdrawn = true;
                    }
                    else if (events[i].evt is Evrino.MadDogs.Game.Events.EffectIsAppliedEvent)
                    {
                        var effect = events[i].evt as EffectIsAppliedEvent;

                        var targetID = EventQueueHandler.GetEntityID(effect.Target);
                        // Effects also attach to the latest record for that entity and are dropped
                        // when none exists yet.
                        var tar = targets.LastOrDefault(x => x.Id == targetID);

                        if (string.IsNullOrEmpty(rez.weaponTemplateId))
                        {
                            rez.weaponTemplateId = EventQueueHandler.GetWeaponTemplateId(effect.Source);
                        }

                        if (tar != null)
                        {
                            tar.appliedEffects.Add(effect);
                        }

                        events[i].isWithdrawn = true;
                    }
                    else if (events[i].evt is Evrino.MadDogs.Game.Events.EntityActionPointsChangedEvent)
                    {
                        // Action point and magazine changes are not withdrawn; they are handed to
                        // AddEventToExecute.
                        TacticalViewInstance.Instance.EventsQueue.AddEventToExecute(events[i]);
                    }
                    else if (events[i].evt is Evrino.MadDogs.Game.Events.EntityWeaponMagazineShotsChangedEvent)
                    {
                        TacticalViewInstance.Instance.EventsQueue.AddEventToExecute(events[i]);
                    }
                }
            }


            rez.targets = targets;
            return rez;
        }
     
	}
}
