/*
 * Event giving a playcard's new capture counter alongside its original value.
 */
using Evrino.MadDogs.Game.Events;

namespace Evrino.MadDogs.Server.Api.Channels.BattleRoom
{
	public sealed class PlaycardCaptureCounterChangedEvent : IEvent
	{
		public int Counter { get; set; }
		public int OriginalCounter { get; set; }
	}
}
