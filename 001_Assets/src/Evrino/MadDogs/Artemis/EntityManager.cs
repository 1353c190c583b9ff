/*
 * Keeps entities keyed by id in ascending order and hides deleted ones from every lookup even
 * before they are removed. The list methods return snapshots, so callers may delete or create
 * entities while iterating them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Evrino.MadDogs.Artemis
{
	public sealed class EntityManager
	{
		private readonly SortedDictionary<int, Entity> entities = new SortedDictionary<int, Entity>();

		internal EntityManager()
		{
		}

		public Entity GetEntity(int entityId)
		{
			Entity entity;
			return this.entities.TryGetValue(entityId, out entity) && !entity.IsDeleted ? entity : null;
		}

		public IEnumerable<Entity> GetEntities()
		{
			return this.entities.Values.Where(e => !e.IsDeleted).ToList();
		}

		public IEnumerable<Entity> GetEntities(Aspect aspect)
		{
			if (aspect == null) throw new ArgumentNullException("aspect");

			return this.entities.Values.Where(e => !e.IsDeleted && aspect.Interests(e)).ToList();
		}

		internal void Add(Entity entity)
		{
			// A duplicate id throws, including the id of a deleted entity that has not yet been
			// removed.
			if (this.entities.ContainsKey(entity.Id))
				throw new InvalidOperationException(string.Format("Entity #{0} already exists.", entity.Id));
			this.entities.Add(entity.Id, entity);
		}

		internal void Remove(Entity entity)
		{
			this.entities.Remove(entity.Id);
		}

		internal void Clear()
		{
			this.entities.Clear();
		}
	}
}
