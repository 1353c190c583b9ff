/*
 * Event carrying a newly added notification in its lowercase message property.
 */
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.Server.Api.Rest;

namespace Evrino.MadDogs.Server.Api.Channels.PlayerRoom
{
	public sealed class PlayerNotificationAddedEvent : IEvent
	{
		public NotificationMessageInfo message { get; set; }
	}
}
