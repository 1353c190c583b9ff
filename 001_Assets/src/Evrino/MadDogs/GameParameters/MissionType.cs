/*
 * Kinds of mission a MissionTemplate can have.
 */
namespace Evrino.MadDogs.GameParameters
{
    public enum MissionType
    {
        Tutorial,
        Story,
        PVE,
        Raid
    }
}
