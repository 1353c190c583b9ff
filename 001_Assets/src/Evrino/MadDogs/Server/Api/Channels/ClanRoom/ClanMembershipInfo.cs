/*
 * One clan member's id, name, rank, level and score, plus the date they joined the clan.
 */
using System;

namespace Evrino.MadDogs.Server.Api.Channels.ClanRoom
{
	public sealed class ClanMembershipInfo
	{
		public string Id { get; set; }
		public string Name { get; set; }
		public int Rank { get; set; }
		public int Level { get; set; }
		public int Score { get; set; }
		public DateTime MembershipDate { get; set; }
	}
}
