/*
 * Request to stop searching for a match; it carries no fields.
 */
namespace Evrino.MadDogs.Server.Api.Channels.Matchmaker
{
	public sealed class StopSearchingMatchRequest
	{
	}
}
