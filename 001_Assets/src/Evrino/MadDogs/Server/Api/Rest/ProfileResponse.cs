/*
 * Response pairing a profile with its clan information.
 */
using Evrino.MadDogs.Server.Api.Channels.ClanRoom;

namespace Evrino.MadDogs.Server.Api.Rest
{
	public sealed class ProfileResponse
	{
		public ProfileInfo Profile { get; set; }
		public ClanInfo Clan { get; set; }
	}
}
