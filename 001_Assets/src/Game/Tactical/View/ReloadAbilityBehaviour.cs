/*
 * Shows the reload ability by playing the use sound, showing positive ability info over the owner,
 * and then running the owner's weapon reload sequence for the same event. If no effects can be
 * extracted, it returns an empty sequence instead.
 */
using Assets.Scripts.Game;
using Evrino.MadDogs.Game.Events;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Tactical.View
{
  public class ReloadAbilityBehaviour : BaseAbilityBehaviour
  {

    public override SequenceOfAction Use(EventWrapper e)
    {
      var q = new SequenceOfAction();
      var card = GetOwnerAsCharacter();
      var effects = this.ExtractAbilityEffects(e);
      if (effects == null)
        return q;

      q.Add(this.PlayUseSound());

      q.Add(new SequenceOfAction.QAction(() =>
      {
        TacticalViewInstance.Instance.hudManager.ShowAbilityHudInfo(e.evt as AbilityIsUsedEvent, Owner.Id.ToString(), HUDManager.AbilityTypeEffect.Positive);
        return SequenceOfAction.ActionStatus.Next;
      }));
      q.AddRange(card.weapons.Reload(e.evt as AbilityIsUsedEvent));

      return q;
    }
  }
}
