/*
 * Plays a character's molotov throw as a sequence of steps and applies its hit results to the HUD
 * when the grenade explodes. Initialize pools and warms up the explosion effect, and Use builds
 * the turn, throw and restore steps. Three callbacks, each ignored unless ActivatedAbility is set,
 * tie into the throw: OnEquipMolotov spawns the grenade in the right hand, OnDroppedMolotov
 * releases it, and OnMolotovAbilityAnimationComplete ends the wait. When the grenade raises
 * OnExploded, Explode runs the effect action that Use stored.
 */
using System;
using System.Linq;
using Evrino.MadDogs.Game.Components.Tactical;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.GameParameters;
using DG.Tweening;
using UnityEngine;
using Object = UnityEngine.Object;
using Assets.Scripts.Game.Sound;
using Assets.Plugins.Logs;
using Evrino.MadDogs.Utils;

namespace Game.Tactical.View
{
	public class MolotovAbilityBehaviour : BaseAbilityBehaviour
	{
		private static readonly Evrino.MadDogs.ILog Log = UnityLogManager.Default.GetLogger(typeof(MolotovAbilityBehaviour));
		protected Molotov _activeGrenade;
		/// <summary>
		/// Set by OnMolotovAbilityAnimationComplete; the sequence in Use waits on it before
		/// restoring the character.
		/// </summary>
		protected bool _isReadyDrop = false;

		public Molotov grenade_prefab;
		public FireShapeParticles fire;

		/// <summary>
		/// Built in Use and run once by Explode, so hit results appear only when the grenade
		/// explodes, not when the ability is used.
		/// </summary>
		private Action executeAction;

		/// <summary>
		/// Stored by Use so OnEquipMolotov can pass the same target to the grenade it spawns.
		/// </summary>
		private Vector3 targetOrthoPosition;

		public override void Initialize(Evrino.MadDogs.Game.Components.Tactical.Ability ability, AbilityType type)
		{
			base.Initialize(ability, type);
			// Makes a pool of two explosion objects, then explodes one at once so the effect's
			// first real use is not its first run.
			Pool.CreatePool(grenade_prefab.explosion_prefab.gameObject, 2, EmptyActionType.create);
			GameObject obj = WarmUp.Up(grenade_prefab.explosion_prefab.gameObject);
			if(obj != null)
			{
				MolotovExplosion explosion = obj.GetComponent<MolotovExplosion>();

				float tempFire = explosion.fireAfterExplosionLifeTime;

				// Shortens the fire for the warm-up explosion only; the next line but one restores
				// the prefab's own lifetime.
				explosion.fireAfterExplosionLifeTime = 0.1f;
				explosion.Explode();
				explosion.fireAfterExplosionLifeTime = tempFire;
			}
		}

		public override SequenceOfAction Use(EventWrapper evt)
		{
			ActivatedAbility = true;
			var card = GetOwnerAsCharacter();
			var e = evt.evt as AbilityIsUsedEvent;
			targetOrthoPosition = new Vector3().From(e.TargetPosition);
			float angle = 0;
			float torsoAngle = 0;

			ExtractResult<EventTarget> effects = ExtractAbilityEffects(evt);

			// Without extracted effects nothing is animated and an empty sequence is returned.
			if (effects == null)
			{
				return new SequenceOfAction();
			}

			executeAction = () =>
			{
				foreach (var effect in effects.targets)
				{
					if (effect.HitPoints != 0 || effect.ArmorPoints != 0)
					{
						TacticalViewInstance.Instance.hudManager.VisualizeDamage(effect.Id, Owner.Id.ToString(), effect.HitPoints, effect.ArmorPoints, DamageType.Burn, AttackType.Attack1, true);
					}
					TacticalViewInstance.Instance.hudManager.ShowAbilityLighting(effect.Id, false);
					TacticalViewInstance.Instance.hudManager.ShowAbilityHudInfo(e, effect.Id.ToString(), HUDManager.AbilityTypeEffect.Negative);

					if (effect.appliedEffects.Count > 0)
					{
						foreach (var statusBuff in effect.appliedEffects)
						{
							TacticalViewInstance.Instance.hudManager.ShowAppliedEffects(statusBuff);
						}
					}

					if (effect.statusEffects.Count > 0)
					{
						foreach (EntityStatusEffectsChangedEvent statusEffect in effect.statusEffects)
						{
							TacticalViewInstance.Instance.hudManager.UpdateStatusEffect(statusEffect);
						}
					}

					if (effect.deathEvent != null)
					{
						// Deaths are queued as events rather than handled here, so they run after
						// this hit's HUD updates.
						TacticalViewInstance.Instance.EventsQueue.AddEventToExecute(effect.deathEvent);
					}
				}
			};

			SequenceOfAction actions = new SequenceOfAction();

			actions.Add(PlayUseSound());

			actions.Add(() =>
			{
				var whoOrtho = Owner.orthoPosition;
				// Height is dropped so the facing angle is measured on the ground plane only.
				var who = new Vector3(whoOrtho.x, 0, Owner.orthoPosition.z);
				angle = TileMath.GetSideAngle(
					who,
					targetOrthoPosition,
					TileMath.Forward);

				// The body turns to the 45-degree snapped angle, and the torso turns by whatever
				// angle is left over.
				torsoAngle = angle - TileMath.SnapNumber(angle, 45);

				return card.characterAnimation.movement.Rotate(TileMath.SnapNumber(angle, 45));
			});

			actions.Add(() =>
			{
				// Cleared before the throw so a true left over from an earlier use cannot skip the
				// wait below.
				_isReadyDrop = false;
				// The animator gets a whole-number distance of at least 1; for example, 0.4
				// becomes 1 and 2.6 becomes 3.
				float distance = Mathf.Max(1, Vector3.Distance(Owner.GetLocalPosition(), TileMath.OrthoToUnit(targetOrthoPosition)));


				card.weapons.VisibilityWeapon(false);
				card.characterAnimation.animator.runtimeAnimatorController = _controller;

				card.characterAnimation.animator.SetInteger("DropDistance", Mathf.RoundToInt(distance));

				return SequenceOfAction.ActionStatus.NextFrame;
			});

			actions.Add(() => card.characterAnimation.RotateTorso(torsoAngle));

			actions.Add(() =>
			{
				PlaySound(SoundAnimations.Animation_AbilityConsumable_GrenadeWhoosh);
				card.characterAnimation.animator.SetTrigger("ThrowStuff");

				return SequenceOfAction.ActionStatus.NextFrame;
			});

			actions.Add(SequenceOfAction.While(() => !_isReadyDrop));
			actions.Add(() => card.characterAnimation.RotateTorsoToIdle());

			actions.Add(() =>
			{
				// Clearing the flag here makes any later callback return early.
				ActivatedAbility = false;
				card.weapons.VisibilityWeapon(true);
				card.characterAnimation.SetController(card.weapons.CurrentWeapon.controller);
				card.characterAnimation.IsCaptureTorsoBone = false;

				Owner.OnActionComplete();

				return SequenceOfAction.ActionStatus.NextFrame;
			});

			return actions;
		}

		private void OnEquipMolotov()
		{
			if (!ActivatedAbility) return;

			GameObject obj = Instantiate(grenade_prefab.gameObject, (this.Owner as ICharacter).holders.RightHand) as GameObject;

			obj.transform.localPosition = Vector3.zero;
			_activeGrenade = obj.GetComponent<Molotov>();
			_activeGrenade.targetOrthoPosition = targetOrthoPosition;
			// Explode removes this handler again, so one throw subscribes only once.
			_activeGrenade.OnExploded += Explode;

			Log.Debug($"OnEquipMolotov {_activeGrenade}");
		}

		protected void Explode(Grenade g)
		{
			Log.Debug($"Explode {_activeGrenade}");

			// The null check and reset let executeAction run at most once for each spawned
			// grenade.
			if (_activeGrenade != null)
			{
				PlaySound(SoundAnimations.Animation_Ability_MolotovStart);
				_activeGrenade.OnExploded -= Explode;
				_activeGrenade = null;
				executeAction();
			}
		}

		protected void OnDroppedMolotov()
		{
			if (!ActivatedAbility) return;

			Log.Debug($"OnDroppedMolotov {_activeGrenade}");

			if (_activeGrenade != null)
			{
				_activeGrenade.Dropped();
			}
		}

		protected void OnMolotovAbilityAnimationComplete()
		{
			if (!ActivatedAbility) return;

			Log.Debug("OnMolotovAbilityAnimationComplete ");

			_isReadyDrop = true;
		}

	}
}
