/*
 * Lookups over playcard entities in the tactical world, plus ability queries that forward to
 * AbilityApplier together with the tactical helpers. Finding by id also checks the entity's group.
 * An id that belongs to stuff or a team therefore yields null from Find and an exception from Get.
 */
using System.Collections.Generic;
using System.Linq;
using Evrino.MadDogs.Artemis;
using Evrino.MadDogs.Game.Commands.Tactical.Abilities;
using Evrino.MadDogs.Game.Components.Tactical;
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Helpers.Tactical
{
	public sealed class PlaycardsHelper : TacticalHelper
	{
		public PlaycardsHelper(GameWorld gameWorld)
			: base(gameWorld)
		{
		}

		public IEnumerable<Entity> List()
		{
			return this.World.GroupManager.GetEntities(TacticalHelpers.PlaycardGroup);
		}

		public IEnumerable<Entity> List(TeamId team)
		{
			// Filtered into a new list, so the result does not change as entities are added later.
			return this.List().Where(e => e.GetComponent<TeamComponent>() == team).ToList();
		}

		public Entity Find(int id)
		{
			var entity = this.World.GetEntity(id);
			return entity != null && entity.Group == TacticalHelpers.PlaycardGroup ? entity : null;
		}

		public Entity Get(int id)
		{
			var entity = this.Find(id);
			if (entity == null) throw new KeyNotFoundException(string.Format("Playcard #{0} is not found.", id));
			return entity;
		}

		public PlaycardComponent GetPlaycard(Entity entity)
		{
			return entity.GetComponent<PlaycardComponent>();
		}

		public Entity GetCurrent()
		{
			// The current playcard is the first one carrying an EnabledComponent; null when none
			// has it.
			return this.List().FirstOrDefault(e => e.HasComponent<EnabledComponent>());
		}

		public HashSet<Point> GetAbilityUsePoints(Ability ability, Point source)
		{
			return AbilityApplier.GetUsePoints(this.GameWorld.Tactical, ability, source);
		}

		public HashSet<Point> GetAbilityImpactPoints(Ability ability, Point source, Point target)
		{
			return AbilityApplier.GetImpactPoints(this.GameWorld.Tactical, ability, source, target);
		}

		public List<EntityInfo> GetAbilityTargets(EntityInfo owner, Ability ability)
		{
			// The template is looked up through the GameData service by TemplateId. Then every
			// playcard and stuff entity is wrapped as EntityInfo and kept only if AbilityApplier
			// accepts it as a target for this context.
			var template = this.Resolve<GameData>().GetAbilityTemplate(ability.TemplateId);
			var context = new AbilityContext(ability, template, owner);
			return this.GameWorld.Tactical.ListEntities().Select(EntityInfo.Create).Where(target => AbilityApplier.CanTarget(this.GameWorld.Tactical, context, target)).ToList();
		}
	}
}
