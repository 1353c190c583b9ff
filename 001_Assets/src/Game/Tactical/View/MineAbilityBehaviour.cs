/*
 * Places a stuff object for the owner. Use takes the first non-withdrawn StuffIsSpawnedEvent,
 * withdraws it and keeps its id. Enemy owners spawn the object at once with no animation. Other
 * owners hide the weapon, fire "Setup", wait until OnStuffAbilityAnimationComplete sets
 * _isReadyDrop, then restore the weapon controller. OnSetupStuff does their spawn.
 */
using Evrino.MadDogs.Game.Events;
using System;
using System.Linq;
using UnityEngine;

namespace Game.Tactical.View
{
	public class MineAbilityBehaviour : BaseAbilityBehaviour
	{
		private int stuffId;
		protected bool _isReadyDrop = false;

		public override SequenceOfAction Use(EventWrapper evt)
		{
			ActivatedAbility = true;

			var card = GetOwnerAsCharacter();

			var findEvt = TacticalViewInstance.Instance.EventsQueue.events.FirstOrDefault(x => !x.isWithdrawn && x.evt is StuffIsSpawnedEvent);

			if(findEvt == null)
			{
				// Thrown when the queue holds no usable spawn event.
				throw new ArgumentNullException("StuffIsSpawnedEvent not found");
			}

			this.stuffId = (findEvt.evt as StuffIsSpawnedEvent).StuffId;

			findEvt.isWithdrawn = true;

			if(Owner.IsEnemy)
			{
				TacticalViewInstance.Instance.SpawnStuff(this.stuffId);
				return new SequenceOfAction();
			}

			SequenceOfAction res = new SequenceOfAction();

			res.Add(PlayUseSound());

			res.Add(new SequenceOfAction.QAction(() =>
				{
					// Reset before the wait, so a true value left from an earlier use cannot end
					// it at once.
					this._isReadyDrop = false;

					card.weapons.VisibilityWeapon(false);
					card.characterAnimation.animator.runtimeAnimatorController = _controller;
					card.characterAnimation.animator.SetTrigger("Setup");

					return SequenceOfAction.ActionStatus.NextFrame;
				}
			));

			res.Add(SequenceOfAction.While(() => !this._isReadyDrop));

			res.Add(new SequenceOfAction.QAction(() =>
			{
				ActivatedAbility = false;

				card.weapons.VisibilityWeapon(true);

				card.characterAnimation.IsCaptureTorsoBone = false;
				card.characterAnimation.SetController((this.Owner as ICharacter).weapons.CurrentWeapon.controller, baseAnimationNode, 0);

				Owner.OnActionComplete();

				return SequenceOfAction.ActionStatus.NextFrame;
			}
			));

			return res;
		}

		protected override SequenceOfAction.QAction PlayUseSound()
		{
			if(Owner.IsEnemy)
			{
				return null;
			}

			return base.PlayUseSound();
		}

		protected void OnStuffAbilityAnimationComplete()
		{
			// Both callbacks do nothing unless Use has marked the ability active.
			if(!ActivatedAbility)
			{
				return;
			}

			_isReadyDrop = true;
		}

		void OnSetupStuff()
		{
			if(!ActivatedAbility)
			{
				return;
			}

			TacticalViewInstance.Instance.SpawnStuff(this.stuffId);
		}
	}
}
