/*
 * Answer to a found match: an accept flag, plus the chosen playcard ids and car id.
 */
using System.Collections.Generic;

namespace Evrino.MadDogs.Server.Api.Channels.Matchmaker
{
	public sealed class AcceptMatchRequest
	{
		public bool IsAccepted { get; set; }
		public List<int> PlaycardIds { get; set; }
		public int CarId { get; set; }
	}
}
