/*
 * Team identifiers; None is value zero and so the enum's default.
 */
namespace Evrino.MadDogs.Game.Components.Tactical
{
	public enum TeamId
	{
		None,
		Team1,
		Team2,
		Neutral,
		Npc,
		Player,
		Ally,
		Noname
	}
}
