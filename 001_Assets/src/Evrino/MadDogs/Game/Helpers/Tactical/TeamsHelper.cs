/*
 * Lookups over team entities by TeamId. Find returns the first team whose TeamComponent has the
 * given id, or null. Get turns that null into a KeyNotFoundException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evrino.MadDogs.Artemis;
using Evrino.MadDogs.Game.Components.Tactical;

namespace Evrino.MadDogs.Game.Helpers.Tactical
{
	public sealed class TeamsHelper : TacticalHelper
	{
		public TeamsHelper(GameWorld gameWorld)
			: base(gameWorld)
		{
		}

		public IEnumerable<Entity> List()
		{
			return this.World.GroupManager.GetEntities(TacticalHelpers.TeamGroup);
		}

		public IEnumerable<Entity> List(Func<Entity, bool> filter)
		{
			// Materialized, so the filter runs once at call time.
			return this.List().Where(filter).ToList();
		}

		public Entity Find(TeamId team)
		{
			return this.List().FirstOrDefault(e => e.GetComponent<TeamComponent>().Id == team);
		}

		public Entity Get(TeamId team)
		{
			var entity = this.Find(team);
			if (entity == null) throw new KeyNotFoundException(string.Format("Team {0} is not found.", team));
			return entity;
		}

		public TeamComponent GetTeam(Entity entity)
		{
			// A null entity gives null rather than an exception.
			return entity == null ? null : entity.GetComponent<TeamComponent>();
		}
	}
}
