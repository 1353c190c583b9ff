/*
 * Plays a bite ability. The owner turns toward a character target, both switch animators and hide
 * their weapons, and damage is shown partway through. Use builds the sequence: rotate toward the
 * target, fire the "Shot" trigger, and wait on _waitReady. After that it restores weapons and
 * controllers and keeps the target as MyTarget unless it died. OnBiteStart, OnBiteEnd and
 * OnBiteComplete each return at once unless ActivatedAbility is set; they rely on target and
 * effects having been set by Use.
 */
using Evrino.MadDogs.GameParameters;
using System;
using UnityEngine;
using Evrino.MadDogs.Game.Components.Tactical;

using Evrino.MadDogs.Game.Events;
using Assets.Scripts.Game.Sound;


namespace Game.Tactical.View
{
	public class CannibalismAbilityBehaviour : BaseAbilityBehaviour
	{
		private bool  _waitReady;
		private ICharacter target, card;
		private ExtractResult<EventTarget> effects;
		private AbilityIsUsedEvent e;

		protected override void Awake()
		{
			base.Awake();

			card = GetOwnerAsCharacter();
		}

		public override SequenceOfAction Use(EventWrapper evt)
		{
			e = evt.evt as AbilityIsUsedEvent;

			ActivatedAbility = true;
			var targetId  = evt.targetId;
			// A non-numeric targetId makes Int32.Parse throw; an entity that is not an ICharacter
			// gives null and an empty sequence.
			target = TacticalViewInstance.Instance.GetEntityByID(Int32.Parse(targetId)) as ICharacter;

			if (target == null)
				return new SequenceOfAction();

			var targetOrthoPosition = new Vector3().From(e.TargetPosition);

			var angle = 0f;

			_waitReady = true;
			effects = ExtractAbilityEffects(evt);
			if(effects == null)
				return new SequenceOfAction();

			var action = new  SequenceOfAction();
			action.Add(PlayUseSound());
			action.Add(new SequenceOfAction.QAction
				(
					() => {
						// The angle is computed when this step runs, from the owner's position at
						// that moment, and snapped to 45-degree steps before rotating.
						angle = TileMath.GetSideAngle(Owner.orthoPosition, targetOrthoPosition);
						// The rotation call's status is returned, so it decides when the sequence
						// moves on.
						return card.characterAnimation.movement.Rotate(TileMath.SnapNumber(angle, 45));
					})
				);

			action.Add(new SequenceOfAction.QAction
				(
					() => {
						PlaySound(SoundAnimations.AbilityCannibal);

						// The target turns immediately to face the owner, so both are lined up
						// before the bite animation starts.
						target.TurnImmediately(Owner.orthoPosition);
						card.characterAnimation.animator.runtimeAnimatorController = _controller;
						card.characterAnimation.movement.DiagonalPosition();
						card.characterAnimation.animator.SetTrigger("Shot");

						card.weapons.VisibilityWeapon(false);
						target.weapons.VisibilityWeapon(false);

						return SequenceOfAction.ActionStatus.NextFrame;
					})
				);

			// Held here until OnBiteComplete clears _waitReady.
			action.Add(SequenceOfAction.While(() => _waitReady));


			action.Add(new SequenceOfAction.QAction
				(
					() => {
						// A target killed by the bite is not kept as the owner's MyTarget.
						card.MyTarget = target.IsDead ? null : target;
						card.weapons.VisibilityWeapon(true);
						target.weapons.VisibilityWeapon(true);

						card.characterAnimation.SetController(((card.weapons.CurrentWeapon.controller)), "Base Layer.Idles.Idle", 0);
						Owner.OnActionComplete();
						ActivatedAbility = false;
						target.HUD.Visible = true;
						return SequenceOfAction.ActionStatus.NextFrame;
					})
				);

			return action;

		}

		private void OnBiteStart()
		{
			if (!ActivatedAbility)
				return;
			
			// The loop variable below shadows the field: this line switches the bitten character's
			// controller, while inside the loop target is each EventTarget from effects.
			target.characterAnimation.animator.runtimeAnimatorController = _targetController;
			foreach (var target in effects.targets)
			{
				if (target.HitPoints != 0 || target.ArmorPoints != 0)
					TacticalViewInstance.Instance.hudManager.VisualizeDamage(target.Id, Owner.Id.ToString(), target.HitPoints, target.ArmorPoints, DamageType.SingleHit, AttackType.Attack1, false);

				TacticalViewInstance.Instance.hudManager.ShowAbilityLighting(target.Id, false);
				// Shows positive ability info over the owner, once per effect target.
				TacticalViewInstance.Instance.hudManager.ShowAbilityHudInfo(e, Owner.Id.ToString(), HUDManager.AbilityTypeEffect.Positive);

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

		private void OnBiteEnd()
		{
			if (!ActivatedAbility)
				return;
			
			// Returns the bitten target to its current weapon's controller at baseAnimationNode.
			target.characterAnimation.SetController(target.weapons.CurrentWeapon.controller, baseAnimationNode, 0);
		}

		private void OnBiteComplete()
		{
			if (!ActivatedAbility)
				return;

			// Releases the While step in Use, which then restores both characters.
			_waitReady = false;
		}
	}
}
