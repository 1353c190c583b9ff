/*
 * Plays a character setting a trap. Use takes the first unwithdrawn StuffIsSpawnedEvent from the
 * queue, marks it withdrawn and keeps its stuff id. Enemy owners spawn the stuff at once with no
 * animation. Otherwise the sequence hides the weapon, fires the Setup trigger and waits for the
 * animation callback. It then restores the weapon and its animation controller and completes the
 * owner's action.
 */
using UnityEngine;
using Evrino.MadDogs.Game.Events;
using System.Linq;
using Game.Tactical.View;

namespace Game.Tactical.View {
[AddComponentMenu("Scripts/TrapAbilityBehaviour")]
public class TrapAbilityBehaviour : BaseAbilityBehaviour
{
	int stuffId;
	protected bool _isReadyDrop;

	#region AbilityBehaviour

	public override SequenceOfAction Use(EventWrapper evt)
	{
		ActivatedAbility = true;

		SequenceOfAction subView = new SequenceOfAction();

        ICharacter card = GetOwnerAsCharacter();

        // Throws when no such event is queued, so a pending spawn event is a precondition of Use.
        var se = TacticalViewInstance.Instance.EventsQueue.events.FirstOrDefault(x => !x.isWithdrawn && x.evt is StuffIsSpawnedEvent);
		if (se == null) {
			throw new System.ArgumentNullException("StuffIsSpawnedEvent not found");
		}

		stuffId = (se.evt as StuffIsSpawnedEvent).StuffId;
		se.isWithdrawn = true;

        if (Owner.IsEnemy) {
            TacticalViewInstance.Instance.SpawnStuff(stuffId);
            return new SequenceOfAction();
        }

        subView.Add(PlayUseSound());

		subView.Add(new SequenceOfAction.QAction(() => 
		{
			_isReadyDrop = false;
			card.weapons.VisibilityWeapon(false);

            card.characterAnimation.animator.runtimeAnimatorController = _controller;
            card.characterAnimation.animator.SetTrigger("Setup");  
			return SequenceOfAction.ActionStatus.NextFrame;
		}));

		// Holds the sequence until OnStuffAbilityAnimationComplete sets _isReadyDrop.
		subView.Add(SequenceOfAction.While(() => !_isReadyDrop));

		subView.Add(new SequenceOfAction.QAction(() => 
		{
			card.weapons.VisibilityWeapon(true);

			card.characterAnimation.SetController(card.weapons.CurrentWeapon.controller, baseAnimationNode);

			ActivatedAbility = false;
			card.characterAnimation.IsCaptureTorsoBone = false;

			Owner.OnActionComplete();


			return SequenceOfAction.ActionStatus.NextFrame;
		}));

		return subView;
	}

	/// <summary>
	/// Enemies get no use sound; Use also returns for enemies before adding one.
	/// </summary>
	protected override SequenceOfAction.QAction PlayUseSound()
	{
		if (Owner.IsEnemy) {
			return null;
		}

		return base.PlayUseSound();
	}

	/// <summary>
	/// Animation callbacks act only while ActivatedAbility is set, so events arriving outside Use
	/// are ignored.
	/// </summary>
	protected void OnStuffAbilityAnimationComplete()
	{
		if (!ActivatedAbility) {
			return;
		}

		_isReadyDrop = true;
	}
	/// <summary>
	/// Spawns the stored stuff when the animation calls it during setup.
	/// </summary>
	private void OnSetupStuff()
	{
		if (!ActivatedAbility) {
			return;
		}

		TacticalViewInstance.Instance.SpawnStuff(stuffId);
	}

	#endregion
}
}
