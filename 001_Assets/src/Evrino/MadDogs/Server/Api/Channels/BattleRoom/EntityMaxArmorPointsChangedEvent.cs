/*
 * Event giving an entity's new maximum armor points and the identity of the source that changed
 * them.
 */
using Evrino.MadDogs.Game.Components.Tactical;
using Evrino.MadDogs.Game.Events;

namespace Evrino.MadDogs.Server.Api.Channels.BattleRoom
{
	public sealed class EntityMaxArmorPointsChangedEvent : IEvent
	{
		public Identity Entity { get; set; }
		public Identity ChangeSource { get; set; }
		public int MaxArmorPoints { get; set; }
	}
}
