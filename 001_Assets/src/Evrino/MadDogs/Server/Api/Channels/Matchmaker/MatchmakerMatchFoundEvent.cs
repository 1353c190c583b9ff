/*
 * Event for a found match, with its id and the time allowed to accept it.
 */
using System;
using Evrino.MadDogs.Game.Events;

namespace Evrino.MadDogs.Server.Api.Channels.Matchmaker
{
	public sealed class MatchmakerMatchFoundEvent : IEvent
	{
		public string MatchId { get; set; }
		public TimeSpan TimeToAccept { get; set; }
	}
}
