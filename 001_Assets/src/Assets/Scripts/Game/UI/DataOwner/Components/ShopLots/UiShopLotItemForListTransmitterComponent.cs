/*
 * Passes the lot's item template to the sibling UiItemDataOwner with Entity set to null. It dims
 * weaponIcon to half alpha once purchases of the item exceed the lot's limit.
 */
using Assets.Scripts.Game.UI.DataOwner.Owners;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.ShopLots
{
	[RequireComponent(typeof(UiItemDataOwner))]
	public class UiShopLotItemForListTransmitterComponent : UiDataOwnerComponent
	{
		[SerializeField] private Image weaponIcon;

		public override void OnDataUpdated()
		{
			base.OnDataUpdated();

			var dataOwner = this.DataOwner as UiShopLotDataOwner;
			var itemDataOwner = GetComponent<UiItemDataOwner>();
			if (dataOwner == null || dataOwner.ShopLot == null)
			{
				itemDataOwner.Entity = null;
				return;
			}
			
			var itemTemplateId = dataOwner.ShopLot.Item.Id;
			itemDataOwner.Entity = null;
			itemDataOwner.ItemTemplate = dataOwner.GameData.GetItemTemplate(itemTemplateId);

			// A null limit is read as 0, so the icon stays opaque only while there are no
			// purchases; with limit 2 it stays opaque up to 2 purchases.
			var purchaseLimit = dataOwner.ShopLot.PurchaseLimit ?? 0;
			var itemPurchases = dataOwner.GameWorld.Strategy.Shop.GetItemPurchaseNumber(dataOwner.ShopLot.Item.Id);
			var restLevel = purchaseLimit - itemPurchases;

			if (restLevel + 1 > 0)
			{
				var color = weaponIcon.color;
				color.a = 1;
				weaponIcon.color = color;
			}
			else
			{
				var color = weaponIcon.color;
				color.a = 0.5f;
				weaponIcon.color = color;
			}
		}
	}
}
