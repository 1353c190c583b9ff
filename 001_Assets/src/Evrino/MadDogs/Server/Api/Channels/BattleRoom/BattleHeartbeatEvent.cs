/*
 * Battle event carrying the current world revision string and the time remaining until the turn
 * ends.
 */
using System;
using Evrino.MadDogs.Game.Events;

namespace Evrino.MadDogs.Server.Api.Channels.BattleRoom
{
	public sealed class BattleHeartbeatEvent : IEvent
	{
		public string WorldRevision { get; set; }
		public TimeSpan TimeTillEndOfTurn { get; set; }
	}
}
