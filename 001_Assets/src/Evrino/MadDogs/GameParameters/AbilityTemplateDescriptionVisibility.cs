/*
 * Whether an ability template's description is Public or Private.
 */
namespace Evrino.MadDogs.GameParameters
{
    public enum AbilityTemplateDescriptionVisibility
    {
        Public,
        Private
    }
}
