/*
 * Battle setup event naming the mission template id and listing each opponent's info.
 */
using Evrino.MadDogs.Game.Events;

namespace Evrino.MadDogs.Server.Api.Channels.BattleRoom
{
	public sealed class BattleInitializationEvent : IEvent
	{
		public string MissionTemplateId { get; set; }
		public OpponentInfo[] Opponents { get; set; }
	}
}
