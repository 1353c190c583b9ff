/*
 * Manages a playcard's squad place and equipment slots. EquipItem and UnequipItemInSlot keep three
 * things in step: the slot field on the PlaycardComponent, the EquipedItemComponent on the item
 * entity, and the events. They rely on Items.TakeInstance to equip a single copy taken off a stack
 * and on Items.PutInstanceBack to merge it back later. GetItemInSlot and SetItemInSlot map a slot
 * to its field, and every slot other than ranged and melee maps to the utility field.
 */
using System;
using System.Linq;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.Game.Helpers.Strategy;
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Commands.Strategy
{
	public abstract partial class StrategyCommand
	{
		public static partial class Playcards
		{
			public const int MaxSquadSize = 4;

			public static void AddToSquad(int playcardItemId, int squadId, int squadOrdinalNumber, ExecutionContext context)
			{
				if (context == null) throw new ArgumentNullException("context");

				var itemsHelper = context.Resolve<ItemsHelper>();
				var playcard = itemsHelper.GetPlaycard(playcardItemId);
				// A squad place holds one playcard. Any other playcard at the same squad id and
				// ordinal is moved out by zeroing both values before this playcard takes the
				// place.
				var occupant = itemsHelper.ListPlaycards()
					.Select(itemsHelper.GetPlaycard)
					.FirstOrDefault(p => p.Id != playcardItemId && p.SquadId == squadId && p.SquadOrdinalNumber == squadOrdinalNumber);
				if (occupant != null)
				{
					occupant.SquadId = 0;
					occupant.SquadOrdinalNumber = 0;
				}

				playcard.SquadId = squadId;
				playcard.SquadOrdinalNumber = squadOrdinalNumber;
				context.Events.Add(new PlaycardAddedToSquadEvent(playcard.Id, squadId, squadOrdinalNumber));
			}

			public static void EquipItem(int playcardItemId, int itemId, ItemSlot slot, ExecutionContext context)
			{
				if (context == null) throw new ArgumentNullException("context");

				var playcard = context.Resolve<ItemsHelper>().GetPlaycard(playcardItemId);
				// An occupied slot is emptied first, so the old item goes back to the inventory
				// before the new one is fitted.
				if (GetItemInSlot(playcard, slot) != 0) UnequipItemInSlot(playcardItemId, slot, context);

				// The equipped entity can be a new one split off the stack, so the slot stores
				// item.Id rather than itemId.
				var instance = Items.TakeInstance(itemId, context);
				var item = instance.GetComponent<ItemComponent>();
				instance.AddComponent(new EquipedItemComponent { OwnerId = playcardItemId });
				instance.Refresh();
				SetItemInSlot(playcard, slot, item.Id);
				context.Events.Add(new ItemEquipedEvent(item.Id, item.TemplateId, playcardItemId, slot));
			}

			public static int UnequipItemInSlot(int playcardItemId, ItemSlot slot, ExecutionContext context)
			{
				if (context == null) throw new ArgumentNullException("context");

				var itemsHelper = context.Resolve<ItemsHelper>();
				var playcard = itemsHelper.GetPlaycard(playcardItemId);
				var itemId = GetItemInSlot(playcard, slot);
				if (itemId == 0) throw new InvalidOperationException(string.Format("{0} has nothing in the slot {1}.", playcard, slot));

				var entity = itemsHelper.Get(itemId);
				var item = itemsHelper.GetItem(entity);
				// The EquipedItemComponent is removed before PutInstanceBack, which only merges
				// copies that are no longer equipped. The returned id may belong to the stack the
				// item joined.
				entity.RemoveComponent<EquipedItemComponent>();
				entity.Refresh();
				SetItemInSlot(playcard, slot, 0);
				context.Events.Add(new ItemUnequipedEvent(item.Id, item.TemplateId, playcardItemId, slot));
				return Items.PutInstanceBack(entity, context);
			}

			public static int GetItemInSlot(PlaycardComponent playcard, ItemSlot slot)
			{
				if (playcard == null) throw new ArgumentNullException("playcard");

				switch (slot)
				{
					case ItemSlot.RangedWeapon:
						return playcard.RangeWeaponItemId;
					case ItemSlot.MeleeWeapon:
						return playcard.MeleeWeaponItemId;
					default:
						return playcard.UtilityItemId;
				}
			}

			public static void SetItemInSlot(PlaycardComponent playcard, ItemSlot slot, int itemId)
			{
				if (playcard == null) throw new ArgumentNullException("playcard");

				switch (slot)
				{
					case ItemSlot.RangedWeapon:
						playcard.RangeWeaponItemId = itemId;
						break;
					case ItemSlot.MeleeWeapon:
						playcard.MeleeWeaponItemId = itemId;
						break;
					default:
						playcard.UtilityItemId = itemId;
						break;
				}
			}
		}
	}
}
