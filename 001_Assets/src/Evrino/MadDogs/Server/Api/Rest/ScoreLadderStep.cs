/*
 * A ladder step pairing a score with a level.
 */
namespace Evrino.MadDogs.Server.Api.Rest
{
	public sealed class ScoreLadderStep
	{
		public int Score { get; set; }
		public int Level { get; set; }
	}
}
