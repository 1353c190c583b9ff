/*
 * Battle event naming, by account id, a player who connected.
 */
using Evrino.MadDogs.Game.Events;

namespace Evrino.MadDogs.Server.Api.Channels.BattleRoom
{
	public sealed class BattlePlayerConnectionEvent : IEvent
	{
		public string PlayerAccountId { get; set; }
	}
}
