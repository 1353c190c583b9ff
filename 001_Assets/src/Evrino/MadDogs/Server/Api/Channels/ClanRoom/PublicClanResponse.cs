/*
 * Response carrying a clan's public ClanInfo.
 */
namespace Evrino.MadDogs.Server.Api.Channels.ClanRoom
{
	public sealed class PublicClanResponse
	{
		public ClanInfo Clan { get; set; }
	}
}
