/*
 * One leaderboard entry: player id and name, clan, level, rank, value, wins, defeats and
 * background template id.
 */
using System.Runtime.Serialization;

namespace Evrino.MadDogs.Server.Api.Rest
{
	public sealed class ProfileRatingInfo
	{
		public string AccountId { get; set; }
		public string Name { get; set; }
		public string ClanName { get; set; }
		public string ClanPicture { get; set; }
		public int Level { get; set; }
		public int Rank { get; set; }
		public int Value { get; set; }
		public int Wins { get; set; }
		public int Defeats { get; set; }
		public string UserBackgroundTemplateId { get; set; }
		/// <summary>
		/// Score is a read-only alias of Value, and IgnoreDataMember keeps it out of data-contract
		/// serialization, so only Value is written.
		/// </summary>
		[IgnoreDataMember]
		public int Score { get { return this.Value; } }
	}
}
