/*
 * Checks shop purchases, sales, limits, the free utility item and VIP time on a new player world.
 * Refused gives the name of the condition that the buy and sell buttons switch on. Wait moves game
 * time across shop periods and VIP expiry.
 */
using System;
using System.Linq;
using Assets.Scripts.Game.UI.Helpers;
using Evrino.MadDogs.Game.Commands.Strategy.Playcards;
using Evrino.MadDogs.Game.Commands.Strategy.Shop;
using Evrino.MadDogs.GameParameters;
using Xunit;

namespace Game.Tests.Strategy
{
    // Shops and VIP: refusals by the condition names the buy and sell buttons switch on, limits, periods.
    public class ShopRulesTests : StrategyTest
    {
        private static SellItemCommand Sell(int itemId, int count)
        {
            return new SellItemCommand { ItemId = itemId, Count = count };
        }

        [Fact]
        public void ShortMoneyWrongLotTypeAndUnknownLotAreRefused()
        {
            // Lot 6 costs 900 Money (see BuyWeaponInShop), which is more than the starting 500.
            Assert.Equal("CouldPurchaseItem", Refused(new PurchaseWeaponCommand { ShopLotId = 6, Count = 1 }));
            // Lot 14 isn't a weapon lot, so the weapon purchase is refused on the lot's item type.
            Assert.Equal("ShopLotItemTypeIs", Refused(new PurchaseWeaponCommand { ShopLotId = 14, Count = 1 }));
            Assert.Equal("ShopLotIsOnSale", Refused(new PurchaseItemCommand { ShopLotId = 99, Count = 1 }));
            // None of the refusals touched the starting 500 Money.
            Assert.Equal(500, Count("Money"));
        }

        [Fact]
        public void PurchaseLimitHoldsForTheShopPeriod()
        {
            Give("RealMoney", 200);
            // Two of lot 8 reach its limit for the period. After a day one more can be bought,
            // which gives 3 sniper rifles.
            Run(new PurchaseWeaponCommand { ShopLotId = 8, Count = 2 });
            Assert.Equal("PurchaseLimitIsNotReached", Refused(new PurchaseWeaponCommand { ShopLotId = 8, Count = 1 }));
            Wait(TimeSpan.FromDays(1));
            Run(new PurchaseWeaponCommand { ShopLotId = 8, Count = 1 });
            Assert.Equal(3, Count("SniperRifle"));
        }

        [Fact]
        public void FreeUtilityItemIsOfferedOncePerPeriodAndCostsNothing()
        {
            // The first refresh picks a free utility item, and a second refresh in the same period
            // does nothing.
            Assert.True(this.TryRefreshFreeUtilityItemCommand());
            Assert.False(this.TryRefreshFreeUtilityItemCommand());
            var itemId = GameWorld.Strategy.Shop.GetShop().LastFreeUtilityItemId;
            var before = Count(itemId);
            // The lot selling that item is found by the item's id, and buying it leaves Money at
            // 500.
            Run(new PurchaseItemCommand { ShopLotId = GameData.GetShopLots().First(l => l.Item.Id == itemId).Id, Count = 1 });
            Assert.Equal(before + 1, Count(itemId));
            Assert.Equal(500, Count("Money"));
            Wait(TimeSpan.FromDays(1));
            Assert.True(this.TryRefreshFreeUtilityItemCommand());
        }

        [Fact]
        public void EquippedSquadMissingAndBusyFightersAreNotSold()
        {
            Give("PlaycardPhilAnarchist", 2);
            Give("TalentToughness", 1);
            Give("Knife", 1);
            int fighter = Id("PlaycardPhilAnarchist"), knife = Id("Knife");
            Run(Equip(fighter, knife, ItemSlot.MeleeWeapon));
            // The knife is equipped on the fighter, so it can't be sold.
            Assert.Equal("ItemIsNotEquiped", Refused(Sell(knife, 1)));
            // Alf is a squad fighter and can't be sold, and 3 grenades can't be sold from a stack
            // of 2.
            Assert.Equal("ItemCanBeSold", Refused(Sell(Id("Alf"), 1)));
            Assert.Equal("ItemCanBeSold", Refused(Sell(Id("Grenade"), 3)));

            Run(Sell(fighter, 1));
            // With two copies one could be sold; the remaining copy is refused. After the knife
            // comes off, talent training makes the fighter busy and it stays unsold.
            Assert.Equal("ItemCanBeSold", Refused(Sell(fighter, 1)));
            Run(new UnequipItemCommand { PlaycardItemId = fighter, Slot = ItemSlot.MeleeWeapon });
            Run(new StartTalentTrainingCommand { PlaycardItemId = fighter, TalentItemId = Id("TalentToughness") });
            Assert.Equal("ItemCanBeSold", Refused(Sell(fighter, 1)));
        }

        [Fact]
        public void PremiumDaysAddToRemainingVipTimeAndRunOut()
        {
            // With no premium days held, conversion does nothing.
            Assert.False(this.TryConvertPremium());
            Give("Premium1Day", 2);
            this.TryConvertPremium();
            Wait(TimeSpan.FromDays(1));
            Give("Premium1Day", 1);
            this.TryConvertPremium();
            // Expiry is game-time ticks from the world's start. Two days, one of them used up,
            // plus one more day gives 3 days, so new days add to the remaining time.
            Assert.Equal(TimeSpan.FromDays(3).Ticks, Player.GetPlayer().PremiumExpirationTime);
            Wait(TimeSpan.FromDays(2));
            // Two more days reach that point, and VIP has ended.
            Assert.False(Player.HasPremium);
        }
    }
}
