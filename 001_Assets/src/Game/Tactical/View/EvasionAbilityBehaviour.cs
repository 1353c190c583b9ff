/*
 * Shows a caution icon over the owner while evasion is active. Use registers a queue replacement
 * so that an EffectIsWithdrawedEvent with the DodgedAttack attribute aimed at the owner runs
 * HideIcon's sequence in place of the event's own actions. It then appends a step that shows the
 * icon after the base use sequence.
 */
using Evrino.MadDogs;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.GameParameters;
using System;

namespace Game.Tactical.View
{
    public class EvasionAbilityBehaviour : BaseAbilityBehaviour
    {

        public override SequenceOfAction Use(EventWrapper e)
        {
            var card = GetOwnerAsCharacter();
            var sequence = base.Use(e);

            TacticalViewInstance.Instance.EventsQueue.ReplaceActionOnExecute(x => (x.evt is EffectIsWithdrawedEvent && x.targetId == Owner.Id.ToString() && (x.evt as EffectIsWithdrawedEvent).Attribute == EffectAttribute.DodgedAttack),
                                                                                HideIcon);

            sequence.Add(new SequenceOfAction.QAction(delegate()
            {
                card.HUD.CautionIconVisible(true);
                return SequenceOfAction.ActionStatus.Next;
            }));

            return sequence;
        }

        SequenceOfAction HideIcon(EventWrapper e)
        {
            SequenceOfAction sequence = new SequenceOfAction();

            sequence.Add(new SequenceOfAction.QAction(delegate ()
            {
                Owner.HUD.CautionIconVisible(false);

                return SequenceOfAction.ActionStatus.Next;
            }));

            // Binding the event lets this sequence stand in for the withdrawn effect event's own
            // actions.
            return sequence.SetEvent(e);
        }
    }
}
