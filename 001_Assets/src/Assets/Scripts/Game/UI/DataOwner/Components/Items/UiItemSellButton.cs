/*
 * Sell button for one unit of an item, built on the buy button base. OnDataUpdated decides
 * visibility, caches the one-unit sell price and sets style, price and Ok status. A click either
 * confirms and sells or, when the sale is blocked because the item is equipped, offers to unequip
 * it first. Each command's condition is checked against the strategy game instance before the
 * command processor executes it.
 */
using System.Linq;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.DataOwner.Components.ShopLots;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Evrino.MadDogs.Game.Commands.Strategy;
using Evrino.MadDogs.Game.Commands.Strategy.Playcards;
using Evrino.MadDogs.Game.Commands.Strategy.Shop;
using Evrino.MadDogs.GameParameters;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Items
{
	[RequireComponent(typeof(Button))]
    public class UiItemSellButton : UiBuyButtonComponent
	{
		/// <summary>
		/// Price of one unit from the last OnDataUpdated, shown in both confirm popups; it is not
		/// recomputed on click.
		/// </summary>
		private int sellPrice;

		protected override void SetLocalization()
		{
			SetText(DataOwner.GameData.LocalizationStrings.SellButton());
		}

		protected override void OnClicked()
		{
			var itemDataOwner = (UiItemDataOwner)DataOwner;
			var sellCommand = GetCommand(itemDataOwner);
			// Any item the command can sell, car or not, goes through the confirm popup.
			if (CheckFast(sellCommand))
			{
				SoundManager.PlayUiSound(UiSound.SimpleButtonClick);
				itemDataOwner.Canvas.UiManager.PopUpHelper.
				    ConfirmWithIcon(DataOwner.GameData.LocalizationStrings.SellConfirmTitle(),
				        "UiIcons/PrimitivesIcons/MoneyColor", "+",
				        sellPrice.ToString(), Color.white,
				        DataOwner.GameData.LocalizationStrings.SellButton(), Sell);
			}
			else
			{
			    // The first failed condition decides the branch; only the check method named
			    // ItemIsNotEquiped leads to the unequip-and-sell popup.
			    var commandCondition = sellCommand.GetCondition().Check(DataOwner.StrategyGameInstance).FirstOrDefault();
                if (commandCondition.CheckMethod.Name == "ItemIsNotEquiped")
			    {
                    SoundManager.PlayUiSound(UiSound.ShopBuyItemFail);
                    itemDataOwner.Canvas.UiManager.PopUpHelper.
                        ConfirmWithIcon(itemDataOwner.GameData.LocalizationStrings.SellUsedItemConfirmTitle(), "UiIcons/PrimitivesIcons/MoneyColor", "+",
                            sellPrice.ToString(), Color.white, DataOwner.GameData.LocalizationStrings.SellButton(), Unequip);
			    }
                

                // Played for every failed check, including after the unequip popup has been
                // opened.
                SoundManager.PlayUiSound(UiSound.ShopBuyItemFailItem);
			}
		}

        /// <summary>
        /// Confirm callback for a sale blocked by equipment. It handles only Utility items and
        /// unequips the Utility slot of the playcard given by the item's
        /// EquipedItemComponent.OwnerId. It sells only after that command has executed, and Sell
        /// checks the sale's condition again.
        /// </summary>
        private void Unequip()
        {
            var itemDataOwner = (UiItemDataOwner) DataOwner;
            if (itemDataOwner.ItemTemplate.Type != ItemType.Utility)
            {
                

                throw new System.ArgumentOutOfRangeException("Equiped item is strange");
            }
            var slot = ItemSlot.Utility;
            Evrino.MadDogs.Game.Commands.Strategy.Playcards.UnequipItemCommand unequip = new Evrino.MadDogs.Game.Commands.Strategy.Playcards.UnequipItemCommand
            {
                PlaycardItemId = itemDataOwner.Entity.GetComponent<Evrino.MadDogs.Game.Components.Strategy.EquipedItemComponent>().OwnerId,
                Slot = slot
            };

            var condition = unequip.GetCondition();

            if (condition.CheckFast(DataOwner.StrategyGameInstance))
            {
                DataOwner.StrategyGameInstance.CommandProcessor.Execute(unequip);
                Sell();
            }
            else
            {
                Debug.LogWarning("Something WRONG  " + condition.Check(DataOwner.StrategyGameInstance).FirstOrDefault());
            }
        }

        /// <summary>
        /// Always one unit, matching the count of 1 passed to ItemCanBeSold and GetSellingPrice in
        /// OnDataUpdated.
        /// </summary>
        private static SellItemCommand GetCommand(UiItemDataOwner dataOwner)
		{
			var command = new SellItemCommand
			{
				ItemId = dataOwner.ItemComponent.Id,
				Count = 1
			};
			return command;
		}

		/// <summary>
		/// Confirm callback that checks the sale condition again at confirm time; if it fails, it
		/// only logs the first failed condition.
		/// </summary>
		private void Sell()
		{
			var uiItemDataOwner = (UiItemDataOwner)DataOwner;
			var sellCommand = GetCommand(uiItemDataOwner);
			if (CheckFast(sellCommand))
			{
				SoundManager.PlayUiSound(UiSound.ShopSellItemSuccesfull);
				DataOwner.StrategyGameInstance.CommandProcessor.Execute(sellCommand);
			}
			else
			{
                Debug.LogWarning("Something WRONG  " + sellCommand.GetCondition().Check(DataOwner.StrategyGameInstance).FirstOrDefault());
			}
		}

		public override void OnDataUpdated()
		{
			var dataOwner = DataOwner as UiItemDataOwner;
            // A null result from ItemCanBeSold counts as cannot sell and hides the button.
            if (dataOwner == null || dataOwner.ItemComponent == null || !StrategyCommand.Check.ItemCanBeSold(DataOwner.StrategyGameInstance, dataOwner.ItemComponent.Id, 1).GetValueOrDefault())
			{
				gameObject.Disable();
				return;
			}
            var dataOwnerCar = DataOwner as UiCarDataOwner;

            // For non-car items the || short-circuits, so the car owner is not read; a car is
            // shown only when it is outside a squad and its entity has no OccupationComponent.
            gameObject.SetActiveFast(dataOwner.ItemTemplate.Type != ItemType.Car || (!dataOwnerCar.CarComponent.IsInSquad && dataOwnerCar.Entity.GetComponent<Evrino.MadDogs.Game.Components.Strategy.OccupationComponent>() == null));
			sellPrice = dataOwner.GameWorld.Strategy.Items.GetSellingPrice(dataOwner.ItemTemplate.Id, 1);

			// The style follows the cost currency of this template's lot in GetShopLots(false);
			// First throws when no such lot exists.
			var shopLot = DataOwner.GameData.GetShopLots(false).First(s => s.Item.Id == dataOwner.ItemTemplate.Id);
			SetSellStyle(shopLot.Cost.Item.Id);
			SetPrice(sellPrice);
			SetStatus(UiBuyButtonStatus.Ok);
		}

		/// <summary>
		/// Money maps to MoneySellStyle and real money to GoldSellStyle; any other currency id
		/// throws.
		/// </summary>
		private void SetSellStyle(string itemtemplateId)
		{
			var itemTemplates = DataOwner.GameData.Items;
			if (itemtemplateId == itemTemplates.Money.Id)
			{
				SetStyle(UiBuyButtonStyle.MoneySellStyle);
			}
			else if (itemtemplateId == itemTemplates.RealMoney.Id)
			{
				SetStyle(UiBuyButtonStyle.GoldSellStyle);
			}
			else
			{
				throw new System.ArgumentOutOfRangeException("Can't find style for itemtemplate: " + itemtemplateId);
			}
		}
	}
}
