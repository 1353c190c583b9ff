/*
 * Shows the lot's NameOverride when it is set, otherwise the item's language-specific display
 * name. The Text is cleared when the lot or its item is missing.
 */
using Assets.Scripts.Game.UI.DataOwner.Owners;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.ShopLots
{
	[RequireComponent(typeof(Text))]
	public class UiShopLotNameComponent : UiDataOwnerComponent
	{
		public override void OnDataUpdated()
		{
			var dataOwner = this.DataOwner as UiShopLotDataOwner;
			if (dataOwner == null || dataOwner.ShopLot == null || dataOwner.ShopLot.Item == null)
			{
				GetComponent<Text>().text = string.Empty;
				return;
			}

			GetComponent<Text>().text = dataOwner.ShopLot.NameOverride ?? dataOwner.ShopLot.Item.DisplayName_ByLanguage;
		}
	}
}
