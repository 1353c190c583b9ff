/*
 * Event carrying a new maximum hit point value; it does not name the entity itself.
 */
using Evrino.MadDogs.Game.Events;

namespace Evrino.MadDogs.Server.Api.Channels.BattleRoom
{
	public sealed class EntityMaxHitPointsChangedEvent : IEvent
	{
		public int MaxHitPoints { get; set; }
	}
}
