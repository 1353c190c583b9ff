/*
 * Grants a car's abilities to every playcard of one team. GetCondition lets the command run once
 * the game is initialized, and only if the car template is absent or known. Commit then walks the
 * team's playcards and adds one granted ability per bonus template and per granted-ability
 * template to each playcard. Each grant records the car as its source.
 */
using System;
using Evrino.MadDogs.Game.Commands.Tactical.Abilities;
using Evrino.MadDogs.Game.Components.Tactical;
using Evrino.MadDogs.Game.Events.Tactical;
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Commands.Tactical
{
	// The squad's car gives every playcard of the team its bonuses (passive abilities) and its granted abilities.
	// Without a car (no template id) nothing is granted.
	public sealed class ApplyCarBonusCommand : TacticalCommand
	{
		public TeamId Team { get; set; }
		public string CarTemplateId { get; set; }

		public override RequirementsBlock GetCondition()
		{
			return new RequirementsBlock
			{
				{ Check.GameIsInitialized },
				{ CarIsKnown, this.CarTemplateId }
			};
		}

		protected override void Commit(ExecutionContext context)
		{
			// A null id passes CarIsKnown, so returning here is what makes a car-less squad a
			// no-op.
			if (this.CarTemplateId == null) return;

			var car = context.GameData.GetCarTemplate(this.CarTemplateId);
			foreach (var entity in context.GameWorld.Tactical.Playcards.List(this.Team))
			{
				var info = EntityInfo.Create(entity);
				// The identity ties the car to this specific playcard's identity, so each
				// playcard's grants are traced to it separately.
				var providedBy = new Identity(IdentityType.Car, null, car.Id, Common.Identify(info));
				// A playcard without an abilities component gets a new one, so its grants are
				// never dropped.
				var abilities = entity.GetComponent<AbilitiesComponent>() ?? entity.AddComponent(new AbilitiesComponent());
				foreach (var template in car.Bonuses)
					abilities.Abilities.Add(AbilityApplier.Grant(context, info, template, providedBy));
				foreach (var template in car.GrantedAbilities)
					abilities.Abilities.Add(AbilityApplier.Grant(context, info, template, providedBy));
			}
		}

		public static bool? CarIsKnown(IServiceProvider services, string carTemplateId)
		{
			return carTemplateId == null || services.Resolve<GameData>().HasCarTemplate(carTemplateId);
		}

		public override string ToString()
		{
			return string.Format("ApplyCarBonusCommand Team: {0}, CarTemplateId: {1}", this.Team, this.CarTemplateId);
		}
	}
}
