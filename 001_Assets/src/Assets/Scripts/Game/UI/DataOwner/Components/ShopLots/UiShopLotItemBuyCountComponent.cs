/*
 * Writes the lot's Quantity into the Text through the serialized pattern, "{0}" by default, and
 * clears the text when no shop lot is bound.
 */
using Assets.Scripts.Game.UI.DataOwner.Owners;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.ShopLots
{
	[RequireComponent(typeof(Text))]
	public class UiShopLotItemBuyCountComponent : UiDataOwnerComponent
	{
		[SerializeField] private string pattern = "{0}";

		public override void OnDataUpdated()
		{
			base.OnDataUpdated();

			var dataOwner = this.DataOwner as UiShopLotDataOwner;
			if (dataOwner == null || dataOwner.ShopLot == null)
			{
				GetComponent<Text>().text = string.Empty;
				return;
			}
			GetComponent<Text>().text = string.Format(pattern, dataOwner.ShopLot.Quantity);
		}
	}
}
