/*
 * Response to a clan update request, carrying a ClanUpdateResult.
 */
namespace Evrino.MadDogs.Server.Api.Channels.ClanRoom
{
	public sealed class ClanUpdateResponse
	{
		public ClanUpdateResult UpdateResult { get; set; }
	}
}
