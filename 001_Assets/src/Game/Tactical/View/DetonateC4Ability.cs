/*
 * Ability whose Use holds a single step that reports the owner's action complete and then waits a
 * frame.
 */
using Assets.Scripts.Game.Sound;

namespace Game.Tactical.View
{
	public class DetonateC4Ability : BaseAbilityBehaviour
	{
		public override SequenceOfAction Use(EventWrapper e)
		{
			var action = new SequenceOfAction();

			action.Add(new SequenceOfAction.QAction(() => {
				Owner.OnActionComplete();
				return SequenceOfAction.ActionStatus.NextFrame;
			}));

			return action;
		}
	}
}
