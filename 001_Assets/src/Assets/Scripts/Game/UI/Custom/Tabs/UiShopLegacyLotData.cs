/*
 * Builds display data for a legacy shop lot from game data and the player's world state. The
 * generic factory looks up the lot and picks item view data by item type. It then fills in the
 * price, name and a remaining purchase count. The public overload returns the base type, and the
 * protected generic one lets derived data types reuse the same filling.
 */
using System;
using System.Linq;

using Assets.Scripts.Game.UI.Items;

using Evrino.MadDogs.Game;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.GameParameters;

namespace Assets.Scripts.Game.UI.Custom.Tabs
{
    public class UiShopLegacyLotData : UiListedItemData
    {
        public int ShopLotId { get; set; }
        public int Price { get; set; }
        public int LimitCount { get; set; }

        public static UiShopLegacyLotData CreateData(int shopLotId, GameData gameData, GameWorld gameWorld)
        {
            return CreateData<UiShopLegacyLotData>(shopLotId, gameData, gameWorld);
        }

        protected static T CreateData<T>(int shopLotId, GameData gameData, GameWorld gameWorld)
            where T : UiShopLegacyLotData, new()
        {
            var shopLot = gameData.GetShopLot(shopLotId);
            var itemTemplate = shopLot.Item;
            string iconId;
            IUiBaseItemData data;
            if (itemTemplate.Type == ItemType.Playcard)
            {
                var playcardTemplate = gameData.GetPlaycardTemplate(itemTemplate.Id);
                if (playcardTemplate == null)
                    throw new NullReferenceException("Can't find playcard template by item id <color=brown>" + itemTemplate.Id + "</color>");
                
                iconId = playcardTemplate.IconSet.Small.Id;
                // Counts every owned playcard whose PlaycardComponent has this template's id.
                var series = gameWorld.Strategy.Items.ListPlaycards(p => p.GetComponent<PlaycardComponent>().TemplateId == playcardTemplate.Id).Count();
                data = UiCardBaseData.CreateData(iconId, 0, series, 50);
            }
            else if (itemTemplate.Type == ItemType.Car)
            {
                var carTemplate = gameData.GetCarTemplate(itemTemplate.Id);
                if (carTemplate == null)
                    throw new NullReferenceException("Can't find car template by item id <color=brown>" + itemTemplate.Id + "</color>");
                iconId = carTemplate.IconSet.FrontSmall.Id;
                data = UiBaseItemData.CreateData(iconId);
            }
            else
            {
                // Items without an icon set borrow the small icon of the first weapon template; an
                // empty weapon list makes First throw.
                var iconExists = itemTemplate.IconSet != null;
                iconId = iconExists
                    ? itemTemplate.IconSet.Small.Id
                    : gameData.GetWeaponTemplates().First().Item.IconSet.Small.Id;
                data = UiBaseItemData.CreateData(iconId);
            }
            // LimitCount is the purchase limit (0 when null) minus past purchases, plus one. For
            // example, limit 3 with 1 bought gives 3, and no limit with no purchases gives 1.
            var lotData = new T
            {
                Id = shopLot.Id.ToString(),
                ShopLotId = shopLot.Id,
                ItemData = data,
                Price = shopLot.Cost.Quantity,
                Name = itemTemplate.DisplayName,
                LimitCount = shopLot.PurchaseLimit.GetValueOrDefault() - gameWorld.Strategy.Shop.GetItemPurchaseNumber(itemTemplate.Id) + 1
            };
            
            return lotData;
        }
    }
}
