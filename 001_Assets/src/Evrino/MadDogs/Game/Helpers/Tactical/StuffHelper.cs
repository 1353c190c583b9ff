/*
 * Lookups over stuff entities in the tactical world: all of them, those with a given owner id, or
 * one by entity id.
 */
using System.Collections.Generic;
using System.Linq;
using Evrino.MadDogs.Artemis;
using Evrino.MadDogs.Game.Components.Tactical;

namespace Evrino.MadDogs.Game.Helpers.Tactical
{
	public sealed class StuffHelper : TacticalHelper
	{
		public StuffHelper(GameWorld gameWorld)
			: base(gameWorld)
		{
		}

		public IEnumerable<Entity> List()
		{
			return this.World.GroupManager.GetEntities(TacticalHelpers.StuffGroup);
		}

		public IEnumerable<Entity> ListOwnedBy(int ownerId)
		{
			// Every stuff entity needs a StuffComponent for this filter to read OwnerId.
			return this.List().Where(e => e.GetComponent<StuffComponent>().OwnerId == ownerId).ToList();
		}

		public Entity Find(int id)
		{
			var entity = this.World.GetEntity(id);
			// Returns null when the id is unknown or belongs to an entity outside the stuff group.
			return entity != null && entity.Group == TacticalHelpers.StuffGroup ? entity : null;
		}
	}
}
