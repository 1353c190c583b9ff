/*
 * Ratings response holding the list of entries, the current user's entry and that user's score
 * ladder.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Evrino.MadDogs.Server.Api;

namespace Evrino.MadDogs.Server.Api.Rest
{
	public sealed class RatingsResponse : IResponse
	{
		public List<ProfileRatingInfo> Ratings { get; set; }
		public ProfileRatingInfo User { get; set; }
		public List<ScoreLadderStep> UserScoreLadder { get; set; }
		/// <summary>
		/// UserInfos returns the same list instance as Ratings, and IgnoreDataMember excludes it
		/// from serialization.
		/// </summary>
		[IgnoreDataMember]
		public List<ProfileRatingInfo> UserInfos { get { return this.Ratings; } }
	}
}
