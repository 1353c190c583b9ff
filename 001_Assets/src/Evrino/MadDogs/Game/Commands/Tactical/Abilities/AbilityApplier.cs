/*
 * Carries out the tactical abilities. CheckConditions, CanTarget and CanTargetPoint decide whether
 * a use is legal, using the cells from GetUsePoints. Use pays the action points, updates the
 * ability's counters and dispatches on the template id: Attack, reload, overwatch, C4 detonation,
 * planting through SpawnStuff, or effects on the cells from GetImpactPoints. HasReaction and React
 * let overwatchers and traps answer a walker, and planted stuff goes off through Explode. Ability
 * ids are compared with the string constants below.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evrino.MadDogs.Game.Components.Tactical;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.Game.Events.Tactical;
using Evrino.MadDogs.Game.Helpers.Tactical;
using Evrino.MadDogs.GameParameters;
using Evrino.MadDogs.Server.Api.Channels.BattleRoom;

namespace Evrino.MadDogs.Game.Commands.Tactical.Abilities
{
	// The rules of the abilities. Weapon attacks roll to hit (weapon accuracy, less for distance, cover and
	// the target's evasion) and to strike critically; the damage goes to the armour first. Reload fills the
	// magazine, overwatch fires once at the first enemy that moves in range, the planting abilities put stuff
	// (C4, mines, traps) on the ground, and every other ability applies its template's effects.
	public static class AbilityApplier
	{
		/// <summary>
		/// Template ids with built-in behaviour; any other id goes through the generic planting and
		/// effect branches of Use.
		/// </summary>
		public const string MeleeAttack = "MeleeAttack";
		public const string RangedAttack = "RangedAttack";
		public const string Reload = "Reload";
		public const string Evasion = "Evasion";
		public const string MeleeOverwatch = "MeleeOverwatch";
		public const string RangedOverwatch = "RangedOverwatch";
		public const string PlantC4 = "PlantC4";
		public const string PlantMine = "PlantMine";
		public const string SetTrap = "SetTrap";
		public const string DetonateC4 = "DetonateC4";
		public const string C4Explosion = "C4Explosion";

		/// <summary>
		/// Hit chance loses 0.02 per cell of distance beyond the first, 0.2 for half cover and 0.4
		/// for full cover, and the result is clamped to [0.05, 0.95]. A critical hit doubles the
		/// damage, and ImpactRadius 1 makes GetArea a 3×3 square.
		/// </summary>
		private const float DistancePenalty = 0.02f;
		private const float HalfCoverPenalty = 0.2f;
		private const float FullCoverPenalty = 0.4f;
		private const float MinHitChance = 0.05f;
		private const float MaxHitChance = 0.95f;
		private const float CriticalDamageMultiplier = 2f;
		private const int ImpactRadius = 1;

		/// <summary>
		/// Passives and the two overwatch abilities count as Passive; the basic attacks, reload and
		/// evasion as Self; every other ability as Active.
		/// </summary>
		public static IdentityType GetKind(AbilityTemplate template)
		{
			if (template.IsPassive() || template.Id == MeleeOverwatch || template.Id == RangedOverwatch) return IdentityType.Passive;
			if (template.Id == MeleeAttack || template.Id == RangedAttack || template.Id == Reload || template.Id == Evasion) return IdentityType.Self;
			return IdentityType.Active;
		}

		// A new ability of the owner; a passive one puts its effects on the owner for the whole battle.
		public static Ability Grant(ExecutionContext context, EntityInfo owner, AbilityTemplate template, Identity providedBy)
		{
			var ability = new Ability { TemplateId = template.Id, ProvidedBy = providedBy, Charges = template.Charges };
			// The ability remembers the weapon it fires. Melee attack and melee overwatch take the
			// melee weapon; ranged attack, ranged overwatch and reload take the ranged one. A
			// missing weapon leaves null.
			if (template.Id == MeleeAttack || template.Id == MeleeOverwatch)
				ability.WeaponTemplateId = owner.MeleeWeapon == null ? null : owner.MeleeWeapon.TemplateId;
			else if (template.Id == RangedAttack || template.Id == RangedOverwatch || template.Id == Reload)
				ability.WeaponTemplateId = owner.RangedWeapon == null ? null : owner.RangedWeapon.TemplateId;

			if (template.IsPassive())
			{
				// The effects come from an Activator identity that wraps the ability's own, and
				// they are given no duration.
				var source = new Identity(IdentityType.Activator, null, template.Id, ability.GetIdentity());
				foreach (var effect in template.Effects)
					AddEffect(context, source, effect, owner, owner, null);
			}
			return ability;
		}

		public static void AddEffect(ExecutionContext context, Identity source, EffectTemplate template, EntityInfo owner, EntityInfo target, int? duration)
		{
			// The value is computed once, at application, from the owner and the target; the
			// duration is counted in turn beginnings.
			Effects.AddEffect(target, new Effect
			{
				Source = source,
				Attribute = template.Attribute,
				Value = template.Value(new EffectContext(owner, target)),
				DurationUnits = EntityEvent.BeginingOfTurn,
				Duration = duration
			}, context);
		}

		public static bool HasTurn(TacticalHelpers tactical, EntityInfo info)
		{
			// Stuff has no turn of its own. It may act only while its owning playcard exists and
			// is enabled.
			if (info.Stuff == null) return info.Entity.HasComponent<EnabledComponent>();

			var owner = tactical.Playcards.Find(info.Stuff.OwnerId);
			return owner != null && owner.HasComponent<EnabledComponent>();
		}

		public static bool CheckConditions(AbilityContext context, IServiceProvider services)
		{
			var tactical = services.Resolve<GameWorld>().Tactical;
			var owner = context.Owner;
			// Dead owners, missing abilities, owners without a turn and failed template conditions
			// are refused first. An owner with an Activity also needs action points left; an owner
			// without one skips that check.
			if (owner.IsDead || context.Ability == null || !HasTurn(tactical, owner) || !context.Template.CheckUseCondition(context)) return false;
			if (owner.Activity != null && owner.Activity.ActionPoints <= 0) return false;

			switch (context.Template.Id)
			{
				case RangedAttack:
				case RangedOverwatch:
					// Ranged use needs a ranged weapon and, if it has a magazine, a shot left.
					// Reload needs a magazine that is not full, and detonation needs at least one
					// live C4 charge of the owner.
					return owner.RangedWeapon != null && (owner.WeaponMagazine == null || owner.WeaponMagazine.ShotsLeft > 0);
				case MeleeAttack:
				case MeleeOverwatch:
					return owner.MeleeWeapon != null;
				case Reload:
					return owner.WeaponMagazine != null && owner.WeaponMagazine.ShotsLeft < owner.WeaponMagazine.Capacity;
				case DetonateC4:
					return ListCharges(tactical, owner).Any();
				default:
					return true;
			}
		}

		public static bool CanTarget(TacticalHelpers tactical, AbilityContext context, EntityInfo target)
		{
			var owner = context.Owner;
			var type = context.Template.Type;
			// Only Targeted abilities pick entities, and both ends need a position. The attacks
			// also demand an enemy other than the owner. The target must stand in the use zone,
			// and every ability except the melee attack also needs line of sight.
			if (type != AbilityType.Targeted || target.IsDead || target.Position == null || owner.Position == null) return false;

			var isAttack = context.Template.Id == MeleeAttack || context.Template.Id == RangedAttack;
			if (isAttack && (target.Id == owner.Id || !IsEnemy(owner, target))) return false;
			if (!GetUsePoints(tactical, context.Ability, owner.Position).Contains(target.Position)) return false;
			return context.Template.Id == MeleeAttack || tactical.Grid.HasLineOfSight(owner.Position, target.Position);
		}

		public static bool CanTargetPoint(TacticalHelpers tactical, AbilityContext context, Point point)
		{
			if (context.Template.Type != AbilityType.Ground || context.Owner.Position == null) return false;
			if (!GetUsePoints(tactical, context.Ability, context.Owner.Position).Contains(point)) return false;
			// Planting abilities need a free cell; other ground abilities may aim at any usable
			// point.
			return GetPlantedStuff(tactical.Resolve<GameData>(), context.Template.Id) == null || tactical.Grid.IsFree(point);
		}

		public static HashSet<Point> GetUsePoints(TacticalHelpers tactical, Ability ability, Point source)
		{
			var zone = ability.GetUseZone(tactical.Resolve<GameData>());
			// Without a use zone, only the source cell is usable; unused and obstacle cells are
			// always removed.
			var points = zone == null ? new HashSet<Point> { source } : zone.ZoneGenerator(ZoneConstructor.Default)(source, 0f);
			points.RemoveWhere(p => !IsOnMap(tactical, p));
			return points;
		}

		public static HashSet<Point> GetImpactPoints(TacticalHelpers tactical, Ability ability, Point source, Point target)
		{
			var gameData = tactical.Resolve<GameData>();
			var template = gameData.GetAbilityTemplate(ability.TemplateId);
			// An impact zone on the template takes precedence, centred on the target. Otherwise
			// planting abilities and effectless ground abilities hit only the target cell, and
			// other ground abilities hit the 3×3 area around it. Targeted abilities hit the
			// target, and anything else hits the user's own cell.
			if (template.ImpactZone != null)
			{
				var zone = template.ImpactZone.ZoneGenerator(ZoneConstructor.Default)(target, 0f);
				zone.RemoveWhere(p => !IsOnMap(tactical, p));
				return zone;
			}

			switch (template.Type)
			{
				case AbilityType.Ground:
					if (GetPlantedStuff(gameData, template.Id) != null || template.Effects.Count == 0) return new HashSet<Point> { target };
					return GetArea(tactical, target);
				case AbilityType.Targeted:
					return new HashSet<Point> { target };
				default:
					return new HashSet<Point> { source };
			}
		}

		public static void Use(ExecutionContext context, EntityInfo owner, string abilityTemplateId, EntityInfo target, Point targetPosition)
		{
			var tactical = context.GameWorld.Tactical;
			// Throws when the owner has no ability with this id.
			var ability = owner.Abilities.First(a => a.TemplateId == abilityTemplateId);
			var template = context.GameData.GetAbilityTemplate(abilityTemplateId);
			// A template without UseCost costs nothing. The cost is deducted as an ActionPoints
			// change before anything is resolved, and Charges only go down for abilities that have
			// them.
			var cost = template.UseCost == null ? 0 : template.UseCost(new AbilityContext(ability, template, owner));
			var identity = ability.GetIdentity();

			context.Events.Add(new AbilityIsUsedEvent(identity, Common.Identify(target), targetPosition, abilityTemplateId));
			Effects.Change(owner, EffectAttribute.ActionPoints, -cost, identity, context);
			ability.UseCount++;
			ability.Cooldown = template.Cooldown;
			if (ability.Charges.HasValue) ability.Charges--;

			switch (abilityTemplateId)
			{
				case MeleeAttack:
				case RangedAttack:
					Attack(context, owner, ability, identity, target);
					break;
				case Reload:
					owner.WeaponMagazine.ShotsLeft = owner.WeaponMagazine.Capacity;
					context.Events.Add(new EntityWeaponMagazineShotsChangedEvent(GetWeaponIdentity(owner), identity, owner.WeaponMagazine.ShotsLeft));
					break;
				case MeleeOverwatch:
				case RangedOverwatch:
					// Overwatch is a one-unit State effect counted in turn beginnings; React
					// withdraws it after the watcher fires.
					Effects.AddEffect(owner, new Effect
					{
						Source = new Identity(IdentityType.Activator, null, abilityTemplateId, identity),
						Attribute = EffectAttribute.State,
						Status = EffectStatus.Overwatch,
						DurationUnits = EntityEvent.BeginingOfTurn,
						Duration = 1
					}, context);
					context.Events.Add(new EntityOverwatchStartedEvent { Entity = Common.Identify(owner) });
					break;
				case DetonateC4:
					// Every live C4 charge of the owner explodes on the entities in its 3×3 area,
					// except itself. ListCharges returns a list, so the blasts cannot change the
					// set being iterated.
					foreach (var charge in ListCharges(tactical, owner))
						Explode(context, charge, GetArea(tactical, charge.Position).SelectMany(p => tactical.Grid.GetEntitiesAt(p)).Where(e => e.Id != charge.Id).Select(EntityInfo.Create));
					break;
				default:
					var stuff = GetPlantedStuff(context.GameData, abilityTemplateId);
					if (stuff != null)
					{
						// A planted C4 charge carries C4Explosion as its ability, which is how
						// DetonateC4 finds it. Mines and traps keep the planting id, and FindTrap
						// treats them as traps.
						SpawnStuff(context, owner, stuff, abilityTemplateId == PlantC4 ? C4Explosion : abilityTemplateId, targetPosition);
						break;
					}

					var source = new Identity(IdentityType.Activator, null, abilityTemplateId, identity);
					// Area abilities reach every entity on the impact cells; others hit the
					// target, or the user when there is none. Lasting effects run 1 turn on the
					// user and 2 on anyone else, and instant ones get no duration.
					var targets = template.Type == AbilityType.Ground || template.ImpactZone != null
						? GetImpactPoints(tactical, ability, owner.Position, targetPosition).SelectMany(p => tactical.Grid.GetEntitiesAt(p)).Select(EntityInfo.Create).ToList()
						: new List<EntityInfo> { target ?? owner };
					foreach (var affected in targets)
					{
						foreach (var effect in template.Effects)
							AddEffect(context, source, effect, owner, affected, Effects.IsInstant(effect.Attribute) ? (int?)null : affected.Id == owner.Id ? 1 : 2);
					}
					break;
			}

			context.Events.Add(new AbilityHasBeenUsedEvent(identity, abilityTemplateId));
		}

		/// <summary>
		/// Whether React would do anything for walker: an enemy trap on its cell, or an overwatcher
		/// that covers it.
		/// </summary>
		internal static bool HasReaction(EntityInfo walker, ExecutionContext context)
		{
			var tactical = context.GameWorld.Tactical;
			return FindTrap(tactical, walker) != null || FindWatchers(tactical, walker).Any();
		}

		// Overwatching enemies fire at the walker; an enemy trap on its cell goes off and stops the walk.
		internal static bool React(EntityInfo walker, ExecutionContext context)
		{
			// Watchers are gathered before any shot. Each fires its matching basic attack, or the
			// overwatch ability itself when it has none, and then loses its overwatch. Firing
			// stops as soon as the walker dies. Traps are checked only after every watcher has
			// fired, and a result of true means the walk must stop.
			var tactical = context.GameWorld.Tactical;
			foreach (var watcher in FindWatchers(tactical, walker))
			{
				var overwatch = watcher.Effects.Active.First(e => e.Status == EffectStatus.Overwatch);
				var attack = overwatch.Source.TemplateId == MeleeOverwatch ? MeleeAttack : RangedAttack;
				var ability = watcher.Abilities.FirstOrDefault(a => a.TemplateId == attack) ?? watcher.Abilities.First(a => a.TemplateId == overwatch.Source.TemplateId);
				var identity = ability.GetIdentity();
				context.Events.Add(new AbilityIsUsedEvent(identity, Common.Identify(walker), walker.Position, ability.TemplateId));
				Attack(context, watcher, ability, identity, walker);
				context.Events.Add(new EntityOverwatchInterruptedEvent { Entity = Common.Identify(watcher), InterruptionSource = Common.Identify(walker) });
				Effects.Withdraw(watcher, overwatch, context);
				if (walker.IsDead) return true;
			}

			var trap = FindTrap(tactical, walker);
			if (trap == null) return false;

			Explode(context, trap, new[] { walker });
			return true;
		}

		private static void Attack(ExecutionContext context, EntityInfo owner, Ability ability, Identity identity, EntityInfo target)
		{
			var melee = ability.TemplateId == MeleeAttack || ability.TemplateId == MeleeOverwatch;
			var weapon = melee ? (WeaponComponent)owner.MeleeWeapon : owner.RangedWeapon;
			Point from = owner.Position, to = target.Position;
			weapon.AttacksCount++;

			// Example: accuracy 0.8 at distance 6 with half cover, against evasion 0.1, gives 0.8
			// − 0.1 − 0.2 − 0.1 = 0.4. Melee skips distance, cover and ammunition, but evasion
			// applies to both.
			var chance = weapon.Accuracy;
			if (!melee)
			{
				if (owner.WeaponMagazine != null)
				{
					// A ranged shot spends one round whether it hits or not.
					owner.WeaponMagazine.ShotsLeft--;
					context.Events.Add(new EntityWeaponMagazineShotsChangedEvent(GetWeaponIdentity(owner), identity, owner.WeaponMagazine.ShotsLeft));
				}

				var cover = context.GameWorld.Tactical.Grid.GetCover(from, to);
				chance -= DistancePenalty * Math.Max(0f, (to - from).GetMagnitude() - 1f);
				chance -= cover == CellState.CoveredFull ? FullCoverPenalty : cover == CellState.CoveredHalf ? HalfCoverPenalty : 0f;
			}
			if (target.Defense != null) chance -= target.Defense.Evasion;

			var targetIdentity = Common.Identify(target);
			if (!context.Random.Roll(Math.Max(MinHitChance, Math.Min(MaxHitChance, chance))))
			{
				context.Events.Add(new ShotMissTargetEvent(identity, targetIdentity, to, ability.TemplateId));
				return;
			}

			var critical = context.Random.Roll(weapon.CriticalStrikeChance);
			context.Events.Add(new ShotHitTargetEvent(identity, targetIdentity, to, ability.TemplateId, critical));
			if (critical) context.Events.Add(new ShotCriticalStrikeTargetEvent(identity, targetIdentity, to, ability.TemplateId));

			// Damage 10 with modifier 1.5 gives 15, or 30 on a critical. Math.Round rounds halves
			// to even, so 12.5 becomes 12. The loss is applied as a Health effect with no
			// duration.
			var damage = (int)Math.Round(weapon.Damage * weapon.DamageModifier * (critical ? CriticalDamageMultiplier : 1f));
			Effects.AddEffect(target, new Effect { Source = identity, Attribute = EffectAttribute.Health, Value = -damage }, context);
		}

		private static void Explode(ExecutionContext context, EntityInfo stuff, IEnumerable<EntityInfo> victims)
		{
			// Uses the first ability, the one SpawnStuff gives every stuff entity.
			var ability = stuff.Abilities.First();
			var identity = ability.GetIdentity();
			var template = context.GameData.GetAbilityTemplate(ability.TemplateId);
			var ownerEntity = context.GameWorld.Tactical.Playcards.Find(stuff.Stuff.OwnerId);
			// Effects are computed from the owning playcard while it still exists, and from the
			// stuff itself otherwise.
			var owner = ownerEntity == null ? stuff : EntityInfo.Create(ownerEntity);
			var source = new Identity(IdentityType.Activator, null, template.Id, identity);

			context.Events.Add(new AbilityIsUsedEvent(identity, null, stuff.Position, template.Id));
			// The victims are copied first, so applying effects cannot change the lazy sequence
			// being walked; lasting effects run 2 turns. Afterwards the stuff loses all its hit
			// points, so each charge, mine or trap goes off once.
			foreach (var victim in victims.ToList())
			{
				foreach (var effect in template.Effects)
					AddEffect(context, source, effect, owner, victim, Effects.IsInstant(effect.Attribute) ? (int?)null : 2);
			}
			Effects.Change(stuff, EffectAttribute.Health, -stuff.Health.HitPoints, identity, context);
			context.Events.Add(new AbilityHasBeenUsedEvent(identity, template.Id));
		}

		private static void SpawnStuff(ExecutionContext context, EntityInfo owner, StuffTemplate template, string abilityTemplateId, Point position)
		{
			var world = context.GameWorld.World;
			var entity = world.CreateEntity();
			// The entity joins the stuff group and takes the owner's team, so IsEnemy can tell
			// friend from foe. It gets 1 hit point, which Explode removes after use.
			world.GroupManager.Set(TacticalHelpers.StuffGroup, entity);
			entity.AddComponent(new StuffComponent { TemplateId = template.Id, OwnerId = owner.Id, AbilityTemplateId = abilityTemplateId });
			entity.AddComponent(new TeamComponent { Id = owner.Team });
			entity.AddComponent(new PositionComponent { X = position.X, Y = position.Y });
			entity.AddComponent(new HealthComponent { HitPoints = 1, MaxHitPoints = 1 });
			entity.AddComponent(new EffectsComponent());
			var abilities = entity.AddComponent(new AbilitiesComponent());
			abilities.Abilities.Add(new Ability { TemplateId = abilityTemplateId, ProvidedBy = new Identity(IdentityType.Entity, entity.Id.ToString(), template.Id, null) });
			context.Events.Add(new StuffIsSpawnedEvent(entity.Id));
		}

		private static StuffTemplate GetPlantedStuff(GameData gameData, string abilityTemplateId)
		{
			switch (abilityTemplateId)
			{
				case PlantC4:
					return gameData.Stuff.C4Charge;
				case PlantMine:
					return gameData.Stuff.PersonnelMine;
				case SetTrap:
					return gameData.Stuff.Springtrap;
				default:
					return null;
			}
		}

		private static IEnumerable<EntityInfo> ListCharges(TacticalHelpers tactical, EntityInfo owner)
		{
			// The owner's live stuff whose ability is C4Explosion, collected into a list.
			return tactical.Stuff.ListOwnedBy(owner.Id).Select(EntityInfo.Create).Where(s => s.IsAlive && s.Stuff.AbilityTemplateId == C4Explosion).ToList();
		}

		private static EntityInfo FindTrap(TacticalHelpers tactical, EntityInfo walker)
		{
			// Any enemy stuff on the walker's cell other than a C4 charge counts as a trap; the
			// first one found is used.
			return tactical.Grid.GetEntitiesAt(walker.Position).Select(EntityInfo.Create)
				.FirstOrDefault(s => s.Stuff != null && s.Stuff.AbilityTemplateId != C4Explosion && IsEnemy(s, walker));
		}

		private static IEnumerable<EntityInfo> FindWatchers(TacticalHelpers tactical, EntityInfo walker)
		{
			return tactical.Playcards.List().Select(EntityInfo.Create).Where(watcher =>
			{
				// A watcher qualifies when it is a live enemy with an active overwatch effect and
				// still has the ability that started it. That ability's use zone must also cover
				// the walker's cell. Ranged watchers further need a shot left and line of sight.
				if (watcher.IsDead || !IsEnemy(watcher, walker) || watcher.Effects == null) return false;

				var overwatch = watcher.Effects.Active.FirstOrDefault(e => e.Status == EffectStatus.Overwatch);
				var ability = overwatch == null ? null : watcher.Abilities.FirstOrDefault(a => a.TemplateId == overwatch.Source.TemplateId);
				if (ability == null || !GetUsePoints(tactical, ability, watcher.Position).Contains(walker.Position)) return false;

				return ability.TemplateId == MeleeOverwatch
					? watcher.MeleeWeapon != null
					: watcher.RangedWeapon != null && (watcher.WeaponMagazine == null || watcher.WeaponMagazine.ShotsLeft > 0) && tactical.Grid.HasLineOfSight(watcher.Position, walker.Position);
			}).ToList();
		}

		private static Identity GetWeaponIdentity(EntityInfo owner)
		{
			// Always names the ranged weapon, the one whose magazine the shot events report.
			return new Identity(IdentityType.WeaponTemplate, null, owner.RangedWeapon.TemplateId, Common.Identify(owner));
		}

		private static HashSet<Point> GetArea(TacticalHelpers tactical, Point center)
		{
			var area = new HashSet<Point>();
			for (var dy = -ImpactRadius; dy <= ImpactRadius; dy++)
			{
				for (var dx = -ImpactRadius; dx <= ImpactRadius; dx++)
				{
					var point = new Point(center.X + dx, center.Y + dy);
					if (IsOnMap(tactical, point)) area.Add(point);
				}
			}
			return area;
		}

		/// <summary>
		/// Unused and obstacle cells count as off the map for every zone and area.
		/// </summary>
		private static bool IsOnMap(TacticalHelpers tactical, Point point)
		{
			var state = tactical.Grid.GetGrid().GetState(point);
			return state != CellState.Unused && state != CellState.Obstacle;
		}

		private static bool IsEnemy(EntityInfo a, EntityInfo b)
		{
			// An entity without a team is never an enemy of anything.
			return a.Team != null && b.Team != null && a.Team.Id != b.Team.Id;
		}
	}
}
