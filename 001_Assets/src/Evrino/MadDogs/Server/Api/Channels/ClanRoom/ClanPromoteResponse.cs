/*
 * Response to a promote request, holding its ClanPromoteResult in the InviteResult property.
 */
namespace Evrino.MadDogs.Server.Api.Channels.ClanRoom
{
	public sealed class ClanPromoteResponse
	{
		public ClanPromoteResult InviteResult { get; set; }
	}
}
