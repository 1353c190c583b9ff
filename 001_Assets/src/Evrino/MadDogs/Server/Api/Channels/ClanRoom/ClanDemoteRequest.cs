/*
 * Clan request to demote the member with the given id, stating the rank the member is demoted
 * from; it can be built empty or with both values.
 */
namespace Evrino.MadDogs.Server.Api.Channels.ClanRoom
{
	public sealed class ClanDemoteRequest
	{
		public ClanDemoteRequest()
		{
		}

		public ClanDemoteRequest(string memberIdToDemote, int fromRank)
		{
			this.MemberIdToDemote = memberIdToDemote;
			this.FromRank = fromRank;
		}

		public string MemberIdToDemote { get; set; }
		public int FromRank { get; set; }
	}
}
