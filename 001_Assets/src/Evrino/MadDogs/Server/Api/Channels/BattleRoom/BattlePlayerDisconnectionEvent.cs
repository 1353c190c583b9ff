/*
 * Battle event naming a disconnected player's account id and the time left before a forced defeat.
 */
using System;
using Evrino.MadDogs.Game.Events;

namespace Evrino.MadDogs.Server.Api.Channels.BattleRoom
{
	public sealed class BattlePlayerDisconnectionEvent : IEvent
	{
		public string PlayerAccountId { get; set; }
		public TimeSpan TimeTillForceDefeat { get; set; }
	}
}
