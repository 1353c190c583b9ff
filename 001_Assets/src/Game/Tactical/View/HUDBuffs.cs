/*
 * A HUD element type that adds nothing to HUDElement's icon, text and visibility handling.
 */
using UnityEngine;

namespace Game.Tactical.View
{
  public class HUDBuffs : HUDElement
  {
  }
}
