/*
 * Callback raised with the character whose action has completed.
 */
using Game.Tactical.View;

namespace Assets.Scripts.Game.Tactical.Controls
{
    public delegate void OnActionCompleteEvent(ICharacter character);
}
