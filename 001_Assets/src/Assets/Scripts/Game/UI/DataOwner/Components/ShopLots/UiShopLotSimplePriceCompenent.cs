/*
 * Writes the lot's stored Cost.Quantity into the Text rather than asking the shop for a computed
 * cost, and clears the text when no lot is bound.
 */
using Assets.Scripts.Game.UI.DataOwner.Owners;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.ShopLots
{
	[RequireComponent(typeof(Text))]
	public class UiShopLotSimplePriceCompenent : UiDataOwnerComponent
	{
		public override void OnDataUpdated()
		{
			base.OnDataUpdated();

			var dataOwner = this.DataOwner as UiShopLotDataOwner;
			if (dataOwner == null || dataOwner.ShopLot == null)
			{
				GetComponent<Text>().text = string.Empty;
				return;
			}
			
			GetComponent<Text>().text = dataOwner.ShopLot.Cost.Quantity.ToString();
		}
	}
}
