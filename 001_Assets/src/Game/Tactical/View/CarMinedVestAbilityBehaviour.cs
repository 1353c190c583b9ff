/*
 * Plays a mined vest explosion at the owner's position. It keeps the owner's death from playing on
 * its own while a matching CarMinedVest use is queued. Awake routes the owner's EntityHasDiedEvent
 * through DeferredDeath, which stores the death actions; it returns an empty sequence when the
 * linked ability use is still pending. Use later spawns the pooled blast, shows each target's
 * damage, effects and deaths, and appends the stored death actions.
 */
using System;
using Evrino.MadDogs.Game.Components.Tactical;
using UnityEngine;
using Evrino.MadDogs.GameParameters;

using System.Linq;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.Shared.Components.Well;

namespace Game.Tactical.View
{
	[RequireComponent(typeof(Well))]
	public class CarMinedVestAbilityBehaviour : BaseAbilityBehaviour
	{
		public Explosion explotion;
		System.Action executeAction;
		/// <summary>
		/// Set by every DeferredDeath call, whether or not the death is held back, and read by Use.
		/// </summary>
		SequenceOfAction _deferredDeath;

		protected override void Awake()
		{
			base.Awake();

			TacticalViewInstance.Instance.EventsQueue.ReplaceActionOnExecute(x => x.evt is EntityHasDiedEvent && x.targetId == Owner.Id.ToString(), (x) => DeferredDeath(x));
		}

		public override void Initialize(Evrino.MadDogs.Game.Components.Tactical.Ability ability, AbilityType type)
		{
			base.Initialize(ability, type);

			// Fills the pool with two instances and fires one warm-up explosion when WarmUp.Up
			// returns an object.
			Pool.CreatePool(this.explotion.gameObject, 2);

			GameObject GO = WarmUp.Up(explotion.gameObject);
			if (GO != null)
			{
				GO.GetComponent<Explosion>().Explode();
			}

		}

		public override SequenceOfAction Use(EventWrapper evt)
		{
			ActivatedAbility = true;

			var effects = ExtractAbilityEffects(evt);

			if (effects == null)
                return new SequenceOfAction();

			var action = new SequenceOfAction();
			action.Add(new SequenceOfAction.QAction
				(
					() =>
					{
						var explosionGo = Pool.GetItem(explotion.gameObject.name, transform.position, Quaternion.identity);

						if (null != explosionGo)
						{
							explosionGo.GetComponent<Explosion>().Explode();
						}

						foreach (var target in effects.targets)
						{
							// The last argument is false only when the target is the owner itself.
							if (target.HitPoints != 0 || target.ArmorPoints != 0)
								TacticalViewInstance.Instance.hudManager.VisualizeDamage(target.Id, Owner.Id.ToString(), target.HitPoints, target.ArmorPoints, DamageType.SingleHit, AttackType.Attack1, target.Id != Owner.Id.ToString());

							if (target.appliedEffects.Count > 0)
							foreach (var ef in target.appliedEffects)
								TacticalViewInstance.Instance.hudManager.ShowAppliedEffects(ef);

							if (target.statusEffects.Count > 0)
								foreach (var status in target.statusEffects)
									TacticalViewInstance.Instance.hudManager.UpdateStatusEffect(status);

							if (target.deathEvent != null)
								TacticalViewInstance.Instance.EventsQueue.AddEventToExecute(target.deathEvent);
						}

						return SequenceOfAction.ActionStatus.Next;
					})
				);

			action.Add(new SequenceOfAction.QAction
				(
					() =>
					{
						ActivatedAbility = false;

						return SequenceOfAction.ActionStatus.Next;
					}));

			// The stored death actions run after the flag is cleared, so the owner's death follows
			// the blast.
			if (_deferredDeath != null)
				action.AddRange(_deferredDeath);

			return action;
		}


		/// <summary>
		/// Returns the original death actions when no CarMinedVest use with the same linkId and
		/// this owner as source is queued.
		/// </summary>
		private SequenceOfAction DeferredDeath(EventWrapper e)
		{
			_deferredDeath = e.GetActions();

			var atId = "CarMinedVest";

			var continueAction = TacticalViewInstance.Instance.EventsQueue.events
				.FirstOrDefault(x => x.linkId == e.linkId && x.evt is AbilityIsUsedEvent && (x.evt as AbilityIsUsedEvent).AbilityTemplateId == atId && x.sourceId == Owner.Id.ToString());

			if (continueAction == null)
			{
				return e.GetActions();
			}

			return new SequenceOfAction().SetEvent(e);
		}
	}
}
