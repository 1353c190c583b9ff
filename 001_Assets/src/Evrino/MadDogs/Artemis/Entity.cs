/*
 * One entity of an EntityWorld: an id with an optional tag and group, plus a list of components
 * looked up by type. Lookups return the first component assignable to the requested type, so a
 * base type or interface also matches derived components. Delete marks the entity and hands it to
 * the world, which removes it from its manager later.
 */
using System;
using System.Collections.Generic;

namespace Evrino.MadDogs.Artemis
{
	public sealed class Entity
	{
		private readonly EntityWorld world;
		private readonly List<IComponent> components;

		internal Entity(EntityWorld world, int id)
		{
			this.world = world;
			this.Id = id;
			this.components = new List<IComponent>();
		}

		public int Id { get; private set; }
		public EntityWorld World { get { return this.world; } }
		public string Tag { get; internal set; }
		public string Group { get; internal set; }
		public bool IsDeleted { get; private set; }

		public IEnumerable<IComponent> Components { get { return this.components; } }

		public T GetComponent<T>() where T : class, IComponent
		{
			for (var i = 0; i < this.components.Count; i++)
			{
				var component = this.components[i] as T;
				if (component != null) return component;
			}
			return null;
		}

		public IComponent GetComponent(Type componentType)
		{
			if (componentType == null) throw new ArgumentNullException("componentType");

			for (var i = 0; i < this.components.Count; i++)
			{
				if (componentType.IsInstanceOfType(this.components[i])) return this.components[i];
			}
			return null;
		}

		public bool HasComponent<T>() where T : class, IComponent
		{
			return this.GetComponent<T>() != null;
		}

		public bool HasComponent(Type componentType)
		{
			return this.GetComponent(componentType) != null;
		}

		public T AddComponent<T>(T component) where T : class, IComponent
		{
			if (component == null) throw new ArgumentNullException("component");

			var type = component.GetType();
			// Replaces any component of exactly the same runtime type, keeping one instance per
			// concrete type; components of subclasses are not removed.
			this.components.RemoveAll(c => c.GetType() == type);
			this.components.Add(component);
			return component;
		}

		public bool RemoveComponent<T>() where T : class, IComponent
		{
			// Unlike AddComponent, this removes every component assignable to T, derived types
			// included.
			return this.components.RemoveAll(c => c is T) > 0;
		}

		public void Refresh()
		{
			if (this.IsDeleted) throw new InvalidOperationException(string.Format("Entity #{0} is deleted.", this.Id));
		}

		public void Delete()
		{
			// The flag is set before the world is notified because DeleteEntity calls Delete again
			// on any entity not yet marked.
			if (this.IsDeleted) return;
			this.IsDeleted = true;
			this.world.DeleteEntity(this);
		}

		public override string ToString()
		{
			return string.Format("Entity #{0}{1}", this.Id, this.Tag != null ? " (" + this.Tag + ")" : string.Empty);
		}
	}
}
