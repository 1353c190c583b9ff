/*
 * Event reporting that an entity's overwatch was interrupted, with the identity of the source that
 * interrupted it.
 */
using Evrino.MadDogs.Game.Components.Tactical;
using Evrino.MadDogs.Game.Events;

namespace Evrino.MadDogs.Server.Api.Channels.BattleRoom
{
	public sealed class EntityOverwatchInterruptedEvent : IEvent
	{
		public Identity Entity { get; set; }
		public Identity InterruptionSource { get; set; }
	}
}
