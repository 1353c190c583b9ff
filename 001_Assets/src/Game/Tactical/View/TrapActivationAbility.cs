/*
 * Shows a trap going off as one sequence: the use sound, then a single step. That step goes over
 * each target in the ability's effects: it shows trap damage, turns off the ability lighting,
 * shows applied and status effects and queues any death event. Without extracted effects, Use
 * returns an empty sequence.
 */
using UnityEngine;
using Evrino.MadDogs.GameParameters;
using Evrino.MadDogs.Game.Components.Tactical;
using Evrino.MadDogs.Game.Events;
using Game.Tactical.View;

namespace Game.Tactical.View {
[AddComponentMenu("Scripts/TrapActivationAbility")]
public class TrapActivationAbility : BaseAbilityBehaviour
{
	#region AbilityBehaviour

	public override SequenceOfAction Use(EventWrapper e)
	{
		var effects = ExtractAbilityEffects(e);
        if (effects == null)
        {
            return new SequenceOfAction();
        }

        SequenceOfAction subView = new SequenceOfAction();

        subView.Add(PlayUseSound());
        
        subView.Add(new SequenceOfAction.QAction(() =>
        {
            if (effects != null)
            {
                foreach (var effect in effects.targets)
                {
                    // A target with zero hit and armor change gets no damage popup, but its
                    // lighting and effects still update.
                    if ((effect.HitPoints != 0) || (effect.ArmorPoints != 0)) {
						TacticalViewInstance.Instance.hudManager.VisualizeDamage(effect.Id, Owner.Id.ToString(), effect.HitPoints, effect.ArmorPoints, DamageType.Trap, AttackType.Attack1, true);
					}

					TacticalViewInstance.Instance.hudManager.ShowAbilityLighting(effect.Id, false);
					if (effect.appliedEffects.Count > 0) {
						foreach (var ae in effect.appliedEffects) {
							TacticalViewInstance.Instance.hudManager.ShowAppliedEffects(ae);
						}
					}

					if (effect.statusEffects.Count > 0) {
						foreach (var se in effect.statusEffects) {
							TacticalViewInstance.Instance.hudManager.UpdateStatusEffect(se);
						}
					}
                    
                    if (effect.deathEvent != null)
                    {
                        // Death events are handed to the events queue instead of being played
                        // inside this step.
                        TacticalViewInstance.Instance.EventsQueue.AddEventToExecute(effect.deathEvent);
                    }
                }
            }

			return SequenceOfAction.ActionStatus.NextFrame;
		}));

		return subView;
	}
	#endregion
}
}
