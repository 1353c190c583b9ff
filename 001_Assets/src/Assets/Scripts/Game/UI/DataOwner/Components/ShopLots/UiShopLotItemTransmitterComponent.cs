/*
 * Passes the lot's item template to the sibling UiItemDataOwner with Entity set to null. When no
 * lot is bound, or the item is a CaseWithOneWeapon or PlaycardCase, only Entity is cleared and
 * ItemTemplate keeps its previous value.
 */
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Evrino.MadDogs.GameParameters;
using UnityEngine;

namespace Assets.Scripts.Game.UI.DataOwner.Components.ShopLots
{
	[RequireComponent(typeof(UiItemDataOwner))]
	public class UiShopLotItemTransmitterComponent : UiDataOwnerComponent
	{
		public override void OnDataUpdated()
		{
			base.OnDataUpdated();

			var dataOwner = this.DataOwner as UiShopLotDataOwner;
			var itemDataOwner = GetComponent<UiItemDataOwner>();
			if (dataOwner == null || dataOwner.ShopLot == null || dataOwner.ShopLot.Item.Type == ItemType.CaseWithOneWeapon || dataOwner.ShopLot.Item.Type == ItemType.PlaycardCase)
			{
				itemDataOwner.Entity = null;
				return;
			}
			
				
			var itemTemplateId = dataOwner.ShopLot.Item.Id;
			itemDataOwner.Entity = null;
			itemDataOwner.ItemTemplate = dataOwner.GameData.GetItemTemplate(itemTemplateId);
		}
	}
}
