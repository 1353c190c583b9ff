/*
 * Finds mission entities, those with a MissionComponent, by template id rather than by a numeric
 * id. Find returns null for a miss, Get throws KeyNotFoundException, and GetMission throws when
 * the entity lacks the component.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evrino.MadDogs.Artemis;
using Evrino.MadDogs.Game.Components.Strategy;

namespace Evrino.MadDogs.Game.Helpers.Strategy
{
	public sealed class MissionsHelper : StrategyHelper
	{
		private static readonly Aspect MissionAspect = Aspect.All(typeof(MissionComponent));

		public MissionsHelper(GameWorld gameWorld)
			: base(gameWorld)
		{
		}

		public IEnumerable<Entity> List()
		{
			return this.GameWorld.World.EntityManager.GetEntities(MissionAspect);
		}

		/// <summary>
		/// The predicate, for example MissionsFilter.IsStarted, is applied lazily on enumeration.
		/// </summary>
		public IEnumerable<Entity> List(Func<Entity, bool> filter)
		{
			if (filter == null) throw new ArgumentNullException("filter");

			return this.List().Where(filter);
		}

		public Entity Find(string missionTemplateId)
		{
			// If several missions share a template, the first listed is returned.
			return this.List().FirstOrDefault(e => e.GetComponent<MissionComponent>().TemplateId == missionTemplateId);
		}

		public Entity Get(string missionTemplateId)
		{
			var entity = this.Find(missionTemplateId);
			if (entity == null) throw new KeyNotFoundException(string.Format("Mission '{0}' is not found.", missionTemplateId));
			return entity;
		}

		public MissionComponent GetMission(Entity entity)
		{
			if (entity == null) throw new ArgumentNullException("entity");

			var mission = entity.GetComponent<MissionComponent>();
			if (mission == null) throw new InvalidOperationException(string.Format("{0} is not a mission.", entity));
			return mission;
		}
	}
}
