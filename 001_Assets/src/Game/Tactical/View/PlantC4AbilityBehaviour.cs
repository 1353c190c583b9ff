/*
 * Plays placing an item for the owner. Use claims the first pending StuffIsSpawnedEvent and marks
 * it withdrawn. An enemy owner spawns the item at once, with no animation or sound. Otherwise the
 * owner hides its weapons and plays the "Setup" trigger. OnSetupStuff then spawns the item, and
 * OnStuffAbilityAnimationComplete releases the wait so the weapon controller is restored.
 */
using System;
using UnityEngine;
using System.Linq;
using Evrino.MadDogs.Game.Events;
using Assets.Scripts.Game.Sound;

namespace Game.Tactical.View
{
	public class PlantC4AbilityBehaviour : BaseAbilityBehaviour
	{
		protected bool  _isReadyDrop;
		private int stuffId;

		public override SequenceOfAction Use(EventWrapper evt)
		{
			ActivatedAbility = true;
			var card = GetOwnerAsCharacter();
			var ev = TacticalViewInstance.Instance.EventsQueue.events.FirstOrDefault(x => !x.isWithdrawn && x.evt is StuffIsSpawnedEvent);

			// Use throws if no event of that type is left unwithdrawn.
			if (ev == null)
				throw new ArgumentNullException("StuffIsSpawnedEvent not found");

			stuffId = (ev.evt as StuffIsSpawnedEvent).StuffId;

			// Marking it withdrawn keeps a later Use from claiming the same event.
			ev.isWithdrawn = true;

			if (Owner.IsEnemy)
			{
				TacticalViewInstance.Instance.SpawnStuff(stuffId);
				return new SequenceOfAction();
			}
			else
			{
				var action = new SequenceOfAction();
				action.Add(PlayUseSound());
				action.Add(new SequenceOfAction.QAction(
					() => {

						_isReadyDrop = false;

						card.weapons.VisibilityWeapon(false);

						card.characterAnimation.animator.runtimeAnimatorController = _controller;

						card.characterAnimation.animator.SetTrigger("Setup");

						return SequenceOfAction.ActionStatus.NextFrame;
					}
				));
				// Waits until OnStuffAbilityAnimationComplete sets _isReadyDrop.
				action.Add(SequenceOfAction.While(() => !_isReadyDrop));

				action.Add(new SequenceOfAction.QAction
					(
						() => {
							ActivatedAbility = false;

							card.characterAnimation.IsCaptureTorsoBone = false;

							card.weapons.VisibilityWeapon(true);

							card.characterAnimation.SetController(((Owner as ICharacter).weapons.CurrentWeapon.controller), baseAnimationNode, 0);

							Owner.OnActionComplete();

							return SequenceOfAction.ActionStatus.NextFrame;
						}
					));
				return action;
			}
		}


		protected override SequenceOfAction.QAction PlayUseSound()
		{
			// Enemy owners get no use sound; Use only adds this step on the non-enemy path.
			if (this.Owner.IsEnemy)
				return null;
			
			return base.PlayUseSound();
		}

		protected void OnSetupStuff()
		{
			if (!ActivatedAbility)
				return;
			
			TacticalViewInstance.Instance.SpawnStuff(stuffId);
		}

		protected void OnStuffAbilityAnimationComplete()
		{
			if (!ActivatedAbility)
				return;
				
			_isReadyDrop = true;
		}
	}
}
