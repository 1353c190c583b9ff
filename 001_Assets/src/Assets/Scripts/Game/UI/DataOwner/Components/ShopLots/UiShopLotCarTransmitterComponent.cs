/*
 * Feeds a car shop lot's template to the sibling UiCarDataOwner, clearing its Entity so that the
 * template, not an owned car, is shown. It also dims carIcon to 75% alpha once the lot's purchases
 * are used up.
 */
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Evrino.MadDogs.GameParameters;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.ShopLots
{
    [RequireComponent(typeof(UiCarDataOwner))]
    public class UiShopLotCarTransmitterComponent : UiDataOwnerComponent
    {
        [SerializeField]
        private Image carIcon;

        public override void OnDataUpdated()
        {
            base.OnDataUpdated();

            var dataOwner = DataOwner as UiShopLotDataOwner;

            var carOwner = GetComponent<UiCarDataOwner>();

            // For a missing lot or a non-car item, only Entity is cleared. CarTemplate keeps
            // whatever it last held.
            if (dataOwner == null || dataOwner.ShopLot == null || dataOwner.ShopLot.Item.Type != ItemType.Car)
            {
                carOwner.Entity = null;
                return;
            }

            var carId = dataOwner.ShopLot.Item.Id;

            carOwner.Entity = null;
            carOwner.CarTemplate = dataOwner.GameData.GetCarTemplate(carId);

            var buyLimit = dataOwner.ShopLot.PurchaseLimit ?? 0;
            var usedCount = dataOwner.GameWorld.Strategy.Shop.GetItemPurchaseNumber(dataOwner.ShopLot.Item.Id);
            var maxItemsToCheck = buyLimit - usedCount;
           

            if (carIcon != null)
            {
                // maxItemsToCheck + 1 equals the remaining count worked out by the car buy button.
                // For example, no limit with one car bought gives 0 − 1 + 1 = 0, so the icon is
                // dimmed.
                if (maxItemsToCheck + 1 > 0)
                {
                    var color = carIcon.color;
                    color.a = 1;
                    carIcon.color = color;
                }
                else
                {
                    var color = carIcon.color;
                    color.a = 0.75f;
                    carIcon.color = color;
                }
            }
        }
    }
}
