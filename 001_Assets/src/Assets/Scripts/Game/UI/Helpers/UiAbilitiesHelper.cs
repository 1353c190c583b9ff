/*
 * Extension checks that class an ability template as active or passive by the kind AbilityApplier
 * reports; any other kind makes both return false.
 */
namespace Assets.Scripts.Game.UI.Helpers
{
    using Evrino.MadDogs.Game.Commands.Tactical.Abilities;
    using Evrino.MadDogs.Game.Components.Tactical;
    using Evrino.MadDogs.GameParameters;

    public static class UiAbilitiesHelper
    {
        public static bool IsItActiveAbilityForInfo(this AbilityTemplate template)
        {
            return AbilityApplier.GetKind(template) == IdentityType.Active;
        }

        public static bool IsItPassiveAbilityForInfo(this AbilityTemplate template)
        {
            return AbilityApplier.GetKind(template) == IdentityType.Passive;
        }
    }
}
