/*
 * Shows how many more times the lot's item can be bought, formatted with pattern. When
 * changeParentColor is set, it also shows or hides the parent Image through its alpha. A null or
 * zero limit shows the infinity sign.
 */
using Assets.Scripts.Game.UI.DataOwner.Owners;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.ShopLots
{
	[RequireComponent(typeof(Text))]
	public class UiShopLotItemCountCompenent : UiDataOwnerComponent
	{
		[SerializeField] private string pattern = "X {0}";
		[SerializeField] private bool changeParentColor = true;

		public override void OnDataUpdated()
		{
			base.OnDataUpdated();

			var dataOwner = this.DataOwner as UiShopLotDataOwner;
			if (dataOwner == null || dataOwner.ShopLot == null)
			{
				GetComponent<Text>().text = string.Empty;
				return;
			}

			var purchaseLimit = dataOwner.ShopLot.PurchaseLimit;
			if (purchaseLimit == null || purchaseLimit == 0)
			{
				GetComponent<Text>().text = string.Format(pattern, "∞");
				return;
			}

			var itemTemplateId = dataOwner.ShopLot.Item.Id;

			var itemPurchases = dataOwner.GameWorld.Strategy.Shop.GetItemPurchaseNumber(itemTemplateId);

			var restLevel = purchaseLimit.Value - itemPurchases;

			// The remaining count is limit minus purchases plus one: limit 2 with 1 purchase shows
			// "X 2"; at 3 purchases the text clears and the parent alpha drops to 0.
			if (restLevel + 1 > 0)
			{
				if (changeParentColor)
				{
					var image = transform.parent.GetComponent<Image>();
					var color = image.color;
					color.a = 1;
					image.color = color;
				}

				GetComponent<Text>().text = string.Format(pattern, restLevel + 1);
			}
			else
			{
				if (changeParentColor)
				{
					var image = transform.parent.GetComponent<Image>();
					var color = image.color;
					color.a = 0;
					image.color = color;
				}

				GetComponent<Text>().text = string.Empty;
			}
		}
	}
}
