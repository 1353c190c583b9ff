/*
 * Event giving, as text, the reason for being dropped from the matchmaking queue.
 */
using Evrino.MadDogs.Game.Events;

namespace Evrino.MadDogs.Server.Api.Channels.Matchmaker
{
	public sealed class MatchmakerDroppedFromQueueEvent : IEvent
	{
		public string DropReason { get; set; }
	}
}
