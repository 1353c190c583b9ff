/*
 * Kinds of ability targeting; Target is an alias with the same value as Targeted.
 */
namespace Evrino.MadDogs.GameParameters
{
    public enum AbilityType
    {
        Targeted,
        Ground,
        Self,
        Buff,
        Command,
        Targetless,
        Target = Targeted
    }
}
