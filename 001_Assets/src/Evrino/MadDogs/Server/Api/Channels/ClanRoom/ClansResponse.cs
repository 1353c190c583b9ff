/*
 * Response carrying a list of ClanInfo entries.
 */
using System.Collections.Generic;

namespace Evrino.MadDogs.Server.Api.Channels.ClanRoom
{
	public sealed class ClansResponse
	{
		public List<ClanInfo> Clans { get; set; }
	}
}
