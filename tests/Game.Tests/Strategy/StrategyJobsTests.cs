/*
 * Runs each of the player's strategy jobs once on a new player world and checks the amounts that
 * result. The starting world holds 500 Money, 10 weapon parts and the fighters Barger and Alf.
 * Items come in through Give, and time moves through Wait. Expected totals are written as starting
 * amount plus or minus each step, so a changed price or reward shows up in one term.
 */
using System;
using System.Linq;
using Assets.Scripts.Game.UI.Helpers;
using Evrino.MadDogs.Game.Commands.Strategy.Cars;
using Evrino.MadDogs.Game.Commands.Strategy.Cases;
using Evrino.MadDogs.Game.Commands.Strategy.Casino;
using Evrino.MadDogs.Game.Commands.Strategy.DailyQuests;
using Evrino.MadDogs.Game.Commands.Strategy.Items;
using Evrino.MadDogs.Game.Commands.Strategy.Playcards;
using Evrino.MadDogs.Game.Commands.Strategy.Raids;
using Evrino.MadDogs.Game.Commands.Strategy.Shop;
using Evrino.MadDogs.Game.Commands.Strategy.Tiers;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.GameParameters;
using Xunit;

namespace Game.Tests.Strategy
{
    // One test per strategy job of the player, each through the client's CommandProcessor on a new player's world.
    public class StrategyJobsTests : StrategyTest
    {
        [Fact]
        public void BuyWeaponInShop()
        {
            Give("Money", 1000);
            Run(new PurchaseWeaponCommand { ShopLotId = 6, Count = 1 });
            // Starting Money is 500. With 1000 more, lot 6 leaves 600, so the machine gun costs
            // 900.
            Assert.Equal(600, Count("Money"));
            Assert.Equal(1, Count("MachineGun"));
        }

        [Fact]
        public void OpenCaseAndTakeItsContent()
        {
            Give("SilverCase", 1);
            Run(new StartCaseOpenCommand { CaseItemId = Id("SilverCase") });
            Wait(TimeSpan.FromMinutes(1));
            Run(new FinishCaseOpenCommand { CaseOpenProcessId = Last<CaseOpeningProcessStartedEvent>().ProcessId });

            var money = Last<CaseWasOpenedEvent>().Content.GetQuantity("Money");
            // A silver case opens within a minute. Its Money content, between 200 and 400, is
            // added to the starting 500, and the case is used up.
            Assert.InRange(money, 200, 400);
            Assert.Equal(500 + money, Count("Money"));
            Assert.Equal(0, Count("SilverCase"));
        }

        [Fact]
        public void BuyVip()
        {
            Give("RealMoney", 10);
            Run(new PurchaseItemCommand { ShopLotId = 3, Count = 1 });
            // Lot 3 turns the 10 RealMoney into one premium day. Conversion spends that day for
            // one day of VIP, counted in game-time ticks.
            Assert.True(this.TryConvertPremium());
            Assert.Equal(0, Count("RealMoney") + Count("Premium1Day"));
            Assert.Equal(TimeSpan.FromDays(1).Ticks, Player.GetPlayer().PremiumExpirationTime);
        }

        [Fact]
        public void ManageSquad()
        {
            Give("Bane", 1);
            int bane = Id("Bane"), barger = Id("Barger");
            Run(new AddToSquadCommand { PlaycardItemId = bane, SquadId = 1, SquadOrdinalNumber = 3 });
            Run(new SwapSquadNumbersCommand { FirstPlaycardItemId = bane, SecondPlaycardItemId = barger });
            // Bane takes place 3, and the swap with Barger, who holds place 1, moves each of them
            // into the other's place.
            Assert.Equal(1, Items.GetPlaycard(bane).SquadOrdinalNumber);
            Assert.Equal(3, Items.GetPlaycard(barger).SquadOrdinalNumber);
        }

        [Fact]
        public void LevelUpFighter()
        {
            Give("Barger", 2);
            Run(new UpgradePlaycardCommand { PlaycardItemId = Id("Barger") });
            var barger = Items.GetPlaycard(Id("Barger"));
            // With two duplicates, one is used for level 2 and one is left, and hit points rise to
            // 132.
            Assert.Equal(2, barger.Level);
            Assert.Equal(132, barger.HitPoints);
            Assert.Equal(1, Count("Barger"));
        }

        [Fact]
        public void ManageArsenal()
        {
            int alf = Id("Alf"), pistol = Id("Pistol");
            Run(Equip(alf, pistol, ItemSlot.RangedWeapon));
            Give("Experience", 100);
            // 100 experience is enough for level 2, which the pistol upgrade needs.
            this.TryLevelUp();
            Run(new UpgradeWeaponCommand { WeaponItemId = pistol });
            Run(new SellItemCommand { ItemId = Id("Grenade"), Count = 1 });
            Give("Knife", 1);
            Run(new ScrapWeaponCommand { WeaponItemId = Id("Knife") });

            Assert.Equal(pistol, Items.GetPlaycard(alf).RangeWeaponItemId);
            Assert.Equal(2, Items.GetWeapon(pistol).Level);
            // Money is 500, less 100, plus 75, and weapon parts are 10, less 5, plus 3, after the
            // upgrade, the grenade sale and the knife scrap.
            Assert.Equal(500 - 100 + 75, Count("Money"));
            Assert.Equal(10 - 5 + 3, Count("WeaponParts"));
        }

        [Fact]
        public void ChooseSquadCar()
        {
            Give("CarMuscle", 1);
            Run(new SetCarToSquadCommand { CarItemId = Id("CarMuscle") });
            // The squad flag moves from the starting pickup to the muscle car.
            Assert.True(Items.GetCar(Id("CarMuscle")).IsInSquad);
            Assert.False(Items.GetCar(Id("CarPickup")).IsInSquad);
        }

        [Fact]
        public void TrainTalent()
        {
            Give("TalentToughness", 1);
            Run(new StartTalentTrainingCommand { PlaycardItemId = Id("Alf"), TalentItemId = Id("TalentToughness") });
            Wait(TimeSpan.FromMinutes(30));
            Run(new FinishTalentTrainingCommand { TalentTrainingProcessId = Last<TalentTrainingProcessStartedEvent>().ProcessId });
            Assert.Equal(new[] { "TalentToughness" }, Items.GetPlaycard(Id("Alf")).TalentTemplateIds);
            // Training takes 30 minutes and spends the talent item and all 500 starting Money.
            Assert.Equal(0, Count("TalentToughness") + Count("Money"));
        }

        [Fact]
        public void SendSquadOnRaid()
        {
            var squad = RaidSquad();
            Run(new UpdateRaidMissionsCommand());
            var raid = GameWorld.Strategy.RaidMissions.Get(RaidMissionTier.Short).GetComponent<RaidMissionComponent>();
            Run(new StartRaidMissionCommand { Tier = RaidMissionTier.Short, CarItemId = Id("CarPickup"), PlaycardItemIds = squad });
            Assert.All(squad, id => Assert.True(Busy(id)));

            // The reward is read from the raid component taken before the start, and the asserted
            // total is 500 plus that reward.
            var reward = raid.MoneyReward;
            Wait(TimeSpan.FromMinutes(30));
            Run(new CompleteRaidMissionCommand { Tier = RaidMissionTier.Short, RewardChestCount = 1 });
            Assert.Equal(500 + reward, Count("Money"));
            Assert.All(squad, id => Assert.False(Busy(id)));
        }

        [Fact]
        public void SpinCasinoWheel()
        {
            Run(new PlayRouletteCommand { BetId = "FreeBet", RollType = RouletteRollType.Free });
            Run(new PlayRouletteCommand { BetId = "Bet100", RollType = RouletteRollType.Normal });
            var rolls = Events.OfType<CasinoRouletteRollEvent>().ToList();
            // The free roll and the Bet100 normal roll both pay something. Before winnings, the
            // 100 bet takes Money down to 400.
            Assert.Equal(2, rolls.Count(r => r.Reward.Count > 0));
            Assert.Equal(400 + rolls.Sum(r => r.Reward.GetQuantity("Money")), Count("Money"));
        }

        [Fact]
        public void CompleteDailyQuest()
        {
            Assert.True(this.TryRefreshDailyQuests());
            // A refresh gives three quests, and two steel cases complete the case quest.
            Assert.Equal(3, GameWorld.Strategy.DailyQuests.List().Count());
            OpenCase("SteelCase");
            OpenCase("SteelCase");
            var parts = Count("WeaponParts");
            Run(new CompleteDailyQuestsCommand { DailyQuestId = "CaseOpenTracker" });
            // The count is taken after the cases are opened, so the 10 extra parts come from the
            // quest alone.
            Assert.Equal(parts + 10, Count("WeaponParts"));
        }

        [Fact]
        public void LevelUpOnExperienceUpToTheLastLevel()
        {
            Give("Experience", 10000);
            Assert.True(this.TryLevelUp());
            Assert.Equal(2, Player.Level);
            // One call reaches level 2, and the call with true takes the player to level 5, the
            // last level. After that no level-up happens, and 1750 experience has been spent.
            Assert.True(this.TryLevelUp(true));
            Assert.False(this.TryLevelUp());
            Assert.Equal(5, Player.Level);
            Assert.Equal(10000 - 1750, Player.Experience);
        }
    }
}
