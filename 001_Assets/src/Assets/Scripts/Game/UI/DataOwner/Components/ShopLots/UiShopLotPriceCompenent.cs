/*
 * Shows the lot's single-unit price as an absolute number on a UiIconLabel. It picks the money or
 * gold flat icon by comparing the cost item id with the game data's Money and RealMoney ids.
 */
using System.Linq;
using Assets.Scripts.Game.UI.Common.Labels;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.UI.Helpers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.ShopLots
{
	[RequireComponent(typeof(UiIconLabel))]
	public class UiShopLotPriceCompenent : UiDataOwnerComponent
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
			var label=GetComponent<UiIconLabel>();
			label.Text =
				Mathf.Abs(
						dataOwner.GameWorld.Strategy.Shop.GetCost(dataOwner.ShopLot.Id, Mathf.Max(1, 1)).First().Value)
					.ToString();

			if (dataOwner.ShopLot.Cost.Item.Id == dataOwner.GameData.Items.Money.Id)
			{
				label.Sprite = UiResourcesHelper.LoadFlatIcon(UiFlatIcon.MoneyColor);
			}
			else if (dataOwner.ShopLot.Cost.Item.Id == dataOwner.GameData.Items.RealMoney.Id)
			{
				label.Sprite = UiResourcesHelper.LoadFlatIcon(UiFlatIcon.GoldColor);
			}
			else
			{
				// Any other currency throws here, after the label text has already been set.
				throw new System.ArgumentOutOfRangeException("cant find flat icon for item with templateId + "+ dataOwner.ShopLot.Cost.Item.Id);
			}
		}
	}
}
