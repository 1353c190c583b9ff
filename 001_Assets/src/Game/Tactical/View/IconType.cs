/*
 * Enumerates icon kinds for the tactical view; Death is its only member.
 */
namespace Game.Tactical.View
{
    public enum IconType
    {
        Death
    }
}
