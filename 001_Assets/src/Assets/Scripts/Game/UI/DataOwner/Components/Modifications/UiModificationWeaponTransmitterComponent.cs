/*
 * Points the UiItemDataOwner on this GameObject at the entity whose id is the OwnerId of the shown
 * item's EquipedItemComponent. The lookup runs only when the parent data owner shows an equipped
 * ammo item.
 */
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Evrino.MadDogs.Game.Components.Strategy;
using UnityEngine;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Modifications
{
	[RequireComponent(typeof(UiItemDataOwner))]
	public class UiModificationWeaponTransmitterComponent : UiDataOwnerComponent
	{
		public override void OnDataUpdated()
		{
			var entityDataOwner = DataOwner as UiItemDataOwner;

			var expendableDataOwner = GetComponent<UiItemDataOwner>();

			// If any check fails, the target's entity is set to null rather than left alone, so it
			// never keeps the entity from an earlier item.
			if (entityDataOwner == null || entityDataOwner.ItemTemplate == null || entityDataOwner.ItemTemplate.Type != Evrino.MadDogs.GameParameters.ItemType.Ammo
                || entityDataOwner.Entity == null || !entityDataOwner.Entity.HasComponent<EquipedItemComponent>())     
			{
				expendableDataOwner.Entity = null;
				return;
			}
			var stat = entityDataOwner.Entity.GetComponent<EquipedItemComponent>();

			expendableDataOwner.Entity = entityDataOwner.GameWorld.Strategy.Items.Get(stat.OwnerId);
		}
	}
}
