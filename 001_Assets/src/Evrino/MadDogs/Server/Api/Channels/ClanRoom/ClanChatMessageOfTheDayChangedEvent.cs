/*
 * Clan event carrying the message that became the message of the day.
 */
using Evrino.MadDogs.Game.Events;

namespace Evrino.MadDogs.Server.Api.Channels.ClanRoom
{
	public sealed class ClanChatMessageOfTheDayChangedEvent : IEvent
	{
		public ClanMessageInfo Message { get; set; }
	}
}
