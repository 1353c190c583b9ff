/*
 * Event carrying the current MatchmakingStatus.
 */
using Evrino.MadDogs.Game.Events;

namespace Evrino.MadDogs.Server.Api.Channels.Matchmaker
{
	public sealed class MatchmakerStatusEvent : IEvent
	{
		public MatchmakingStatus Status { get; set; }
	}
}
