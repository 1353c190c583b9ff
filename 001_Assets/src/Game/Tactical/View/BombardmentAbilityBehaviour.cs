/*
 * Plays a bombardment ability as a timed sequence. The owner switches to the ability animator, and
 * the sequence waits until _waitFire clears. Three explosions then land near the main target with
 * random pauses between them. It waits for _waitReady before restoring the weapon animator and
 * reporting the action complete. Use sets both flags true; OnFireBombardment and
 * OnBombardmentComplete clear them, and each does nothing unless ActivatedAbility is set. Only the
 * first explosion subscribes OnExplotion, so every target's damage, effects and death events are
 * shown once.
 */
using System;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.Game.Components.Tactical;
using UnityEngine;
using Evrino.MadDogs.GameParameters;
using Assets.Scripts.Game.Sound;

namespace Game.Tactical.View
{
	public class BombardmentAbilityBehaviour : BaseAbilityBehaviour {
		public GameObject radio;
		public Explosion explosion;
		
		/// <summary>
		/// Stays true from Use until OnBombardmentComplete clears it; the last While step waits on
		/// it before the animator is restored.
		/// </summary>
		private bool _waitReady;
		private bool _waitFire;
		/// <summary>
		/// Set by Use and read later by the explosion steps and by OnExplotion when the first bomb
		/// goes off.
		/// </summary>
		private ExtractResult<EventTarget> effects;
		private GameObject tempGO;
		private ICharacter card;
		private AbilityIsUsedEvent e;

		public override SequenceOfAction Use(EventWrapper evt) {
			e = evt.evt as AbilityIsUsedEvent;
			ActivatedAbility = true;
			card = GetOwnerAsCharacter();

			_waitReady = true;
			_waitFire = true;
			effects = ExtractAbilityEffects(evt);
			  
			if (effects == null)
				return new SequenceOfAction();

			var action = new SequenceOfAction();
			action.Add(PlayUseSound());

			action.Add(new SequenceOfAction.QAction(
					() => {
						PlaySound(SoundAnimations.AbilityBobmerStart);

						card.characterAnimation.animator.runtimeAnimatorController = _controller;
						return SequenceOfAction.ActionStatus.NextFrame;
					}
				));

			// Halts the sequence here until OnFireBombardment clears _waitFire.
			action.Add(SequenceOfAction.While(() => _waitFire));

			action.Add(new SequenceOfAction.QAction
				(
					() => 
					{
						PlaySound(SoundAnimations.AbilityBobmerEnd);

						// Only this first bomb gets the OnExplotion handler, so the HUD updates
						// for all targets run once, when it explodes.
						Explosion(TileMath.OrthoToUnit(new Vector3().From(effects.mainTargetPosition))).OnExplotion += OnExplotion;
						return SequenceOfAction.ActionStatus.Next;
					})
				);

			// A random pause of 0.2 to 0.7 seconds staggers the follow-up blasts.
			action.Add(SequenceOfAction.Delay(UnityEngine.Random.Range(0.2f, 0.7f)));

			action.Add(new SequenceOfAction.QAction
				(
					() =>
					{
						PlaySound(SoundAnimations.AbilityBobmerEnd);

						Explosion(TileMath.OrthoToUnit(new Vector3().From(effects.mainTargetPosition)));
						return SequenceOfAction.ActionStatus.Next;
					})
				);

			action.Add(SequenceOfAction.Delay(UnityEngine.Random.Range(0.2f, 0.7f)));

			action.Add(new SequenceOfAction.QAction
				(
					() =>
					{
						PlaySound(SoundAnimations.AbilityBobmerEnd);

						Explosion(TileMath.OrthoToUnit(new Vector3().From(effects.mainTargetPosition)));
						return SequenceOfAction.ActionStatus.Next;
					})
				);

			// The weapon animator is not restored until OnBombardmentComplete clears _waitReady.
			action.Add(SequenceOfAction.While(() => _waitReady));

			action.Add(new SequenceOfAction.QAction
				(
					() => {
						// Puts back the current weapon's controller at baseAnimationNode before
						// reporting completion and dropping ActivatedAbility.
						card.characterAnimation.SetController(card.weapons.CurrentWeapon.controller, baseAnimationNode, 0);
						Owner.OnActionComplete();
						ActivatedAbility = false;
						return SequenceOfAction.ActionStatus.Next;
					})
				);

			return action;
		}


		/// <summary>
		/// Spawns the explosion prefab under the tactical view's transform at a jittered local
		/// position and triggers it at once. Random.Range with int arguments excludes the upper
		/// bound, so x and z each shift by a whole number from -2 to 1. A center of (5,0,3) can
		/// land anywhere from (3,0,1) to (6,0,4).
		/// </summary>
		private AirBomb Explosion(Vector3 centerUnitPos)
		{
			centerUnitPos.x += UnityEngine.Random.Range(-2, 2);
			centerUnitPos.z += UnityEngine.Random.Range(-2, 2);

			GameObject GO = GameObject.Instantiate(explosion.gameObject, TacticalViewInstance.Instance.transform) as GameObject;
			GO.transform.localPosition = centerUnitPos;
			GO.transform.localRotation = Quaternion.identity;

			var ad = GO.GetComponent<AirBomb>();
			ad.Explode();

			return ad;
		}

		private void OnExplotion(IExplosion own)
		{
			// Unsubscribes first, so the handler runs once for this bomb.
			own.OnExplotion -= OnExplotion;

			foreach (var target in effects.targets)
			{

				// Damage numbers are shown only when hit or armor points are nonzero.
				if (target.HitPoints != 0 || target.ArmorPoints != 0)
					TacticalViewInstance.Instance.hudManager.VisualizeDamage(target.Id, Owner.Id.ToString(), target.HitPoints, target.ArmorPoints, DamageType.Explode, AttackType.Attack1);
				
				TacticalViewInstance.Instance.hudManager.ShowAbilityHudInfo(e, target.Id.ToString(), HUDManager.AbilityTypeEffect.Negative);

				// Called for every target, always with the owner's id.
				TacticalViewInstance.Instance.hudManager.ShowAbilityLighting(card.Id.ToString(), false);

				if (target.appliedEffects.Count > 0)
					foreach (var ef in target.appliedEffects)
						TacticalViewInstance.Instance.hudManager.ShowAppliedEffects(ef);

				if (target.statusEffects.Count > 0)
					foreach (var status in target.statusEffects)
						TacticalViewInstance.Instance.hudManager.UpdateStatusEffect(status);

				// Death events are queued rather than run here, so the events queue plays them
				// after this handler returns.
				if (target.deathEvent != null)
					TacticalViewInstance.Instance.EventsQueue.AddEventToExecute(target.deathEvent);
			}
		}

		/// <summary>
		/// Parents a radio prop to the owner's left hand; OnUnEquipRadio destroys the same instance
		/// through tempGO.
		/// </summary>
		private void OnEquipRadio()
		{
			if (!ActivatedAbility)
				return;

			tempGO = Instantiate(radio, card.holders.LeftHand) as GameObject;
			tempGO.transform.localPosition = Vector3.zero;
			tempGO.transform.localRotation = Quaternion.identity;
		}

		private void OnUnEquipRadio()
		{
			if (!ActivatedAbility)
				return;

			Destroy(tempGO);
		}

		private void OnFireBombardment()
		{
			if (!ActivatedAbility)
				return;
			
			_waitFire = false;
		}

		private void OnBombardmentComplete()
		{
			if (!ActivatedAbility)
				return;
			
			_waitReady = false;
		}
	}
}
