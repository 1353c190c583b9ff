/*
 * Request to challenge an opponent by id; the parameterless constructor leaves the id null.
 */
namespace Evrino.MadDogs.Server.Api.Channels.Matchmaker
{
	public sealed class ChallengeRequest
	{
		public ChallengeRequest()
		{
		}

		public ChallengeRequest(string opponentId)
		{
			this.OpponentId = opponentId;
		}

		public string OpponentId { get; set; }
	}
}
