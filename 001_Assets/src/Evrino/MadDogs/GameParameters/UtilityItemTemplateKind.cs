/*
 * Kinds of utility item; UtilityItemTemplate.Kind must hold one of these values.
 */
namespace Evrino.MadDogs.GameParameters
{
    public enum UtilityItemTemplateKind
    {
        Damage,
        Armor,
        EnemyDecline,
        Pregnancy
    }
}
