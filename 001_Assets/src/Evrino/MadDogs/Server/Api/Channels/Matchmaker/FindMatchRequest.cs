/*
 * Request to find a match of a given type for a mission template.
 */
namespace Evrino.MadDogs.Server.Api.Channels.Matchmaker
{
	public sealed class FindMatchRequest
	{
		public MatchType Type { get; set; }
		public string MissionTemplateId { get; set; }
	}
}
