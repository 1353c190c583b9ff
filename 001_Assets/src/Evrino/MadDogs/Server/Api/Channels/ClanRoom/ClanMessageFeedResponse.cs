/*
 * Reply carrying the list of clan messages returned for a feed request.
 */
using System.Collections.Generic;

namespace Evrino.MadDogs.Server.Api.Channels.ClanRoom
{
	public sealed class ClanMessageFeedResponse
	{
		public List<ClanMessageInfo> Messages { get; set; }
	}
}
