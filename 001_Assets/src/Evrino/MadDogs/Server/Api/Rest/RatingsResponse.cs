using System.Collections.Generic;
using Evrino.MadDogs.Server.Api;

namespace Evrino.MadDogs.Server.Api.Rest
{
	public sealed class RatingsResponse : IResponse
	{
		public List<ProfileRatingInfo> Ratings { get; set; }
	}
}
