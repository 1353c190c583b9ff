/*
 * Matchmaking states numbered 0 to 3, followed by alias names for those same values.
 */
namespace Evrino.MadDogs.Server.Api.Channels.Matchmaker
{
	public enum MatchmakingStatus
	{
		NotQueued = 0,
		Queued = 1,
		MatchFoundWaitingForAccept = 2,
		BattleCreatingStarted = 3,
		/// <summary>
		/// Aliases share numbers, for example Matching and Checking are both 2, so Enum.ToString
		/// may give either name.
		/// </summary>
		Sleeping = NotQueued,
		Waiting = Queued,
		Matching = MatchFoundWaitingForAccept,
		Checking = MatchFoundWaitingForAccept,
		Joining = BattleCreatingStarted
	}
}
