/*
 * Creates a playcard entity with its full set of battle components. Create copies a strategy-side
 * playcard and its equipment into the command. Spawn, used by Commit and by InitializeCommand,
 * falls back to template values for stats left at zero or less, and to specialization defaults for
 * weapons left null. It then adds the entity to the playcard group, refreshes its grid cell, and
 * grants template and utility-item abilities.
 */
using System.Linq;
using Evrino.MadDogs.Game.Commands.Tactical.Abilities;
using Evrino.MadDogs.Game.Components.Tactical;
using Evrino.MadDogs.Game.Events.Tactical;
using Evrino.MadDogs.Game.Helpers.Strategy;
using Evrino.MadDogs.Game.Helpers.Tactical;
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Commands.Tactical
{
	// Puts a playcard on the battlefield. The command carries everything the battle needs from the
	// player's card (level, stats, weapons, utility item), so it runs in a world that has no strategy part.
	public sealed class SpawnPlaycardCommand : TacticalCommand
	{
		/// <summary>
		/// Movement speed given to every spawned playcard.
		/// </summary>
		public const float DefaultSpeed = 2f;

		public SpawnPlaycardCommand()
		{
			// -1 remains when no strategy item is copied in, as for NPC enemies; it is also the
			// text stored in a utility item's identity.
			this.ExternalId = -1;
			this.Level = 1;
		}

		public string PlaycardTemplateId { get; set; }
		public int ExternalId { get; set; }
		public int Level { get; set; }
		public int HitPoints { get; set; }
		public int ActionPoints { get; set; }
		public float Evasion { get; set; }
		public string RangedWeaponTemplateId { get; set; }
		public int RangedWeaponLevel { get; set; }
		public string MeleeWeaponTemplateId { get; set; }
		public int MeleeWeaponLevel { get; set; }
		public string UtilityItemTemplateId { get; set; }
		public TeamId Team { get; set; }
		public Point Position { get; set; }

		public static SpawnPlaycardCommand Create(StrategyHelpers strategy, int playcardItemId, TeamId team)
		{
			// Overload that places the playcard at Point.Zero.
			return Create(strategy, playcardItemId, team, Point.Zero);
		}

		public static SpawnPlaycardCommand Create(StrategyHelpers strategy, int playcardItemId, TeamId team, Point position)
		{
			var items = strategy.Items;
			var playcard = items.GetPlaycard(playcardItemId);
			var command = new SpawnPlaycardCommand
			{
				PlaycardTemplateId = playcard.TemplateId,
				ExternalId = playcardItemId,
				Level = playcard.Level,
				HitPoints = playcard.HitPoints,
				ActionPoints = playcard.ActionPoints,
				Evasion = playcard.Evasion,
				Team = team,
				Position = position
			};
			// An item id of 0 means nothing is equipped. The weapon template id then stays null
			// and Spawn picks a default.
			if (playcard.RangeWeaponItemId != 0)
			{
				var weapon = items.GetWeapon(playcard.RangeWeaponItemId);
				command.RangedWeaponTemplateId = weapon.TemplateId;
				command.RangedWeaponLevel = weapon.Level;
			}
			if (playcard.MeleeWeaponItemId != 0)
			{
				var weapon = items.GetWeapon(playcard.MeleeWeaponItemId);
				command.MeleeWeaponTemplateId = weapon.TemplateId;
				command.MeleeWeaponLevel = weapon.Level;
			}
			// A utility id of 0 leaves UtilityItemTemplateId null, so Spawn grants no utility
			// bonuses.
			if (playcard.UtilityItemId != 0)
				command.UtilityItemTemplateId = items.GetItem(playcard.UtilityItemId).TemplateId;
			return command;
		}

		public override RequirementsBlock GetCondition()
		{
			return new RequirementsBlock
			{
				{ Check.GameIsInitialized },
				{ Check.PositionIsFree, this.Position }
			};
		}

		protected override void Commit(ExecutionContext context)
		{
			// The work lives in Spawn so InitializeCommand can reuse it.
			this.Spawn(context);
		}

		internal EntityInfo Spawn(ExecutionContext context)
		{
			var gameData = context.GameData;
			var template = gameData.GetPlaycardTemplate(this.PlaycardTemplateId);
			var world = context.GameWorld.World;
			var entity = world.CreateEntity();
			world.GroupManager.Set(TacticalHelpers.PlaycardGroup, entity);

			// A value of zero or less falls back to the template. HitPoints 0 with a template
			// value of 120 gives 120 for both current and maximum.
			var hitPoints = this.HitPoints > 0 ? this.HitPoints : template.HitPoints;
			var actionPoints = this.ActionPoints > 0 ? this.ActionPoints : template.ActionPoints;
			entity.AddComponent(new PlaycardComponent { Id = entity.Id, ExternalId = this.ExternalId, TemplateId = template.Id, Level = this.Level, UtilityItemTemplateId = this.UtilityItemTemplateId });
			entity.AddComponent(new TeamComponent { Id = this.Team });
			entity.AddComponent(new PositionComponent { X = this.Position.X, Y = this.Position.Y });
			entity.AddComponent(new HealthComponent { HitPoints = hitPoints, MaxHitPoints = hitPoints });
			entity.AddComponent(new ArmorComponent());
			entity.AddComponent(new DefenseComponent { Evasion = this.Evasion });
			entity.AddComponent(new ActivityComponent { ActionPoints = actionPoints, MaxActionPoints = actionPoints });
			entity.AddComponent(new MovementComponent { Speed = DefaultSpeed });
			entity.AddComponent(new EffectsComponent());

			// A null weapon id takes the default for the template's weapon specialization from the
			// battle settings.
			var ranged = gameData.GetWeaponTemplate(this.RangedWeaponTemplateId ?? GetDefaultRangedWeapon(gameData.BattleSettings, template.WeaponSpecialization).Id);
			var melee = gameData.GetWeaponTemplate(this.MeleeWeaponTemplateId ?? GetDefaultMeleeWeapon(gameData.BattleSettings, template.WeaponSpecialization).Id);
			entity.AddComponent(CreateWeapon(new RangedWeaponComponent(), ranged, this.RangedWeaponLevel, 0));
			// Only the melee weapon gets the template's MeleeDamageBonus; ranged gets 0.
			entity.AddComponent(CreateWeapon(new MeleeWeaponComponent(), melee, this.MeleeWeaponLevel, template.MeleeDamageBonus));
			// A magazine is added only for ranged templates that define a size, and it starts
			// full.
			if (ranged.MagazineSize.HasValue)
				entity.AddComponent(new WeaponMagazineComponent { ShotsLeft = ranged.MagazineSize.Value, Capacity = ranged.MagazineSize.Value });

			// The cell is refreshed once the entity already has its position and team components.
			context.GameWorld.Tactical.Grid.UpdateCell(this.Position);
			var info = EntityInfo.Create(entity);
			var owner = Common.Identify(info);
			var abilities = entity.AddComponent(new AbilitiesComponent());
			// A null ability list is treated as empty.
			foreach (var abilityTemplate in template.Abilities ?? Enumerable.Empty<AbilityTemplate>())
			{
				// The source kind comes from AbilityApplier.GetKind, with the playcard template as
				// provider under the owner's identity.
				var providedBy = new Identity(AbilityApplier.GetKind(abilityTemplate), null, template.Id, owner);
				abilities.Abilities.Add(AbilityApplier.Grant(context, info, abilityTemplate, providedBy));
			}

			if (this.UtilityItemTemplateId != null)
			{
				var utility = gameData.GetUtilityItemTemplate(this.UtilityItemTemplateId);
				// ExternalId is stored as text, so a playcard without a strategy item yields "-1"
				// here.
				var item = new Identity(IdentityType.Item, this.ExternalId.ToString(), utility.Id, owner);
				foreach (var bonus in utility.Bonuses)
				{
					foreach (var abilityTemplate in bonus.GrantedAbilities)
						abilities.Abilities.Add(AbilityApplier.Grant(context, info, abilityTemplate, new Identity(IdentityType.Utility, null, utility.Id, item)));
					foreach (var effect in bonus.OwnerEffects)
						AbilityApplier.AddEffect(context, new Identity(IdentityType.Activator, null, utility.Id, item), effect, info, info, null);
				}
			}
			return info;
		}

		private static WeaponComponent CreateWeapon(WeaponComponent weapon, WeaponTemplate template, int level, int damageBonus)
		{
			weapon.TemplateId = template.Id;
			weapon.Type = template.Type;
			// The flat damage bonus is added to the template's damage.
			weapon.Damage = template.DamageHitPoints + damageBonus;
			// The modifier grows linearly from 1 at level 1, and levels of 0 or less count as 1. A
			// bonus of 0.1 at level 3 gives 1 + 0.1 × 2 = 1.2.
			weapon.DamageModifier = 1f + template.DamageMultiplierBonusPerLevel * (System.Math.Max(1, level) - 1);
			weapon.Accuracy = template.Accuracy;
			weapon.CriticalStrikeChance = template.CriticalStrikeChance;
			return weapon;
		}

		private static WeaponTemplate GetDefaultRangedWeapon(BattleSettings settings, WeaponType specialization)
		{
			switch (specialization)
			{
				case WeaponType.MachineGun:
					return settings.DefaultMachineGunWeapon;
				case WeaponType.Shotgun:
					return settings.DefaultShotgunWeapon;
				case WeaponType.Sniper:
					return settings.DefaultSniperWeapon;
				default:
					// Any other specialization, melee ones included, gets the pistol.
					return settings.DefaultPistolWeapon;
			}
		}

		private static WeaponTemplate GetDefaultMeleeWeapon(BattleSettings settings, WeaponType specialization)
		{
			switch (specialization)
			{
				case WeaponType.Knife:
					return settings.DefaultEdgedWeapon;
				case WeaponType.Club:
					return settings.DefaultBluntWeapon;
				default:
					// Any other specialization, ranged ones included, gets the generic melee
					// weapon.
					return settings.DefaultMeleeWeapon;
			}
		}

		public override string ToString()
		{
			return string.Format("SpawnPlaycardCommand PlaycardTemplateId: {0}, ExternalId: {1}, Team: {2}, Position: {3}", this.PlaycardTemplateId, this.ExternalId, this.Team, this.Position);
		}
	}
}
