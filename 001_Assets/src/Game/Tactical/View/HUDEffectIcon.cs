/*
 * Shows an effect marker on a HUD element. It hides the element when there is no effect, and
 * otherwise picks the sprite for positive, negative or mixed effects.
 */
using System;
using Assets.Scripts.Game.UI.Helpers;
using Evrino.MadDogs.GameParameters;
using UnityEngine;

namespace Game.Tactical.View
{
  public class HUDEffectIcon : HUDElement
  {
    public Sprite PositiveIcon;
    public Sprite NegativeIcon;
    public Sprite PosAndNegIcon;

    public void SetEffectState(EffectsState effectsState)
    {
      // Visibility is set before the switch, so None hides the element and leaves the last sprite
      // in place.
      IsVisible = effectsState != EffectsState.None;

      switch (effectsState)
      {
        case EffectsState.None:
          break;
        case EffectsState.Positive:
          icon.sprite = PositiveIcon;
          break;
        case EffectsState.Negative:
          icon.sprite = NegativeIcon;
          break;
        case EffectsState.Compound:
          icon.sprite = PosAndNegIcon;
          break;
        default:
          // Any value outside the four known states throws, after visibility has already been set
          // to true.
          throw new ArgumentOutOfRangeException("effectsState", effectsState, null);
      }
    }
  }
}
