/*
 * Empty response to posting a clan message; it carries no fields.
 */
namespace Evrino.MadDogs.Server.Api.Channels.ClanRoom
{
	public sealed class ClanPostMessageResponse
	{
	}
}
