/*
 * Queries and prices the items of a strategy world. Entities are selected by aspect, meaning any
 * item or items that are also playcards, cars or weapons, and then narrowed by template id or a
 * caller predicate. Find returns null when nothing matches, while Get and the typed getters throw.
 * Quantities sum stack sizes per template, new ids follow the highest existing one, and selling
 * and scrap values come from GameData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evrino.MadDogs.Artemis;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Helpers.Strategy
{
	public sealed class ItemsHelper : StrategyHelper
	{
		/// <summary>
		/// The typed aspects also require the ItemComponent, so a type component on a non-item
		/// entity is never listed.
		/// </summary>
		private static readonly Aspect ItemAspect = Aspect.All(typeof(ItemComponent));
		private static readonly Aspect PlaycardAspect = Aspect.All(typeof(ItemComponent), typeof(PlaycardComponent));
		private static readonly Aspect CarAspect = Aspect.All(typeof(ItemComponent), typeof(CarComponent));
		private static readonly Aspect WeaponAspect = Aspect.All(typeof(ItemComponent), typeof(WeaponComponent));

		public ItemsHelper(GameWorld gameWorld)
			: base(gameWorld)
		{
		}

		public IEnumerable<Entity> List()
		{
			return this.GameWorld.World.EntityManager.GetEntities(ItemAspect);
		}

		public IEnumerable<Entity> List(string templateId)
		{
			// The filtered overloads wrap Where, so the selection runs again each time the result
			// is enumerated.
			return this.List().Where(e => e.GetComponent<ItemComponent>().TemplateId == templateId);
		}

		public IEnumerable<Entity> List(Func<Entity, bool> filter)
		{
			if (filter == null) throw new ArgumentNullException("filter");

			return this.List().Where(filter);
		}

		public IEnumerable<Entity> ListPlaycards()
		{
			return this.GameWorld.World.EntityManager.GetEntities(PlaycardAspect);
		}

		public IEnumerable<Entity> ListPlaycards(string templateId)
		{
			return this.ListPlaycards().Where(e => e.GetComponent<ItemComponent>().TemplateId == templateId);
		}

		public IEnumerable<Entity> ListPlaycards(Func<Entity, bool> filter)
		{
			if (filter == null) throw new ArgumentNullException("filter");

			return this.ListPlaycards().Where(filter);
		}

		public IEnumerable<Entity> ListCars()
		{
			return this.GameWorld.World.EntityManager.GetEntities(CarAspect);
		}

		public IEnumerable<Entity> ListCars(string templateId)
		{
			return this.ListCars().Where(e => e.GetComponent<ItemComponent>().TemplateId == templateId);
		}

		public IEnumerable<Entity> ListCars(Func<Entity, bool> filter)
		{
			if (filter == null) throw new ArgumentNullException("filter");

			return this.ListCars().Where(filter);
		}

		public IEnumerable<Entity> ListWeapons()
		{
			return this.GameWorld.World.EntityManager.GetEntities(WeaponAspect);
		}

		public IEnumerable<Entity> ListWeapons(string templateId)
		{
			return this.ListWeapons().Where(e => e.GetComponent<ItemComponent>().TemplateId == templateId);
		}

		public IEnumerable<Entity> ListWeapons(Func<Entity, bool> filter)
		{
			if (filter == null) throw new ArgumentNullException("filter");

			return this.ListWeapons().Where(filter);
		}

		public Entity Find(int itemId)
		{
			// The first entity with the id wins, and no match gives null.
			return this.List().FirstOrDefault(e => e.GetComponent<ItemComponent>().Id == itemId);
		}

		public Entity Get(int itemId)
		{
			var entity = this.Find(itemId);
			if (entity == null) throw new KeyNotFoundException(string.Format("Item #{0} is not found.", itemId));
			return entity;
		}

		public ItemComponent GetItem(int itemId)
		{
			return this.GetItem(this.Get(itemId));
		}

		public ItemComponent GetItem(Entity entity)
		{
			return GetRequired<ItemComponent>(entity);
		}

		public PlaycardComponent GetPlaycard(int itemId)
		{
			return this.GetPlaycard(this.Get(itemId));
		}

		public PlaycardComponent GetPlaycard(Entity entity)
		{
			return GetRequired<PlaycardComponent>(entity);
		}

		public WeaponComponent GetWeapon(int itemId)
		{
			return this.GetWeapon(this.Get(itemId));
		}

		public WeaponComponent GetWeapon(Entity entity)
		{
			return GetRequired<WeaponComponent>(entity);
		}

		/// <summary>
		/// Unlike the other id-based getters, this one returns null for an unknown id or an item
		/// without a car component instead of throwing.
		/// </summary>
		public CarComponent GetCar(int itemId)
		{
			var entity = this.Find(itemId);
			return entity == null ? null : entity.GetComponent<CarComponent>();
		}

		public CarComponent GetCar(Entity entity)
		{
			return GetRequired<CarComponent>(entity);
		}

		public int GetQuantity(string templateId)
		{
			// Adds the IsFree stacks to the rest, so the result is the sum over all stacks of the
			// template, equipped and occupied ones included.
			return this.GetQuantityIgnoreFree(templateId) + this.List(templateId).Where(e => e.GetComponent<ItemComponent>().IsFree).Sum(e => e.GetComponent<ItemComponent>().Quantity);
		}

		public int GetQuantityIgnoreFree(string templateId)
		{
			// Counts only stacks whose IsFree flag is false; a template with no items gives 0.
			return this.List(templateId).Where(e => !e.GetComponent<ItemComponent>().IsFree).Sum(e => e.GetComponent<ItemComponent>().Quantity);
		}

		public int GetNextItemId()
		{
			var items = this.List().ToList();
			// An empty world starts at 1; otherwise the result is the highest id plus one, so with
			// items 3 and 9 the next is 10 even though gaps exist.
			return items.Count == 0 ? 1 : items.Max(e => e.GetComponent<ItemComponent>().Id) + 1;
		}

		// Items sell for a share of their shop price, paid in the currency of that lot.
		public int GetSellingPrice(string templateId, int quantity)
		{
			var lot = this.GetSellingLot(templateId);
			var ratio = this.Resolve<GameData>().Items.SellingPriceRatio;
			// Example: ratio 0.5 and a lot of 1 item costing 100; selling 3 gives floor(0.5 * 100
			// * 3 / 1) = 150. Flooring means fractions are never paid out.
			return (int)Math.Floor(ratio * lot.Cost.Quantity * quantity / lot.Quantity);
		}

		internal ShopLot GetSellingLot(string templateId)
		{
			// Prices by the first lot offering the template, passing false for the copy flag
			// because the lots are only read here.
			var lot = this.Resolve<GameData>().GetShopLots(false).FirstOrDefault(l => l.Item.Id == templateId);
			if (lot == null) throw new InvalidOperationException(string.Format("'{0}' has no shop lot to price it by.", templateId));
			return lot;
		}

		public ItemsWithQuantity GetWeaponScrapItems(int weaponItemId)
		{
			var gameData = this.Resolve<GameData>();
			var weapon = this.GetWeapon(weaponItemId);
			// Parts scale with weapon level, with level 0 counted as 1: at 5 parts per level,
			// level 0 gives 5 and level 3 gives 15.
			return new ItemsWithQuantity { { gameData.Items.WeaponParts.Id, gameData.WeaponModificationsSettings.WeaponScrapPartsPerLevel * Math.Max(1, weapon.Level) } };
		}

		public ItemsWithQuantity GetWeaponModificationScrapItems(int modificationItemId, int quantity)
		{
			var gameData = this.Resolve<GameData>();
			var item = this.GetItem(modificationItemId);
			// The item must exist and its template must be a weapon modification. The payout is a
			// fixed part count times the quantity given, which is not checked against the item's
			// stack.
			if (gameData.GetItemTemplate(item.TemplateId).Type != ItemType.WeaponModification) throw new InvalidOperationException(string.Format("Item #{0} is not a weapon modification.", modificationItemId));
			return new ItemsWithQuantity { { gameData.Items.WeaponParts.Id, gameData.WeaponModificationsSettings.ModificationScrapParts * quantity } };
		}

		/// <summary>
		/// Shared by the typed getters: a null entity and a missing component both throw, so
		/// callers never receive null.
		/// </summary>
		private static T GetRequired<T>(Entity entity) where T : class, IComponent
		{
			if (entity == null) throw new ArgumentNullException("entity");

			var component = entity.GetComponent<T>();
			if (component == null) throw new InvalidOperationException(string.Format("{0} has no {1}.", entity, typeof(T).Name));
			return component;
		}
	}
}
