/*
 * Declares surrender reasons: player, no playcard, timer or victory.
 */
namespace Evrino.MadDogs.Game.Ai
{
	public enum SurrenderReason
	{
		Player,
		NoPlaycard,
		Timer,
		Victory
	}
}
