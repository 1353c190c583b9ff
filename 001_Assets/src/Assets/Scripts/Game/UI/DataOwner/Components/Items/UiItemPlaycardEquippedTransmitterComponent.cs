/*
 * Feeds the playcard an item is equipped on into the sibling UiPlaycardDataOwner, so playcard
 * widgets on the same object can show the item's owner. With no entity, or when the item isn't
 * equipped, the playcard entity is set to null.
 */
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Evrino.MadDogs.Game.Commands.Strategy;
using Evrino.MadDogs.Game.Components.Strategy;
using UnityEngine;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Items
{
	[RequireComponent(typeof(UiPlaycardDataOwner))]
	public class UiItemPlaycardEquippedTransmitterComponent : UiDataOwnerComponent
	{
		public override void OnDataUpdated()
		{
			var dataOwner = DataOwner as UiItemDataOwner;
			var playcardOwner = GetComponent<UiPlaycardDataOwner>();

			if (dataOwner == null || dataOwner.Entity == null)
			{
				playcardOwner.Entity = null;
			}
			else
			{
				var isItemEquiped = StrategyCommand.Check.ItemIsEquipped(dataOwner.StrategyGameInstance, dataOwner.ItemComponent.Id).GetValueOrDefault();
                if (!isItemEquiped)
                {
                    playcardOwner.Entity = null;
                }
                else
                {
                    // The EquipedItemComponent's OwnerId is looked up among the strategy items to
                    // get the playcard entity.
                    var equipedItemComponent = dataOwner.Entity.GetComponent<EquipedItemComponent>();
                    var playcardItemId = equipedItemComponent.OwnerId;
                    playcardOwner.Entity = dataOwner.GameWorld.Strategy.Items.Get(playcardItemId);
                }
			}
		}
	}
}
