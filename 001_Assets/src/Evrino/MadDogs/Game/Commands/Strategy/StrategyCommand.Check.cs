/*
 * Predicates that commands list as requirements, as the RequirementsBlock entries of the raid
 * commands show. Each takes the IServiceProvider plus ids, resolves the helper it needs and
 * answers about the live game world. They follow one convention for bool?: null when the subject
 * entity is missing or lacks the expected component, otherwise true or false. The negated forms go
 * through Not, so null stays null. Several share the private lookups at the bottom, and
 * ItemCanBeSold builds on IsInSquad and IsLastCopyOfBusyPlaycard.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evrino.MadDogs.Artemis;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.Game.Helpers.Strategy;
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Commands.Strategy
{
	public abstract partial class StrategyCommand
	{
		public static partial class Check
		{
			public static bool? ProcessIsStarted(IServiceProvider services, int processId)
			{
				return services.Resolve<ProcessesHelper>().Find(processId) != null;
			}

			/// <summary>
			/// Null when the process id is unknown; otherwise the process component is asked
			/// against the current GameTime.
			/// </summary>
			public static bool? ProcessIsFinished(IServiceProvider services, int processId)
			{
				var entity = services.Resolve<ProcessesHelper>().Find(processId);
				if (entity == null) return null;
				return entity.GetComponent<ProcessComponent>().IsFinished(services.Resolve<GameTime>());
			}

			public static bool? ItemIsEquipped(IServiceProvider services, int itemId)
			{
				var entity = services.Resolve<ItemsHelper>().Find(itemId);
				if (entity == null) return null;
				return entity.HasComponent<EquipedItemComponent>();
			}

			public static bool? ItemIsNotEquiped(IServiceProvider services, int itemId)
			{
				return Not(ItemIsEquipped(services, itemId));
			}

			public static bool? ItemIsNotOccupied(IServiceProvider services, int itemId)
			{
				var entity = services.Resolve<ItemsHelper>().Find(itemId);
				if (entity == null) return null;
				return !entity.HasComponent<OccupationComponent>();
			}

			/// <summary>
			/// Every condition must hold. The quantity is positive and no larger than the stack.
			/// The item is not equipped, occupied or in a squad, and it is not the last copy of a
			/// playcard that still holds equipment or trains a talent. At least one shop lot offers
			/// its template. Example: a stack of 3 idle, unequipped weapons that the shop lists can
			/// sell 1 to 3, but not 0 or 4.
			/// </summary>
			public static bool? ItemCanBeSold(IServiceProvider services, int itemId, int quantity)
			{
				var entity = services.Resolve<ItemsHelper>().Find(itemId);
				if (entity == null) return null;

				var item = entity.GetComponent<ItemComponent>();
				return quantity > 0
					&& item.Quantity >= quantity
					&& !entity.HasComponent<EquipedItemComponent>()
					&& !entity.HasComponent<OccupationComponent>()
					&& !IsInSquad(entity)
					&& !IsLastCopyOfBusyPlaycard(services, entity, quantity)
					&& services.Resolve<GameData>().GetShopLots(false).Any(l => l.Item.Id == item.TemplateId);
			}

			public static bool? CarIsInSquad(IServiceProvider services, int carItemId)
			{
				var entity = services.Resolve<ItemsHelper>().Find(carItemId);
				if (entity == null || !entity.HasComponent<CarComponent>()) return null;
				return entity.GetComponent<CarComponent>().IsInSquad;
			}

			public static bool? PlaycardIsInSquad(IServiceProvider services, int playcardItemId)
			{
				var entity = services.Resolve<ItemsHelper>().Find(playcardItemId);
				if (entity == null || !entity.HasComponent<PlaycardComponent>()) return null;
				return PlaycardsFilter.IsInSquad(entity);
			}

			public static bool? PlaycardIsNotBusy(IServiceProvider services, int playcardItemId)
			{
				var entity = services.Resolve<ItemsHelper>().Find(playcardItemId);
				if (entity == null || !entity.HasComponent<PlaycardComponent>()) return null;
				return PlaycardsFilter.IsNotBusy(entity);
			}

			/// <summary>
			/// Null unless both items exist and the first is a playcard. Melee weapons and utility
			/// items suit any playcard. A ranged weapon needs the playcard template's
			/// WeaponSpecialization to equal the weapon type, and any other item type is refused.
			/// </summary>
			public static bool? PlaycardCanEquipItem(IServiceProvider services, int playcardItemId, int itemId)
			{
				var items = services.Resolve<ItemsHelper>();
				var playcardEntity = items.Find(playcardItemId);
				var itemEntity = items.Find(itemId);
				if (playcardEntity == null || itemEntity == null || !playcardEntity.HasComponent<PlaycardComponent>()) return null;

				var gameData = services.Resolve<GameData>();
				var itemTemplate = GetItemTemplate(services, itemEntity);
				switch (itemTemplate.Type)
				{
					case ItemType.Weapon:
						var weaponTemplate = gameData.GetWeaponTemplate(itemTemplate.Id);
						if (weaponTemplate.IsMelee()) return true;
						return gameData.GetPlaycardTemplate(playcardEntity.GetComponent<PlaycardComponent>().TemplateId).WeaponSpecialization == weaponTemplate.Type;
					case ItemType.UtilityItem:
						return true;
					default:
						return false;
				}
			}

			public static bool? WeaponCanBeScrapped(IServiceProvider services, int weaponItemId)
			{
				var entity = services.Resolve<ItemsHelper>().Find(weaponItemId);
				if (entity == null || !entity.HasComponent<WeaponComponent>()) return null;
				return !entity.HasComponent<EquipedItemComponent>() && !entity.HasComponent<OccupationComponent>();
			}

			public static bool? MissionIsExists(IServiceProvider services, string missionTemplateId)
			{
				return services.Resolve<MissionsHelper>().Find(missionTemplateId) != null;
			}

			public static bool? MissionIsStarted(IServiceProvider services, string missionTemplateId)
			{
				var entity = services.Resolve<MissionsHelper>().Find(missionTemplateId);
				if (entity == null) return null;
				return MissionsFilter.IsStarted(entity);
			}

			/// <summary>
			/// A tier without a raid entity reports false rather than null. A ProcessId of 0 means
			/// no process is attached, which is what makes the raid available.
			/// </summary>
			public static bool? RaidMissionIsAvailable(IServiceProvider services, RaidMissionTier tier)
			{
				var entity = services.Resolve<RaidMissionsHelper>().Get(tier);
				if (entity == null) return false;
				return entity.GetComponent<RaidMissionComponent>().ProcessId == 0;
			}

			public static bool? RaidMissionIsStarted(IServiceProvider services, RaidMissionTier tier)
			{
				return GetRaidMissionProcess(services, tier) != null;
			}

			/// <summary>
			/// Null when the raid has not been started or its process entity is gone.
			/// </summary>
			public static bool? RaidMissionIsComplete(IServiceProvider services, RaidMissionTier tier)
			{
				var process = GetRaidMissionProcess(services, tier);
				if (process == null) return null;
				return process.IsFinished(services.Resolve<GameTime>());
			}

			/// <summary>
			/// The existence check comes first, so an unknown quest id gives null instead of
			/// reaching CanBeCompleted.
			/// </summary>
			public static bool? DailyQuestCanBeCompleted(IServiceProvider services, string dailyQuestId)
			{
				var dailyQuests = services.Resolve<DailyQuestsHelper>();
				if (dailyQuests.Find(dailyQuestId) == null) return null;
				return dailyQuests.CanBeCompleted(dailyQuestId);
			}

			/// <summary>
			/// A KeyNotFoundException from GetLevelTemplate, meaning there is no template for the
			/// current level, reads as false. Otherwise, with ExperienceForNextLevel at 500,
			/// exactly 500 experience already passes.
			/// </summary>
			public static bool? HasEnoughExperienceToLevelUp(IServiceProvider services)
			{
				var player = services.Resolve<PlayerHelper>();
				LevelTemplate levelTemplate;
				try
				{
					levelTemplate = services.Resolve<GameData>().GetLevelTemplate(player.Level);
				}
				catch (KeyNotFoundException)
				{
					return false;
				}
				return player.Experience >= levelTemplate.ExperienceForNextLevel;
			}

			/// <summary>
			/// Follows the raid entity, then its ProcessId, then the process entity. A zero id or
			/// any missing link yields null, which the raid predicates above turn into false or
			/// null.
			/// </summary>
			private static ProcessComponent GetRaidMissionProcess(IServiceProvider services, RaidMissionTier tier)
			{
				var entity = services.Resolve<RaidMissionsHelper>().Get(tier);
				if (entity == null) return null;

				var processId = entity.GetComponent<RaidMissionComponent>().ProcessId;
				if (processId == 0) return null;

				var processEntity = services.Resolve<ProcessesHelper>().Find(processId);
				return processEntity == null ? null : processEntity.GetComponent<ProcessComponent>();
			}

			private static ItemTemplate GetItemTemplate(IServiceProvider services, Entity itemEntity)
			{
				return services.Resolve<GameData>().GetItemTemplate(itemEntity.GetComponent<ItemComponent>().TemplateId);
			}

			/// <summary>
			/// Covers both kinds of squad member: a playcard through PlaycardsFilter and a car
			/// through its own IsInSquad flag. An entity that is neither is not in a squad.
			/// </summary>
			private static bool IsInSquad(Entity entity)
			{
				var car = entity.GetComponent<CarComponent>();
				return PlaycardsFilter.IsInSquad(entity) || (car != null && car.IsInSquad);
			}

			// Selling the last copy of a fighter must not leave its equipped items or its talent training without an owner.
			public static bool IsLastCopyOfBusyPlaycard(IServiceProvider services, Entity entity, int quantity)
			{
				// False for non-playcards and whenever copies remain after the sale: with a
				// quantity of 3, selling 2 gives false. Selling all 3 goes on to check the three
				// slots and every TalentTraining process whose first involved item id is this
				// playcard's.
				var playcard = entity.GetComponent<PlaycardComponent>();
				if (playcard == null || entity.GetComponent<ItemComponent>().Quantity > quantity) return false;
				return playcard.RangeWeaponItemId != 0 || playcard.MeleeWeaponItemId != 0 || playcard.UtilityItemId != 0
					|| services.Resolve<ProcessesHelper>().List(ProcessType.TalentTraining).Any(e => e.GetComponent<ProcessComponent>().InvolvedItemIds.FirstOrDefault() == playcard.Id);
			}

			/// <summary>
			/// Negation that keeps null, so a missing entity stays unknown instead of turning into
			/// true.
			/// </summary>
			private static bool? Not(bool? value)
			{
				return value.HasValue ? !value.Value : (bool?)null;
			}
		}
	}
}
