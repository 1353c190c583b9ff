/*
 * Reply to a clan creation attempt, holding its ClanCreationResult outcome.
 */
namespace Evrino.MadDogs.Server.Api.Channels.ClanRoom
{
	public sealed class ClanCreateResponse
	{
		public ClanCreationResult CreationResult { get; set; }
	}
}
