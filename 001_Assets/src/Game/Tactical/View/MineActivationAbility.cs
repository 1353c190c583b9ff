/*
 * Plays an explosion ability. Use gets the target results from ExtractAbilityEffects and queues
 * one step that shows each target's damage, effects and status changes, queues deaths and spawns a
 * pooled explosion. When the owner's own death is linked to a queued "PersonnelMineExplosion" use,
 * DeferredDeath saves the death's actions and sends the use to execute. The next Use then appends
 * those saved actions after the blast.
 */
using Evrino.MadDogs.Game.Events;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game.Tactical.View
{
	public class MineActivationAbility : BaseAbilityBehaviour
	{
		public Explosion Explosion_prefab;
		/// <summary>
		/// Set by DeferredDeath and read by a later Use, which appends it after the explosion step.
		/// </summary>
		SequenceOfAction _deferredDeath;

		protected override void Awake()
		{
			base.Awake();

			TacticalViewInstance.Instance.EventsQueue.ReplaceActionOnExecute(x => x.evt is EntityHasDiedEvent && x.targetId == this.Owner.Id.ToString(), DeferredDeath);
		}

		public override void Initialize(Evrino.MadDogs.Game.Components.Tactical.Ability ability, Evrino.MadDogs.GameParameters.AbilityType type)
		{
			base.Initialize(ability, type);

			// A pool of two explosions; if the warm-up returns an instance, that instance is
			// exploded once.
			Pool.CreatePool(Explosion_prefab.gameObject, 2);
			var ob = WarmUp.Up(Explosion_prefab.gameObject);
			if(ob != null)
			{
				ob.GetComponent<Explosion>().Explode();
			}
		}

		public override SequenceOfAction Use(EventWrapper evt)
		{
			var effects = ExtractAbilityEffects(evt);

			if(effects == null)
			{
				return new SequenceOfAction();
			}

			SequenceOfAction action = new SequenceOfAction();

			action.Add(PlayUseSound());

			action.Add(new SequenceOfAction.QAction(() =>
				{
					// Skip damage visuals when both hit point and armor deltas are zero.
					if(effects != null)
					{
						foreach(var target in effects.targets)
						{
							if(target.HitPoints != 0 || target.ArmorPoints != 0)
							{
								TacticalViewInstance.Instance.hudManager.VisualizeDamage(target.Id, this.Owner.Id.ToString(), target.HitPoints, target.ArmorPoints, DamageType.Explode);
							}

							TacticalViewInstance.Instance.hudManager.ShowAbilityLighting(target.Id, false);

							if(target.appliedEffects.Count > 0)
							{
								foreach(var item in target.appliedEffects)
								{
									TacticalViewInstance.Instance.hudManager.ShowAppliedEffects(item);
								}
							}

							if(target.statusEffects.Count > 0)
							{
								foreach(var item in target.statusEffects)
								{
									TacticalViewInstance.Instance.hudManager.UpdateStatusEffect(item);
								}
							}

							if(target.deathEvent != null)
							{
								TacticalViewInstance.Instance.EventsQueue.AddEventToExecute(target.deathEvent);
							}
						}
					}

					Explode();

					return SequenceOfAction.ActionStatus.NextFrame;
				}));

			if(_deferredDeath != null)
			{
				action.AddRange(_deferredDeath);
			}

			return action;
		}

		/// <summary>
		/// Does nothing when the prefab is unset or the pool returns no object.
		/// </summary>
		protected void Explode()
		{
			if(Explosion_prefab != null)
			{
				var obj = Pool.GetItem(Explosion_prefab.gameObject.name, this.transform.position, Quaternion.identity);
				if(null != obj)
				{
					obj.GetComponent<Explosion>().Explode();
				}
			}
		}


		SequenceOfAction DeferredDeath(EventWrapper e)
		{
			var atId = "PersonnelMineExplosion";
			var deadAbility = TacticalViewInstance.Instance.EventsQueue.events.FirstOrDefault(x => x.linkId == e.linkId && x.evt is AbilityIsUsedEvent && (x.evt as AbilityIsUsedEvent).AbilityTemplateId == atId && x.sourceId == this.Owner.Id.ToString());
			if(deadAbility != null)
			{
				_deferredDeath = new SequenceOfAction();
				_deferredDeath.AddRange(e.GetActions());
				_deferredDeath.SetEvent(e);

				TacticalViewInstance.Instance.EventsQueue.events.Remove(deadAbility);
				TacticalViewInstance.Instance.EventsQueue.AddEventToExecute(deadAbility);

				var res = new SequenceOfAction();

				// The death is answered with an empty sequence bound to it, since its actions now
				// run from _deferredDeath after the explosion.
				return res.SetEvent(e);
			}
			return e.GetActions();
		}
	}
}
