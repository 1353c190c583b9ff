/*
 * Request to promote a clan member, naming the member and the rank they hold before the promotion.
 */
namespace Evrino.MadDogs.Server.Api.Channels.ClanRoom
{
	public sealed class ClanPromoteRequest
	{
		/// <summary>
		/// Without arguments, MemberIdToPromote stays null and FromRank stays zero.
		/// </summary>
		public ClanPromoteRequest()
		{
		}

		public ClanPromoteRequest(string memberIdToPromote, int fromRank)
		{
			this.MemberIdToPromote = memberIdToPromote;
			this.FromRank = fromRank;
		}

		public string MemberIdToPromote { get; set; }
		public int FromRank { get; set; }
	}
}
