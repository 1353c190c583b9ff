/*
 * Match types; Casual, with value 0, is the only one.
 */
namespace Evrino.MadDogs.Server.Api.Channels.Matchmaker
{
	public enum MatchType
	{
		Casual
	}
}
