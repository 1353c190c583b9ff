/*
 * Selects how a roulette roll is paid for: by the bet cost, a free roll or an advertisement roll.
 */
namespace Evrino.MadDogs.Game.Commands.Strategy.Casino
{
	public enum RouletteRollType
	{
		Normal,
		Free,
		Advertisement
	}
}
