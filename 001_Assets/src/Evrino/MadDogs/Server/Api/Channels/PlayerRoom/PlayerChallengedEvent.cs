/*
 * Event with no data, marking that the player was challenged.
 */
using Evrino.MadDogs.Game.Events;

namespace Evrino.MadDogs.Server.Api.Channels.PlayerRoom
{
	public sealed class PlayerChallengedEvent : IEvent
	{
	}
}
