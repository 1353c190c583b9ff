/*
 * Checks the rules for raids, the squad car, the casino roulette and daily quests on a new player
 * world built by StrategyTest. Commands are run, and where a command should fail the test asserts
 * which condition refuses it. Wait moves game time forward to cross raid durations, refresh
 * periods and cooldowns. Each expected string is the name of the first condition that blocks the
 * command at that point in the sequence.
 */
using System;
using System.Linq;
using Assets.Scripts.Game.UI.Helpers;
using Evrino.MadDogs.Game.Commands.Strategy.Cars;
using Evrino.MadDogs.Game.Commands.Strategy.Casino;
using Evrino.MadDogs.Game.Commands.Strategy.DailyQuests;
using Evrino.MadDogs.Game.Commands.Strategy.Raids;
using Evrino.MadDogs.Game.Commands.Strategy.Tiers;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.GameParameters;
using Xunit;

namespace Game.Tests.Strategy
{
    // Raids, squad car, casino and daily quests: squads, timers, periods and cooldowns.
    public class ActivityRulesTests : StrategyTest
    {
        private static PlayRouletteCommand Roll(string betId, RouletteRollType rollType)
        {
            return new PlayRouletteCommand { BetId = betId, RollType = rollType };
        }

        private static StartRaidMissionCommand Raid(RaidMissionTier tier, OrderedSet<int> squad)
        {
            return new StartRaidMissionCommand { Tier = tier, PlaycardItemIds = squad };
        }

        [Fact]
        public void RaidNeedsFourFreeFightersEnoughPowerOrEasingAndTakesTheCar()
        {
            var squad = RaidSquad();
            Run(new UpdateRaidMissionsCommand());
            // Only two of the four fighters go, so the short raid is refused on squad readiness
            // before any power check.
            Assert.Equal("RaidSquadIsReady", Refused(Raid(RaidMissionTier.Short, new OrderedSet<int>(squad.Take(2)))));
            // The full squad still lacks the power for the long raid until that raid is eased.
            Assert.Equal("SquadPowerIsEnough", Refused(Raid(RaidMissionTier.Long, squad)));

            Run(new FacilitateRaidMissionCommand { Tier = RaidMissionTier.Long });
            // Easing a raid is allowed once; a second easing of the same tier is refused.
            Assert.Equal("RaidMissionIsNotEased", Refused(new FacilitateRaidMissionCommand { Tier = RaidMissionTier.Long }));
            // The starting pickup is already the squad car, so setting it again is refused. A
            // second car is given to take on the raid.
            Assert.Equal("CarIsNotInSquad", Refused(new SetCarToSquadCommand { CarItemId = Id("CarPickup") }));
            Give("CarMuscle", 1);
            var raid = Raid(RaidMissionTier.Long, squad);
            raid.CarItemId = Id("CarMuscle");
            Run(raid);
            // Once the raid has taken the muscle car, the car is occupied and can't become the
            // squad car.
            Assert.Equal("ItemIsNotOccupied", Refused(new SetCarToSquadCommand { CarItemId = raid.CarItemId }));
            // The fighters are now away on the long raid, so the short raid fails readiness, and
            // the long raid is no longer available to start.
            Assert.Equal("RaidSquadIsReady", Refused(Raid(RaidMissionTier.Short, squad)));
            Assert.Equal("RaidMissionIsAvailable", Refused(Raid(RaidMissionTier.Long, squad)));
        }

        [Fact]
        public void RaidEndsAfterItsTimeAndOnlyIdleRaidsAreReplacedEachPeriod()
        {
            Run(new UpdateRaidMissionsCommand());
            // Right after an update, the missions can't be updated again until the period has
            // passed.
            Assert.Equal("RaidMissionsCanBeUpdated", Refused(new UpdateRaidMissionsCommand()));
            Run(Raid(RaidMissionTier.Short, RaidSquad()));
            // 29 minutes is one short of the 30 minutes SendSquadOnRaid waits, so completing the
            // raid is refused.
            Wait(TimeSpan.FromMinutes(29));
            Assert.Equal("RaidMissionIsComplete", Refused(new CompleteRaidMissionCommand { Tier = RaidMissionTier.Short, RewardChestCount = 1 }));

            Wait(TimeSpan.FromHours(6));
            Events.Clear();
            Run(new UpdateRaidMissionsCommand());
            // After six hours only the medium and long raids are replaced; the short raid, still
            // held by the running squad, keeps its place.
            Assert.Equal(new[] { RaidMissionTier.Medium, RaidMissionTier.Long }, Events.OfType<RaidMissionBecameAvailableEvent>().Select(e => e.Tier));
            Run(new CompleteRaidMissionCommand { Tier = RaidMissionTier.Short, RewardChestCount = 1 });
            // Completing the raid raises the raid tracker counter to 1.
            Assert.Equal(1, Player.EventsTracker.GetCounterValue("RaidMissionTracker"));
        }

        [Fact]
        public void RouletteRollsNeedTheirKindOfBetAndRefillEachPeriod()
        {
            Run(Roll("FreeBet", RouletteRollType.Free));
            // The single free roll has been spent, and a paid bet can't be used with an
            // advertisement roll.
            Assert.Equal("HasRouletteFreeRolls", Refused(Roll("FreeBet", RouletteRollType.Free)));
            Assert.Equal("BetIsFree", Refused(Roll("Bet100", RouletteRollType.Advertisement)));
            Run(Roll("FreeBet", RouletteRollType.Normal));
            // The free bet still works as a normal roll, and three advertisement rolls then use up
            // that allowance.
            for (var i = 0; i < 3; i++) Run(Roll("FreeBet", RouletteRollType.Advertisement));
            Assert.Equal("HasRouletteAdvertisementRolls", Refused(Roll("FreeBet", RouletteRollType.Advertisement)));

            // A day later the free roll has refilled.
            Wait(TimeSpan.FromDays(1));
            Run(Roll("FreeBet", RouletteRollType.Free));
        }

        [Fact]
        public void DailyQuestCountsOnlyWhatHappensAfterItStarts()
        {
            // This case opens before the quests are refreshed, so it must not count. The one
            // opened after the refresh counts as 1, which is short of completion, and a second
            // opening makes the quest completable.
            OpenCase("SteelCase");
            this.TryRefreshDailyQuests();
            OpenCase("SteelCase");
            Assert.Equal("DailyQuestCanBeCompleted", Refused(new CompleteDailyQuestsCommand { DailyQuestId = "CaseOpenTracker" }));
            OpenCase("SteelCase");
            Run(new CompleteDailyQuestsCommand { DailyQuestId = "CaseOpenTracker" });
        }

        [Fact]
        public void DiscardedQuestIsReplacedOnlyAfterTheCooldown()
        {
            Wait(TimeSpan.FromMinutes(1));
            // The return value isn't checked here; the discard below relies on the quest list this
            // refresh leaves.
            this.TryRefreshDailyQuests();
            Run(new DiscardDailyQuestsCommand { DailyQuestId = "RaidMissionTracker" });
            // A discard starts a cooldown that also blocks discarding a different quest.
            Assert.Equal("DiscardCooldownIsOver", Refused(new DiscardDailyQuestsCommand { DailyQuestId = "VictoryTracker" }));
            // A refresh during the cooldown does nothing. Four hours later it fills the discarded
            // place, and a quest with the raid tracker id is present again.
            Assert.False(this.TryRefreshDailyQuests());
            Wait(TimeSpan.FromHours(4));
            Assert.True(this.TryRefreshDailyQuests());
            Assert.NotNull(GameWorld.Strategy.DailyQuests.Find("RaidMissionTracker"));
        }
    }
}
