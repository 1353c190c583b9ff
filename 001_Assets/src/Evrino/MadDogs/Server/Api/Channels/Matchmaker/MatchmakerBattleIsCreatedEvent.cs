/*
 * Event saying a battle room exists, with its id and the time allowed to connect.
 */
using System;
using Evrino.MadDogs.Game.Events;

namespace Evrino.MadDogs.Server.Api.Channels.Matchmaker
{
	public sealed class MatchmakerBattleIsCreatedEvent : IEvent
	{
		public string BattleRoomId { get; set; }
		public TimeSpan TimeToConnect { get; set; }
	}
}
