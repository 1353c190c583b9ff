/*
 * Names the states an occupation can take, from inventory to a process or raid mission.
 */
namespace Evrino.MadDogs.Game.Components.Strategy
{
	public enum Occupation
	{
		Inventory,
		Reserved,
		Process,
		RaidMission
	}
}
