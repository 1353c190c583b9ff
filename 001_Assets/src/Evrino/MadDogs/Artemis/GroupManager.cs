/*
 * Assigns group names to entities and lists the live entities of a group by scanning the shared
 * EntityManager on each call; setting a null group removes the entity from every group lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Evrino.MadDogs.Artemis
{
	public sealed class GroupManager
	{
		private readonly EntityManager entityManager;

		internal GroupManager(EntityManager entityManager)
		{
			this.entityManager = entityManager;
		}

		public void Set(string group, Entity entity)
		{
			if (entity == null) throw new ArgumentNullException("entity");

			entity.Group = group;
		}

		public IEnumerable<Entity> GetEntities(string group)
		{
			if (group == null) throw new ArgumentNullException("group");

			return this.entityManager.GetEntities().Where(e => e.Group == group).ToList();
		}
	}
}
