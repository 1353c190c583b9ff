/*
 * Builds and changes the entities of a strategy world: player, shop, missions, items and timed
 * processes. Item creation adds an ItemComponent and, for playcards, weapons and cars, a second
 * component filled from GameData templates. AddItems and RemoveItems change holdings by template
 * id, merging stackable types into one quantity and giving each non-stackable unit its own entity.
 * Both append one ItemsChangedEvent per template to the caller's list. CreateNewPlayerWorld uses
 * these in a fixed order to set up a fresh player with missions, starting items, a shop and a
 * squad.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evrino.MadDogs.Artemis;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Helpers.Strategy
{
	public static class EntityWorldUtils
	{
		/// <summary>
		/// Squad id given to every starting playcard; PlaycardsFilter treats any positive SquadId
		/// as being in a squad.
		/// </summary>
		public const int PlayerSquadId = 1;

		public static Entity CreatePlayer(EntityWorld world)
		{
			if (world == null) throw new ArgumentNullException("world");
			// The player is found through its tag, so a second player is refused rather than
			// replacing the first.
			if (world.Player != null) throw new InvalidOperationException("The world already has a player.");

			var entity = world.CreateEntity();
			world.SetTag(entity, EntityWorld.PlayerTag);
			entity.AddComponent(new PlayerComponent());
			// Refresh comes after all components are added, so the entity is evaluated once
			// against aspects with its full set.
			entity.Refresh();
			return entity;
		}

		public static Entity CreateShop(EntityWorld world)
		{
			if (world == null) throw new ArgumentNullException("world");
			// Like the player, the shop is a single tagged entity, and a second one is refused.
			if (world.GetEntityByTag(ShopHelper.ShopTag) != null) throw new InvalidOperationException("The world already has a shop.");

			var entity = world.CreateEntity();
			world.SetTag(entity, ShopHelper.ShopTag);
			entity.AddComponent(new ShopComponent());
			entity.Refresh();
			return entity;
		}

		public static Entity CreateMission(EntityWorld world, MissionTemplate missionTemplate, bool isNew)
		{
			if (world == null) throw new ArgumentNullException("world");
			if (missionTemplate == null) throw new ArgumentNullException("missionTemplate");

			var entity = world.CreateEntity();
			// Every mission starts enabled, which is what MissionsFilter.IsAvailable checks; IsNew
			// is stored as given.
			entity.AddComponent(new MissionComponent { TemplateId = missionTemplate.Id, IsNew = isNew });
			entity.AddComponent(new EnabledComponent());
			entity.Refresh();
			return entity;
		}

		public static Entity CreateItem(EntityWorld world, int itemId, ItemTemplate itemTemplate, int quantity, ItemFlags flags)
		{
			if (world == null) throw new ArgumentNullException("world");
			if (itemTemplate == null) throw new ArgumentNullException("itemTemplate");
			// Zero or negative quantities are refused, so every item entity holds at least one
			// unit.
			if (quantity <= 0) throw new ArgumentOutOfRangeException("quantity");

			var entity = world.CreateEntity();
			entity.AddComponent(new ItemComponent { Id = itemId, TemplateId = itemTemplate.Id, Quantity = quantity, Flags = flags });
			entity.Refresh();
			return entity;
		}

		public static Entity CreateItem(EntityWorld world, GameData gameData, int itemId, ItemTemplate itemTemplate, int quantity)
		{
			if (gameData == null) throw new ArgumentNullException("gameData");

			// The template's InitialFlags become the item's flags. The base overload already
			// refreshes once, and the type component added below needs a second Refresh.
			var entity = CreateItem(world, itemId, itemTemplate, quantity, itemTemplate.InitialFlags);
			// Only playcards, weapons and cars get a type component; any other type stays a plain
			// ItemComponent.
			switch (itemTemplate.Type)
			{
				case ItemType.Playcard:
					var playcardTemplate = gameData.GetPlaycardTemplate(itemTemplate.Id);
					// The playcard starts with the template's hit and action points. Its ability
					// ids go into a set, so repeated abilities collapse into one.
					entity.AddComponent(new PlaycardComponent
					{
						Id = itemId,
						TemplateId = itemTemplate.Id,
						HitPoints = playcardTemplate.HitPoints,
						ActionPoints = playcardTemplate.ActionPoints,
						AbilityTemplateIds = new HashSet<string>(playcardTemplate.Abilities.Select(a => a.Id))
					});
					break;
				case ItemType.Weapon:
					entity.AddComponent(new WeaponComponent { Id = itemId, TemplateId = itemTemplate.Id, Type = gameData.GetWeaponTemplate(itemTemplate.Id).Type });
					break;
				case ItemType.Car:
					entity.AddComponent(new CarComponent { Id = itemId, TemplateId = itemTemplate.Id });
					break;
			}
			entity.Refresh();
			return entity;
		}

		public static Entity CreateProcess(EntityWorld world, int processId, ProcessType type, long startTime, long endTime, IEnumerable<int> involvedItemIds)
		{
			if (world == null) throw new ArgumentNullException("world");
			if (involvedItemIds == null) throw new ArgumentNullException("involvedItemIds");
			// Equal start and end times are accepted; only an end before the start is rejected.
			if (endTime < startTime) throw new ArgumentOutOfRangeException("endTime");

			var entity = world.CreateEntity();
			// ToList copies the ids at creation, so later changes to the passed sequence do not
			// reach the component.
			entity.AddComponent(new ProcessComponent
			{
				Id = processId,
				Type = type,
				StartTime = startTime,
				EndTime = endTime,
				InvolvedItemIds = involvedItemIds.ToList()
			});
			entity.Refresh();
			return entity;
		}

		/// <summary>
		/// Extension form for case opening; the case item is the process's only involved item.
		/// </summary>
		public static Entity CreateCaseOpenProcess(this EntityWorld world, int processId, int caseItemId, long startTime, long endTime)
		{
			return CreateProcess(world, processId, ProcessType.CaseOpening, startTime, endTime, new[] { caseItemId });
		}

		/// <summary>
		/// The listed types are unique items, each unit its own entity with quantity 1. Every other
		/// type, playcards included, is kept as stacks with a quantity.
		/// </summary>
		public static bool IsStackable(ItemType itemType)
		{
			switch (itemType)
			{
				case ItemType.Weapon:
				case ItemType.Car:
				case ItemType.Case:
				case ItemType.DropCase:
				case ItemType.PlaycardCase:
				case ItemType.CaseWithOneWeapon:
					return false;
				default:
					return true;
			}
		}

		public static void AddItems(GameWorld gameWorld, ItemsWithQuantity items, IList<IEvent> events)
		{
			if (gameWorld == null) throw new ArgumentNullException("gameWorld");
			if (items == null) throw new ArgumentNullException("items");
			if (events == null) throw new ArgumentNullException("events");

			var gameData = gameWorld.Strategy.Items.Resolve<GameData>();
			var itemsHelper = gameWorld.Strategy.Items;
			// Entries with zero or negative quantity are skipped, and ToList fixes the set of
			// entries before any entity is created.
			foreach (var item in items.Where(i => i.Value > 0).ToList())
			{
				var itemTemplate = gameData.GetItemTemplate(item.Key);
				if (IsStackable(itemTemplate.Type))
				{
					// Playcards merge into the first entity of their template whatever its state.
					// Other stackables merge only into a stack that is neither equipped nor
					// occupied and whose IsFree flag is false. With no such stack, a new entity is
					// created.
					var stack = itemTemplate.Type == ItemType.Playcard
						? itemsHelper.List(item.Key).FirstOrDefault()
						: itemsHelper.List(item.Key).FirstOrDefault(e => IsFreeStack(e) && !e.GetComponent<ItemComponent>().IsFree);
					// Merging example: a matching stack of 5 that receives 20 becomes 25, and no
					// new entity is created.
					if (stack != null)
						stack.GetComponent<ItemComponent>().Quantity += item.Value;
					else
						CreateItem(gameWorld.World, gameData, itemsHelper.GetNextItemId(), itemTemplate, item.Value);
				}
				else
				{
					// Each unit gets the next id, which is the highest existing item id plus one.
					// Ids therefore stay distinct only if each created item is already listed when
					// the next id is taken; with ids up to 7, three weapons get 8, 9 and 10.
					for (var i = 0; i < item.Value; i++)
						CreateItem(gameWorld.World, gameData, itemsHelper.GetNextItemId(), itemTemplate, 1);
				}
				// The event carries the added amount and the new total from GetQuantity, which
				// counts every stack of the template.
				events.Add(new ItemsChangedEvent(item.Key, item.Value, itemsHelper.GetQuantity(item.Key)));
			}
		}

		public static void RemoveItems(GameWorld gameWorld, ItemsWithQuantity items, IList<IEvent> events)
		{
			if (gameWorld == null) throw new ArgumentNullException("gameWorld");
			if (items == null) throw new ArgumentNullException("items");
			if (events == null) throw new ArgumentNullException("events");

			var itemsHelper = gameWorld.Strategy.Items;
			foreach (var item in items.Where(i => i.Value > 0).ToList())
			{
				// Only stacks that are neither equipped nor occupied are used, and those with
				// IsFree set come first.
				var stacks = itemsHelper.List(item.Key).Where(IsFreeStack).OrderBy(e => e.GetComponent<ItemComponent>().IsFree ? 0 : 1).ToList();
				// The total is checked before any change, so a shortfall leaves this template
				// untouched; templates handled earlier in the loop stay removed.
				if (stacks.Sum(e => e.GetComponent<ItemComponent>().Quantity) < item.Value)
					throw new InvalidOperationException(string.Format("Not enough '{0}' to remove {1}.", item.Key, item.Value));

				var left = item.Value;
				// Stacks are drained in order: with an IsFree stack of 3 and another of 5,
				// removing 4 empties and deletes the first and leaves 4 in the second.
				foreach (var stack in stacks)
				{
					var component = stack.GetComponent<ItemComponent>();
					var taken = Math.Min(left, component.Quantity);
					component.Quantity -= taken;
					left -= taken;
					if (component.Quantity == 0) stack.Delete();
					if (left == 0) break;
				}
				// The event's amount is negative to show a removal.
				events.Add(new ItemsChangedEvent(item.Key, -item.Value, itemsHelper.GetQuantity(item.Key)));
			}
		}

		public static GameWorld CreateNewPlayerWorld(IServiceProvider services, GameWorldInfo info, GameRandom random, DateTime creationTime, IList<IEvent> events)
		{
			if (services == null) throw new ArgumentNullException("services");
			if (info == null) throw new ArgumentNullException("info");
			if (random == null) throw new ArgumentNullException("random");
			if (events == null) throw new ArgumentNullException("events");

			// Steps run in order: player, missions, starting items, shop, then squad assignment,
			// which reads the playcards and cars just added.
			var gameWorld = new GameWorld(services, info, new EntityWorld());
			var gameData = gameWorld.Strategy.Items.Resolve<GameData>();

			var player = CreatePlayer(gameWorld.World).GetComponent<PlayerComponent>();
			player.Level = 1;
			player.CreationDayOfWeek = creationTime.DayOfWeek;
			player.RouletteFreeRolls = gameData.CasinoSettings.FreeRolls;
			// Both roll timestamps start at the world's current time, so by PlayerHelper.IsDue the
			// first refill falls one period after creation.
			player.LastRouletteFreeRollUpdateTime = gameWorld.Time.Ticks;
			player.RouletteAdvertisementRolls = gameData.CasinoSettings.AdvertisementRolls;
			player.LastRouletteAdvertisementRollUpdateTime = gameWorld.Time.Ticks;

			foreach (var missionTemplate in gameData.GetMissionTemplates())
			{
				// Story missions are flagged new and announced with an event; other missions are
				// created without one.
				var isNew = missionTemplate.Type == MissionType.Story;
				CreateMission(gameWorld.World, missionTemplate, isNew);
				if (isNew) events.Add(new MissionBecameAvailableEvent(missionTemplate.Id));
			}
			events.Add(new PlayerLeveledUpEvent(0, 1, 0));

			// Starting items are drawn from the settings using the given random source.
			AddItems(gameWorld, gameData.ItemsAndDrop.StartingItems.ToItems(random), events);
			CreateShop(gameWorld.World);

			var itemsHelper = gameWorld.Strategy.Items;
			var ordinalNumber = 1;
			// ToList takes a snapshot before the components change. Playcards are numbered in
			// listing order, 1, 2, 3 and so on, all in PlayerSquadId.
			foreach (var playcard in itemsHelper.ListPlaycards().Select(itemsHelper.GetPlaycard).ToList())
			{
				playcard.SquadId = PlayerSquadId;
				playcard.SquadOrdinalNumber = ordinalNumber++;
				events.Add(new PlaycardAddedToSquadEvent(playcard.Id, playcard.SquadId, playcard.SquadOrdinalNumber));
			}

			// Only the first listed car joins the squad, and a start without a car raises no car
			// event.
			var car = itemsHelper.ListCars().Select(itemsHelper.GetCar).FirstOrDefault();
			if (car != null)
			{
				car.IsInSquad = true;
				events.Add(new CarAddedToSquadEvent(car.TemplateId));
			}

			gameWorld.World.Update();
			return gameWorld;
		}

		/// <summary>
		/// A stack can be merged into or taken from only when it is neither equipped nor occupied.
		/// </summary>
		private static bool IsFreeStack(Entity entity)
		{
			return !entity.HasComponent<EquipedItemComponent>() && !entity.HasComponent<OccupationComponent>();
		}
	}
}
