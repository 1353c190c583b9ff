/*
 * Response carrying a clan's PrivateClanInfo.
 */
namespace Evrino.MadDogs.Server.Api.Channels.ClanRoom
{
	public sealed class PrivateClanResponse
	{
		public PrivateClanInfo Clan { get; set; }
	}
}
