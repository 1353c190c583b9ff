/*
 * Explosive base view that hands ability use straight to its AbilityManager.
 */
using UnityEngine;

namespace Game.Tactical.View
{
  public class ExplosiveStuff : DynamicObject
  {
    public override SequenceOfAction UseAbility(EventWrapper e)
    {
      return abilities.Use(e);
    }
  }
}
