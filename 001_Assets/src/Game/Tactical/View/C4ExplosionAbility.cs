/*
 * Plays a C4 blast for the owner and holds back the owner's own death so that it plays after the
 * blast. At Awake it asks the events queue to route any EntityHasDiedEvent aimed at the owner
 * through DeferredDeath. When a C4Explosion use with the same linkId is still queued,
 * DeferredDeath stashes the death actions in _deferredDeath and queues that use instead. Use then
 * shows each target's damage, effects and deaths, spawns the explosion, and appends the stashed
 * death actions.
 */
using UnityEngine;
using Evrino.MadDogs.GameParameters;
using System.Linq;


using Evrino.MadDogs.Game.Components.Tactical;
using Evrino.MadDogs.Game.Events;

namespace Game.Tactical.View {
	public class C4ExplosionAbility : BaseAbilityBehaviour {
		public Explosion Explosion_prefab;
		/// <summary>
		/// Death actions held by DeferredDeath until the next Use appends them; Use clears the
		/// field so they play once.
		/// </summary>
		SequenceOfAction _deferredDeath;

		protected override void Awake() {
			base.Awake();

			TacticalViewInstance.Instance.EventsQueue.ReplaceActionOnExecute(x => x.evt is EntityHasDiedEvent && x.targetId == Owner.Id.ToString(), (x) => DeferredDeath(x));
		}

		public override void Initialize(Evrino.MadDogs.Game.Components.Tactical.Ability ability, AbilityType type) {
			base.Initialize(ability, type);

			// Fills the pool with two explosion instances and fires one warm-up copy when
			// WarmUp.Up returns an object.
			Pool.CreatePool(this.Explosion_prefab.gameObject, 2);

			GameObject GO = WarmUp.Up(Explosion_prefab.gameObject);
			if (GO != null)
			{
				GO.GetComponent<Explosion>().Explode();
			}

		}

		public override SequenceOfAction Use(EventWrapper e) {

			var effects = ExtractAbilityEffects(e);
			
			if (effects == null)
				return new SequenceOfAction();

			var action = new SequenceOfAction();
			action.Add(PlayUseSound());
			action.Add(new SequenceOfAction.QAction
				(
					() => {
						if (effects != null)
						{
							foreach (var target in effects.targets)
							{
								var animationType = AttackType.Attack1;
								// The target standing at the ability's TargetPosition gets the
								// ThrowUp hit animation; every other target uses Attack1.
								if ((e.evt as AbilityIsUsedEvent).TargetPosition == target.position)
									animationType = AttackType.ThrowUp;

								if (target.HitPoints != 0 || target.ArmorPoints != 0)
									TacticalViewInstance.Instance.hudManager.VisualizeDamage(target.Id, Owner.Id.ToString(), target.HitPoints, target.ArmorPoints, DamageType.Explode, animationType);

								TacticalViewInstance.Instance.hudManager.ShowAbilityLighting(target.Id, false);

								if (target.appliedEffects.Count > 0)
									foreach (var ef in target.appliedEffects)
										TacticalViewInstance.Instance.hudManager.ShowAppliedEffects(ef);

								if (target.statusEffects.Count > 0)
									foreach (var status in target.statusEffects)
										TacticalViewInstance.Instance.hudManager.UpdateStatusEffect(status);

								if (target.deathEvent != null)
									TacticalViewInstance.Instance.EventsQueue.AddEventToExecute(target.deathEvent);
							}
						}

						Explode();
						return SequenceOfAction.ActionStatus.Next;
					}
				));

			// Appended after the blast step, so the owner's death plays only once the explosion
			// has been shown.
			if(_deferredDeath != null)
			{
				action.AddRange(_deferredDeath);
				_deferredDeath = null;
			}


			return action;
		}

		/// <summary>
		/// Takes an instance from the pool by prefab name at this object's position; does nothing
		/// if the prefab is unset or the pool returns null.
		/// </summary>
		protected void Explode() {
			if (Explosion_prefab != null) {
				var explosionGo = Pool.GetItem(Explosion_prefab.gameObject.name, transform.position, Quaternion.identity);

				if (null != explosionGo) {
					explosionGo.GetComponent<Explosion>().Explode();
				}
			}

		}

		/// <summary>
		/// Returns the actions the queue should run for the owner's death. If a pending C4Explosion
		/// use has the same linkId and this owner as source, it saves the death actions and moves
		/// that use to execute. It then returns an empty sequence bound to the event. Otherwise the
		/// death plays unchanged.
		/// </summary>
		private SequenceOfAction DeferredDeath(EventWrapper e)
		{
			string atId = "C4Explosion";

			var continueAction = TacticalViewInstance.Instance.EventsQueue.events
				.FirstOrDefault(x => x.linkId == e.linkId && x.evt is AbilityIsUsedEvent && (x.evt as AbilityIsUsedEvent).AbilityTemplateId == atId && x.sourceId == Owner.Id.ToString());

			if (continueAction != null)
			{
				_deferredDeath = new SequenceOfAction();
				_deferredDeath.AddRange(e.GetActions());
				_deferredDeath.SetEvent(e);

				TacticalViewInstance.Instance.EventsQueue.events.Remove(continueAction);
				TacticalViewInstance.Instance.EventsQueue.AddEventToExecute(continueAction);

				return new SequenceOfAction().SetEvent(e);
			}

			return e.GetActions();
		}

	}
}
