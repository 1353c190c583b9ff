/*
 * Request for a clan's private information by clan id; the parameterless constructor leaves the id
 * null.
 */
namespace Evrino.MadDogs.Server.Api.Channels.ClanRoom
{
	public sealed class GetPrivateClanInfoRequest
	{
		public GetPrivateClanInfoRequest()
		{
		}

		public GetPrivateClanInfoRequest(string clanId)
		{
			this.ClanId = clanId;
		}

		public string ClanId { get; set; }
	}
}
