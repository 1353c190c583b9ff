/*
 * Checks the squad, equipment, weapon upgrades and mods, fighter upgrades and talent training on a
 * new player world, mostly by asserting which condition refuses each command. Player level gates
 * weapon upgrades and mods, so LevelUpTo raises the player to a target level first. Raids and
 * talent training make fighters busy, and several refusals depend on that. Each asserted amount of
 * Money or RealMoney is what remains after the exact sequence of commands in its test.
 */
using System;
using System.Linq;
using Assets.Scripts.Game.UI.Helpers;
using Evrino.MadDogs.Game.Commands.Strategy;
using Evrino.MadDogs.Game.Commands.Strategy.Items;
using Evrino.MadDogs.Game.Commands.Strategy.Playcards;
using Evrino.MadDogs.Game.Commands.Strategy.Raids;
using Evrino.MadDogs.Game.Commands.Strategy.Tiers;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.GameParameters;
using Xunit;

namespace Game.Tests.Strategy
{
    // Squad, fighters, arsenal and talents: places, slots, specialisations, levels, costs, busy fighters.
    public class ArsenalRulesTests : StrategyTest
    {
        /// <summary>
        /// Gives 10000 experience once, then calls TryLevelUp until the level is reached.
        /// StrategyJobsTests shows that this much experience is enough for level 5, the last level.
        /// </summary>
        private void LevelUpTo(int level)
        {
            Give("Experience", 10000);
            while (Player.Level < level) this.TryLevelUp();
        }

        private static InstallWeaponModificationCommand Install(int weaponItemId, int modificationItemId)
        {
            return new InstallWeaponModificationCommand { WeaponItemId = weaponItemId, WeaponModificationItemId = modificationItemId };
        }

        [Fact]
        public void SquadHasFourPlacesAndFightersOnARaidStayPut()
        {
            var squad = RaidSquad();
            var ids = squad.ToArray();
            // Bane and Bola take places 3 and 4, so with Barger and Alf all four places are full,
            // and a fifth place is refused.
            Run(new AddToSquadCommand { PlaycardItemId = ids[2], SquadId = 1, SquadOrdinalNumber = 3 });
            Run(new AddToSquadCommand { PlaycardItemId = ids[3], SquadId = 1, SquadOrdinalNumber = 4 });
            Give("PlaycardPhilAnarchist", 1);
            var phil = Id("PlaycardPhilAnarchist");
            Assert.Equal("SquadHasPlace", Refused(new AddToSquadCommand { PlaycardItemId = phil, SquadId = 1, SquadOrdinalNumber = 5 }));

            Run(new UpdateRaidMissionsCommand());
            // The raid makes the whole squad busy, which locks their places, their numbers and
            // their equipment.
            Run(new StartRaidMissionCommand { Tier = RaidMissionTier.Short, PlaycardItemIds = squad });
            Assert.Equal("SquadPlaceIsNotBusy", Refused(new AddToSquadCommand { PlaycardItemId = phil, SquadId = 1, SquadOrdinalNumber = 1 }));
            Assert.Equal("PlaycardIsNotBusy", Refused(new SwapSquadNumbersCommand { FirstPlaycardItemId = ids[0], SecondPlaycardItemId = ids[1] }));
            Assert.Equal("PlaycardIsNotBusy", Refused(Equip(ids[1], Id("Pistol"), ItemSlot.RangedWeapon)));
        }

        [Fact]
        public void ItemsFitTheirSlotAndSpecialisationAndStacksSplitAndMerge()
        {
            // Barger's specialisation can't take the pistol, and the pistol doesn't fit Alf's
            // melee slot.
            int barger = Id("Barger"), alf = Id("Alf"), pistol = Id("Pistol"), grenades = Id("Grenade");
            Assert.Equal("PlaycardCanEquipItem", Refused(Equip(barger, pistol, ItemSlot.RangedWeapon)));
            Assert.Equal("ItemFitsSlot", Refused(Equip(alf, pistol, ItemSlot.MeleeWeapon)));
            // Alf's utility slot starts empty, so unequipping it is refused.
            Assert.Equal("SlotIsNotEmpty", Refused(new UnequipItemCommand { PlaycardItemId = alf, Slot = ItemSlot.UtilityItem }));
            Give("Knife", 1);
            Run(Equip(barger, Id("Knife"), ItemSlot.MeleeWeapon));

            // Equipping from the grenade stack of 2 splits one grenade off as a new item. The slot
            // holds a different id and the stack keeps 1.
            Run(Equip(alf, grenades, ItemSlot.UtilityItem));
            var equipped = Items.GetPlaycard(alf).UtilityItemId;
            Assert.NotEqual(grenades, equipped);
            Assert.Equal(1, Items.GetItem(grenades).Quantity);
            // The split-off grenade is equipped on Alf, so it can't be equipped on Barger as well.
            Assert.Equal("ItemIsNotEquiped", Refused(Equip(barger, equipped, ItemSlot.UtilityItem)));
            Run(new UnequipItemCommand { PlaycardItemId = alf, Slot = ItemSlot.UtilityItem });
            // Unequipping merges it back into a single stack of 2.
            Assert.Equal(2, Items.GetItem(Items.List("Grenade").Single()).Quantity);
        }

        [Fact]
        public void WeaponUpgradeNeedsAHigherPlayerLevelThenPartsAndMoney()
        {
            var pistol = Id("Pistol");
            // At the starting level the pistol can't be upgraded. At level 3 one upgrade goes
            // through, after which the weapon parts run short.
            Assert.Equal("WeaponCanBeUpgraded", Refused(new UpgradeWeaponCommand { WeaponItemId = pistol }));
            LevelUpTo(3);
            Run(new UpgradeWeaponCommand { WeaponItemId = pistol });
            Assert.Equal("HaveEnoughtItemsForWeaponUpgrade", Refused(new UpgradeWeaponCommand { WeaponItemId = pistol }));
            Give("WeaponParts", 5);
            Run(new UpgradeWeaponCommand { WeaponItemId = pistol });
            // After the second upgrade, the same level-based refusal from the start comes back.
            Assert.Equal("WeaponCanBeUpgraded", Refused(new UpgradeWeaponCommand { WeaponItemId = pistol }));
        }

        [Fact]
        public void ModsUnlockAtLevelThreeFitOnceCostPartsAndCarefulScrapReturnsThem()
        {
            Give("ModScope", 2);
            Give("ModHollowPoints", 1);
            int pistol = Id("Pistol"), scope = Id("ModScope");
            // Below level 3, installing a mod and careful scrapping are both refused by the same
            // condition.
            Assert.Equal("CouldModifyWeapon", Refused(Install(pistol, scope)));
            Assert.Equal("CouldModifyWeapon", Refused(new ScrapWeaponCommand { WeaponItemId = pistol, Careful = true }));
            LevelUpTo(3);
            Run(Install(pistol, scope));
            // A second scope on the same pistol is refused, because each mod fits once.
            Assert.Equal("CouldModifyWeapon", Refused(Install(pistol, Id("ModScope"))));
            // Installing hollow points is refused on its installation price.
            Assert.Equal("CouldPurchaseWeaponModificationInstallation", Refused(Install(pistol, Id("ModHollowPoints"))));

            Run(new RemoveWeaponModificationCommand { WeaponItemId = pistol, WeaponModificationTemplateId = "ModScope" });
            // Installing and then removing the scope leaves 300 of the starting 500 Money.
            Assert.Equal(300, Count("Money"));
            // Ten more parts pay for installing the scope again.
            Give("WeaponParts", 10);
            Run(Install(pistol, Id("ModScope")));
            Run(new ScrapWeaponCommand { WeaponItemId = pistol, Careful = true });
            // Careful scrapping returns the installed scope, so 2 scopes are held again, and
            // leaves 15 RealMoney.
            Assert.Equal(2, Count("ModScope"));
            Assert.Equal(15, Count("RealMoney"));
        }

        [Fact]
        public void FighterLevelsUpWithDuplicatesUntilTheLastLevel()
        {
            var barger = Id("Barger");
            Give("Barger", 1);
            // A single duplicate isn't enough for an upgrade.
            Assert.Equal("EnoughPlaycardsForUpgrade", Refused(new UpgradePlaycardCommand { PlaycardItemId = barger }));
            Give("Barger", 29);
            // With 29 more duplicates, 30 in all, four upgrades take Barger from level 1 to 5, the
            // last level, and any further upgrade is refused.
            for (var i = 0; i < 4; i++) Run(new UpgradePlaycardCommand { PlaycardItemId = barger });
            Assert.Equal(5, Items.GetPlaycard(barger).Level);
            Assert.Equal("PlaycardCanBeUpgraded", Refused(new UpgradePlaycardCommand { PlaycardItemId = barger }));
        }

        [Fact]
        public void OneTalentTrainsAtATimeForItsPriceAndTime()
        {
            Give("TalentToughness", 1);
            Give("TalentSharpshooter", 1);
            int alf = Id("Alf"), sharpshooter = Id("TalentSharpshooter");
            Run(new StartTalentTrainingCommand { PlaycardItemId = alf, TalentItemId = Id("TalentToughness") });
            var process = Last<TalentTrainingProcessStartedEvent>().ProcessId;
            // Training makes Alf busy, so a second talent for him is refused.
            Assert.Equal("PlaycardCanLearnTalent", Refused(new StartTalentTrainingCommand { PlaycardItemId = alf, TalentItemId = sharpshooter }));
            // The first training spent the starting 500 Money, as TrainTalent in StrategyJobsTests
            // shows, so Barger's training is refused for lack of items.
            Assert.Equal("EnoughtItemsForStartTalentTraining", Refused(new StartTalentTrainingCommand { PlaycardItemId = Id("Barger"), TalentItemId = sharpshooter }));

            // 25 minutes is short of the 30-minute training, so finishing is refused until the
            // remaining 5 minutes are boosted.
            Wait(TimeSpan.FromMinutes(25));
            Assert.Equal("ProcessIsFinished", Refused(new FinishTalentTrainingCommand { TalentTrainingProcessId = process }));
            Run(new BoostProcessCommand { ProcessId = process });
            Run(new FinishTalentTrainingCommand { TalentTrainingProcessId = process });
            Assert.Equal(19, Count("RealMoney"));
            Run(new ForgetTalentCommand { PlaycardItemId = alf, TalentTemplateId = "TalentToughness" });
            // Forgetting removed the talent, so forgetting it again is refused.
            Assert.Equal("PlaycardHasTalent", Refused(new ForgetTalentCommand { PlaycardItemId = alf, TalentTemplateId = "TalentToughness" }));
        }
    }
}
