/*
 * Classifies a set of effects as none, positive, negative or a mix.
 */
namespace Evrino.MadDogs.GameParameters
{
    public enum EffectsState
    {
        None,
        Positive,
        Negative,
        Compound
    }
}
