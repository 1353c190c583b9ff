/*
 * Shows the RightMoment ability on the owner. It plays the use sound, shows ability info with no
 * target and the Auto effect type, lights the owner, and then appends the weapon reload sequence
 * for the same event.
 */
using Assets.Scripts.Game;
using Evrino.MadDogs.Game.Events;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Tactical.View
{
  public class RightMomentAbilityBehaviour : BaseAbilityBehaviour
  {
    public override SequenceOfAction Use(EventWrapper e)
    {
      var c = GetOwnerAsCharacter();

      var a = new SequenceOfAction();
      a.Add(this.PlayUseSound());
      a.Add(new SequenceOfAction.QAction(() =>
      {
        TacticalViewInstance.Instance.hudManager.ShowAbilityHudInfo(e.evt as AbilityIsUsedEvent, null, HUDManager.AbilityTypeEffect.Auto);
        TacticalViewInstance.Instance.hudManager.ShowAbilityLighting(this.Owner.Id.ToString(), true);
        return SequenceOfAction.ActionStatus.Next;
      }));
      a.AddRange(c.weapons.Reload(e.evt as AbilityIsUsedEvent));
      return a;
    }
  }
}
