/*
 * Plays a frozen-explosion ability in the tactical view and builds its results from the shared
 * event queue. Awake routes the owner's own death events to DeferredDeath, which first plays any
 * pending "LiquidNitrogen" use from the same link. Use calls ExtractAbilityEffects, which scans
 * queued events from the same command and source, groups hit point, armor, effect, status and
 * death changes by entity, and marks them withdrawn. The returned sequence plays the sound, spawns
 * the pooled explosion, shows each target's HUD updates and re-adds its death event, then
 * Deactivate reports completion to the owner.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game.Tactical.View
{
	public class LiquidNitrogenAbilityBehaviour : BaseAbilityBehaviour
	{
		public GameObject FrozenExplosion_prefab;

		/// <summary>
		/// Set on every Use and read by the queued closure only when it runs, so a later Use before
		/// the closure executes changes the targets it shows; the same holds for e.
		/// </summary>
		private ExtractResult<EventTarget> effects;
		private Evrino.MadDogs.Game.Events.AbilityIsUsedEvent e;

		protected override void Awake()
		{
			base.Awake();

			// Matches only EntityHasDiedEvent wrappers whose target is this owner, comparing ids
			// as strings, so the owner's death goes through DeferredDeath.
			TacticalViewInstance.Instance.EventsQueue.ReplaceActionOnExecute(x => x.evt is Evrino.MadDogs.Game.Events.EntityHasDiedEvent && x.targetId == this.Owner.Id.ToString(), DeferredDeath);
		}

		public override void Initialize(Evrino.MadDogs.Game.Components.Tactical.Ability ability, Evrino.MadDogs.GameParameters.AbilityType type)
		{
			base.Initialize(ability, type);

			// Creates the one-item pool that Use draws from by the prefab's name.
			Pool.CreatePool(FrozenExplosion_prefab, 1);

			WarmUp.Up(FrozenExplosion_prefab);
		}

		public override SequenceOfAction Use(EventWrapper evt)
		{
			ActivatedAbility = true;

			this.e = evt.evt as Evrino.MadDogs.Game.Events.AbilityIsUsedEvent;

			effects = ExtractAbilityEffects(evt);
			// Null only when a matching AbilityRollFailedEvent is queued; the empty sequence then
			// skips Deactivate, so ActivatedAbility stays true and OnActionComplete is not called.
			if(effects == null)
			{
				return new SequenceOfAction();
			}

			var res = new SequenceOfAction();

			res.Add(PlayUseSound());

			res.Add(new SequenceOfAction.QAction(
				() =>
				{
					Pool.GetItem(FrozenExplosion_prefab.name, this.transform.position, Quaternion.identity);

					foreach(var target in effects.targets)
					{
						TacticalViewInstance.Instance.hudManager.ShowAbilityHudInfo(e, target.Id, HUDManager.AbilityTypeEffect.Negative);

						TacticalViewInstance.Instance.hudManager.ShowAbilityLighting(target.Id, false);

						if(target.appliedEffects.Count > 0)
						{
							foreach(var item in target.appliedEffects)
							{
								TacticalViewInstance.Instance.hudManager.ShowAppliedEffects(item);
							}
						}

						// Death events were withdrawn during extraction, so they are re-added for
						// execution here after this target's HUD updates.
						if(target.deathEvent != null)
						{
							TacticalViewInstance.Instance.EventsQueue.AddEventToExecute(target.deathEvent);
						}

						// Throws if the id is not numeric; if the entity is not an ICharacter its
						// status effects are skipped.
						var entity = TacticalViewInstance.Instance.GetEntityByID(int.Parse(target.Id)) as ICharacter;
						if(entity != null)
						{
							if(target.statusEffects.Count > 0)
							{
								foreach(var item in target.statusEffects)
								{
									TacticalViewInstance.Instance.hudManager.UpdateStatusEffect(item);
								}
							}
						}
					}

					return SequenceOfAction.ActionStatus.Next;
				}
			));

			res.Add(new SequenceOfAction.QAction(Deactivate));

			return res;
		}

		public override ExtractResult<EventTarget> ExtractAbilityEffects(EventWrapper evnt)
		{
			ExtractResult<EventTarget> res = new ExtractResult<EventTarget>();
			var _evt = evnt.evt as Evrino.MadDogs.Game.Events.AbilityIsUsedEvent;

			res.weaponTemplateId = EventQueueHandler.GetWeaponTemplateId(_evt.Ability);
			res.abilityTemplateId = _evt.AbilityTemplateId;
			res.mainTargetId = evnt.targetId;
			res.mainTargetPosition = _evt.TargetPosition;

			var events = TacticalViewInstance.Instance.EventsQueue.events;

			// Any AbilityRollFailedEvent for this template from the same source and command makes the
			// whole use return null.
			var abilityRollEvt = events.FirstOrDefault(x => !x.isWithdrawn && x.sourceId == evnt.sourceId && x.commandId == evnt.commandId && x.evt is Evrino.MadDogs.Game.Events.AbilityRollFailedEvent && (x.evt as Evrino.MadDogs.Game.Events.AbilityRollFailedEvent).AbilityTemplateId == _evt.AbilityTemplateId);
			if(abilityRollEvt != null)
			{
				//failed evt was skipped
				return null;
			}

			// The scan starts after the wrapper passed in, or at index 0 when it is not queued.
			var findWrapper = events.FirstOrDefault(x => x != null && x == evnt);

			var eventId = 0;
			if(findWrapper != null)
			{
				// With the wrapper at index 4, the scan starts at 5.
				eventId = Mathf.Max(0, events.IndexOf(findWrapper) + 1);
			}

			Dictionary<string, EventTarget> targets = new Dictionary<string, EventTarget>();
			// Only events with the same commandId and sourceId as the use are gathered; all others
			// are left alone.
			for(int i = eventId; i < events.Count; i++)
			{
				if(events[i] != null && events[i].commandId == evnt.commandId && events[i].sourceId == evnt.sourceId)
				{
					// A matching AbilityHasBeenUsedEvent on the main target ends this use's
					// results; later events stay queued untouched.
					if(events[i].evt is Evrino.MadDogs.Game.Events.AbilityHasBeenUsedEvent && (events[i].evt as Evrino.MadDogs.Game.Events.AbilityHasBeenUsedEvent).AbilityTemplateId == _evt.AbilityTemplateId && events[i].targetId == res.mainTargetId)
					{
						break;
					}

					if(events[i].evt is Evrino.MadDogs.Game.Events.EntityHasDiedEvent)
					{
						var deathEvt = events[i].evt as Evrino.MadDogs.Game.Events.EntityHasDiedEvent;
						var entityId = EventQueueHandler.GetEntityID(deathEvt.Entity);

						// Several events for one entity merge into one target; hit point deltas of
						// -5 and -3 give HitPoints -8.
						if(targets.ContainsKey(entityId))
						{
							targets[entityId].deathEvent = events[i];
						}
						else
						{
							targets.Add(entityId, new EventTarget
							{
								Id = entityId,
								deathEvent = events[i]
							});
						}

						// Withdrawn so the queue holds it as consumed by this ability; Use shows
						// its effects and re-adds death events itself.
						events[i].isWithdrawn = true;
					}
					else if(events[i].evt is Evrino.MadDogs.Game.Events.EntityHitPointsChangedEvent)
					{
						var healthChangedEvt = events[i].evt as Evrino.MadDogs.Game.Events.EntityHitPointsChangedEvent;
						var entityId = EventQueueHandler.GetEntityID(healthChangedEvt.Entity);

						if(targets.ContainsKey(entityId))
						{
							targets[entityId].HitPoints += healthChangedEvt.Delta;
						}
						else
						{
							targets.Add(entityId, new EventTarget
							{
								Id = entityId,
								HitPoints = healthChangedEvt.Delta
							});
						}

						events[i].isWithdrawn = true;
					}
					else if(events[i].evt is Evrino.MadDogs.Game.Events.EntityArmorPointsChangedEvent)
					{
						var healthChangedEvt = events[i].evt as Evrino.MadDogs.Game.Events.EntityArmorPointsChangedEvent;
						var entityId = EventQueueHandler.GetEntityID(healthChangedEvt.Entity);

						if(targets.ContainsKey(entityId))
						{
							targets[entityId].ArmorPoints += healthChangedEvt.Delta;
						}
						else
						{
							targets.Add(entityId, new EventTarget
							{
								Id = entityId,
								ArmorPoints = healthChangedEvt.Delta
							});
						}

						events[i].isWithdrawn = true;
					}
					else if(events[i].evt is Evrino.MadDogs.Game.Events.EffectIsAppliedEvent)
					{
						var effectEvt = events[i].evt as Evrino.MadDogs.Game.Events.EffectIsAppliedEvent;
						var entityId = EventQueueHandler.GetEntityID(effectEvt.Target);

						if(targets.ContainsKey(entityId))
						{
							targets[entityId].appliedEffects.Add(effectEvt);
						}
						else
						{
							targets.Add(entityId, new EventTarget
							{
								Id = entityId,
								appliedEffects = new List<Evrino.MadDogs.Game.Events.EffectIsAppliedEvent>
								{
									effectEvt
								}
							});
						}

						events[i].isWithdrawn = true;
					}
					else if(events[i].evt is Evrino.MadDogs.Game.Events.EntityStatusEffectsChangedEvent)
					{
						var effectEvt = events[i].evt as Evrino.MadDogs.Game.Events.EntityStatusEffectsChangedEvent;
						var entityId = EventQueueHandler.GetEntityID(effectEvt.Entity);

						if(targets.ContainsKey(entityId))
						{
							targets[entityId].statusEffects.Add(effectEvt);
						}
						else
						{
							targets.Add(entityId, new EventTarget
							{
								Id = entityId,
								statusEffects = new List<Evrino.MadDogs.Game.Events.EntityStatusEffectsChangedEvent>
								{
									effectEvt
								}
							});
						}

						events[i].isWithdrawn = true;
					}
					else if(events[i].evt is Evrino.MadDogs.Game.Events.EntityActionPointsChangedEvent)
					{
						// Action point and magazine changes are queued for execution at once, not
						// withdrawn and not attached to any target.
						TacticalViewInstance.Instance.EventsQueue.AddEventToExecute(events[i]);
					}
					else if(events[i].evt is Evrino.MadDogs.Game.Events.EntityWeaponMagazineShotsChangedEvent)
					{
						TacticalViewInstance.Instance.EventsQueue.AddEventToExecute(events[i]);
					}
				}
			}

			res.targets = targets.Values.ToList();

			return res;
		}

		SequenceOfAction DeferredDeath(EventWrapper e)
		{
			var atId = "LiquidNitrogen";
			// Looks for a queued use of this owner's "LiquidNitrogen" ability in the same link as
			// the death.
			var deadAbility = TacticalViewInstance.Instance.EventsQueue.events.FirstOrDefault(x => x.linkId == e.linkId && x.evt is Evrino.MadDogs.Game.Events.AbilityIsUsedEvent && (x.evt as Evrino.MadDogs.Game.Events.AbilityIsUsedEvent).AbilityTemplateId == atId && x.sourceId == this.Owner.Id.ToString());
			if(deadAbility == null)
			{
				// Without a pending use the death plays only its own actions.
				return e.GetActions();
			}

			// Taken out of the queue so later scans no longer find it.
			TacticalViewInstance.Instance.EventsQueue.events.Remove(deadAbility);
			var res = new SequenceOfAction();
			// The ability's full sequence runs first and the death's actions follow; SetEvent ties
			// the combined sequence to the death wrapper.
			res.AddRange(Use(deadAbility));
			res.AddRange(e.GetActions());
			return res.SetEvent(e);
		}

		SequenceOfAction.ActionStatus Deactivate()
		{
			// Runs as the last action of Use, after all target updates, and is what reports the
			// action complete to the owner.
			Owner.OnActionComplete();

			ActivatedAbility = false;

			return SequenceOfAction.ActionStatus.Next;
		}
	}
}
