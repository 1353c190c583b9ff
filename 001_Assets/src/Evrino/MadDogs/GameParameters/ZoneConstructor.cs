/*
 * Zone construction modes; Default is the only one and equals 0.
 */
namespace Evrino.MadDogs.GameParameters
{
    public enum ZoneConstructor
    {
        Default
    }
}
