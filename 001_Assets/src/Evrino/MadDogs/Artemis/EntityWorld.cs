/*
 * Owns the entity and group managers, hands out ids, moves each tag to its newest holder and
 * delays removal of deleted entities until Update. Entity.Delete and DeleteEntity work together:
 * the first marks the entity, the second queues it, and Update removes the queued entities from
 * the manager. ToState and FromState convert the live entities and the next id to and from an
 * EntityWorldState.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Evrino.MadDogs.Artemis
{
	public sealed class EntityWorld
	{
		public const string PlayerTag = "PLAYER";

		private readonly List<Entity> deletedEntities = new List<Entity>();
		private int nextEntityId = 1;

		public EntityWorld()
		{
			this.EntityManager = new EntityManager();
			this.GroupManager = new GroupManager(this.EntityManager);
		}

		public EntityManager EntityManager { get; private set; }
		public GroupManager GroupManager { get; private set; }

		public Entity Player
		{
			get { return this.GetEntityByTag(PlayerTag); }
		}

		public Entity CreateEntity()
		{
			return this.CreateEntity(this.nextEntityId);
		}

		public Entity CreateEntity(int entityId)
		{
			var entity = new Entity(this, entityId);
			this.EntityManager.Add(entity);
			// An explicit id pushes the counter past it: creating id 7 while nextEntityId is 3
			// makes the next automatic id 8, and a lower id leaves the counter as it is.
			if (entityId >= this.nextEntityId) this.nextEntityId = entityId + 1;
			return entity;
		}

		public Entity GetEntity(int entityId)
		{
			return this.EntityManager.GetEntity(entityId);
		}

		public void SetTag(Entity entity, string tag)
		{
			if (entity == null) throw new ArgumentNullException("entity");

			if (tag != null)
			{
				var previous = this.GetEntityByTag(tag);
				// Taking a tag clears it from the first other live entity that held it.
				if (previous != null && previous != entity) previous.Tag = null;
			}
			entity.Tag = tag;
		}

		public Entity GetEntityByTag(string tag)
		{
			if (tag == null) throw new ArgumentNullException("tag");

			// Scans every live entity on each call; deleted entities never match.
			return this.EntityManager.GetEntities().FirstOrDefault(e => e.Tag == tag);
		}

		public void DeleteEntity(Entity entity)
		{
			if (entity == null) throw new ArgumentNullException("entity");
			if (entity.World != this) throw new ArgumentException("Entity belongs to another world.", "entity");

			// An unmarked entity is sent through Delete, which sets its flag and calls back here
			// to queue it.
			if (!entity.IsDeleted)
			{
				entity.Delete();
				return;
			}
			if (!this.deletedEntities.Contains(entity)) this.deletedEntities.Add(entity);
		}

		public void Update()
		{
			if (this.deletedEntities.Count == 0) return;

			foreach (var entity in this.deletedEntities)
				this.EntityManager.Remove(entity);
			this.deletedEntities.Clear();
		}

		public void Clear()
		{
			this.EntityManager.Clear();
			this.deletedEntities.Clear();
			this.nextEntityId = 1;
		}

		public EntityWorldState ToState()
		{
			return new EntityWorldState
			{
				NextEntityId = this.nextEntityId,
				Entities = this.EntityManager.GetEntities().Select(e => new EntityState
				{
					Id = e.Id,
					Tag = e.Tag,
					Group = e.Group,
					Components = e.Components.ToList()
				}).ToList()
			};
		}

		public static EntityWorld FromState(EntityWorldState state)
		{
			if (state == null) throw new ArgumentNullException("state");

			var world = new EntityWorld();
			if (state.Entities != null)
			{
				foreach (var entityState in state.Entities)
				{
					var entity = world.CreateEntity(entityState.Id);
					entity.Tag = entityState.Tag;
					entity.Group = entityState.Group;
					if (entityState.Components == null) continue;
					foreach (var component in entityState.Components)
						entity.AddComponent(component);
				}
			}
			// Takes the larger of the counter raised by the restored ids and the saved counter, so
			// new automatic ids never collide with restored ones.
			world.nextEntityId = Math.Max(world.nextEntityId, state.NextEntityId);
			return world;
		}
	}
}
