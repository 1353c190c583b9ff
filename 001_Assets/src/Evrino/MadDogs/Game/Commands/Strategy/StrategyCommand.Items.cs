/*
 * Changes to the player's item entities. AddReward and SubtractCost apply whole item sets through
 * EntityWorldUtils, while RemoveInstance and ChangeInstanceOccupation act on a single entity.
 * TakeInstance splits one copy off a stack, and PutInstanceBack later merges it back into a loose
 * stack; Playcards relies on this pair around equipping. An item is loose when it is neither
 * equipped nor occupied. Only loose copies count toward a partial payment or receive a merge.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evrino.MadDogs.Artemis;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.Game.Helpers.Strategy;
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Commands.Strategy
{
	public abstract partial class StrategyCommand
	{
		public static partial class Items
		{
			public static void AddReward(ItemsWithQuantity reward, ExecutionContext context)
			{
				if (reward == null) throw new ArgumentNullException("reward");
				if (context == null) throw new ArgumentNullException("context");

				EntityWorldUtils.AddItems(context.GameWorld, reward, context.Events);
			}

			public static void SubtractCost(ItemsWithQuantity cost, ExecutionContext context, IList<IEvent> events = null, bool allowPartial = false)
			{
				if (cost == null) throw new ArgumentNullException("cost");
				if (context == null) throw new ArgumentNullException("context");

				var itemsHelper = context.Resolve<ItemsHelper>();
				var toRemove = new ItemsWithQuantity();
				foreach (var item in cost)
				{
					// The sign of a cost entry is ignored: -30 and 30 both remove 30. With
					// allowPartial, the amount is capped by the loose stacks of that template, so
					// 30 against loose stacks of 10 and 5 removes 15. Entries that end at zero are
					// dropped. Events go to the given list, or to context.Events when none is
					// passed.
					var quantity = Math.Abs(item.Value);
					if (allowPartial)
					{
						quantity = Math.Min(quantity, itemsHelper.List(item.Key).Where(ItemsFilter.IsNotEquipped).Where(ItemsFilter.IsNotOccupied).Sum(e => e.GetComponent<ItemComponent>().Quantity));
					}
					if (quantity > 0) toRemove.Increment(item.Key, quantity);
				}
				EntityWorldUtils.RemoveItems(context.GameWorld, toRemove, events ?? context.Events);
			}

			public static void RemoveInstance(int itemId, ExecutionContext context, int quantity = 1)
			{
				if (context == null) throw new ArgumentNullException("context");

				var itemsHelper = context.Resolve<ItemsHelper>();
				var entity = itemsHelper.Get(itemId);
				var item = itemsHelper.GetItem(entity);
				if (quantity <= 0 || quantity > item.Quantity) throw new ArgumentOutOfRangeException("quantity");

				item.Quantity -= quantity;
				// When the last copy goes, every slot of its owner that still holds this item id
				// is cleared before the entity is deleted, so no playcard keeps pointing at a
				// deleted item. The event carries the negative change and the template's total
				// afterwards.
				if (item.Quantity <= 0)
				{
					var equiped = entity.GetComponent<EquipedItemComponent>();
					if (equiped != null)
					{
						var owner = itemsHelper.GetPlaycard(equiped.OwnerId);
						foreach (var slot in new[] { ItemSlot.RangedWeapon, ItemSlot.MeleeWeapon, ItemSlot.UtilityItem })
						{
							if (Playcards.GetItemInSlot(owner, slot) == itemId) Playcards.SetItemInSlot(owner, slot, 0);
						}
					}
					entity.Delete();
				}
				context.Events.Add(new ItemsChangedEvent(item.TemplateId, -quantity, itemsHelper.GetQuantity(item.TemplateId)));
			}

			public static void ChangeInstanceOccupation(int itemId, Occupation occupation, ExecutionContext context, int processId = 0)
			{
				if (context == null) throw new ArgumentNullException("context");

				var entity = context.Resolve<ItemsHelper>().Get(itemId);
				// Inventory means having no OccupationComponent; any other occupation adds one
				// tied to processId. Refresh lets the world see the changed component set.
				if (occupation == Occupation.Inventory)
				{
					entity.RemoveComponent<OccupationComponent>();
				}
				else
				{
					entity.AddComponent(new OccupationComponent { Occupation = occupation, ProcessId = processId });
				}
				entity.Refresh();
			}

			public static Entity TakeInstance(int itemId, ExecutionContext context)
			{
				if (context == null) throw new ArgumentNullException("context");

				var itemsHelper = context.Resolve<ItemsHelper>();
				var entity = itemsHelper.Get(itemId);
				var item = itemsHelper.GetItem(entity);
				// A stack of one is handed over as it is. Otherwise a stack of 3 drops to 2, and a
				// new single-copy entity is returned with the next item id and the same Flags and
				// IsFree.
				if (item.Quantity <= 1) return entity;

				item.Quantity--;
				var instance = EntityWorldUtils.CreateItem(context.GameWorld.World, context.GameData, itemsHelper.GetNextItemId(), context.GameData.GetItemTemplate(item.TemplateId), 1);
				var instanceItem = instance.GetComponent<ItemComponent>();
				instanceItem.Flags = item.Flags;
				instanceItem.IsFree = item.IsFree;
				return instance;
			}

			public static int PutInstanceBack(Entity entity, ExecutionContext context)
			{
				if (entity == null) throw new ArgumentNullException("entity");
				if (context == null) throw new ArgumentNullException("context");

				var item = entity.GetComponent<ItemComponent>();
				// Non-stackable items, and copies still equipped or occupied, keep their own
				// entity. Otherwise the copy merges into another loose stack of the same template
				// with matching IsFree. The id of the surviving stack is returned so callers can
				// follow it.
				if (!EntityWorldUtils.IsStackable(context.GameData.GetItemTemplate(item.TemplateId).Type) || !IsLoose(entity)) return item.Id;

				var stack = context.Resolve<ItemsHelper>().List(item.TemplateId)
					.FirstOrDefault(e => e != entity && IsLoose(e) && e.GetComponent<ItemComponent>().IsFree == item.IsFree);
				if (stack == null) return item.Id;

				stack.GetComponent<ItemComponent>().Quantity += item.Quantity;
				entity.Delete();
				return stack.GetComponent<ItemComponent>().Id;
			}

			private static bool IsLoose(Entity entity)
			{
				return ItemsFilter.IsNotEquipped(entity) && ItemsFilter.IsNotOccupied(entity);
			}
		}
	}
}
