/*
 * Full clan profile: id, name, description, picture, country, score, membership conditions with
 * the required score, and the member list.
 */
using System.Collections.Generic;

namespace Evrino.MadDogs.Server.Api.Channels.ClanRoom
{
	public class ClanInfo
	{
		public string Id { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public string Picture { get; set; }
		public string Country { get; set; }
		public int Score { get; set; }
		public ClanMembershipConditions MembershipConditions { get; set; }
		public int MembershipScoreRequirement { get; set; }
		public List<ClanMembershipInfo> Members { get; set; }
	}
}
