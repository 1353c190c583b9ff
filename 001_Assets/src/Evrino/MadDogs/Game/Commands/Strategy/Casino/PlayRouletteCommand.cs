/*
 * Plays one roulette roll in one of three modes. GetCondition picks the checks by RollType: free
 * and advertisement rolls must use the free bet and have a roll left, and any other type must use
 * a bet with a positive cost the player can pay. Commit spends the matching resource, picks a
 * sector uniformly from the bet, rolls a slot in it and adds the reward.
 */
using System;
using System.Linq;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.Game.Helpers.Strategy;
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Commands.Strategy.Casino
{
	public sealed class PlayRouletteCommand : StrategyCommand
	{
		/// <summary>
		/// Matched against the ids in CasinoSettings.Bets and against FreeBet.
		/// </summary>
		public string BetId { get; set; }

		public RouletteRollType RollType { get; set; }

		public override RequirementsBlock GetCondition()
		{
			var condition = new RequirementsBlock();
			// Normal and any unlisted value fall through to the paid branch.
			switch (this.RollType)
			{
				case RouletteRollType.Free:
					condition.Add(BetIsFree, this.BetId);
					condition.Add(HasRouletteFreeRolls);
					break;
				case RouletteRollType.Advertisement:
					condition.Add(BetIsFree, this.BetId);
					condition.Add(HasRouletteAdvertisementRolls);
					break;
				default:
					condition.Add(BetIsPaid, this.BetId);
					condition.Add(CouldPurchaseRouletteBet, this.BetId);
					break;
			}
			return condition;
		}

		protected override void Commit(ExecutionContext context)
		{
			var bet = FindBet(context, this.BetId);
			var player = context.Resolve<PlayerHelper>().GetPlayer();
			var settings = context.GameData.CasinoSettings;
			var now = context.Time.Ticks;
			switch (this.RollType)
			{
				case RouletteRollType.Free:
					// When the refill period is due, the count is first reset to FreeRolls and the
					// timer restarted, then one roll is spent; with FreeRolls 3 this leaves 2.
					if (PlayerHelper.IsDue(player.LastRouletteFreeRollUpdateTime, settings.FreeRollsPeriod, now))
					{
						player.RouletteFreeRolls = settings.FreeRolls;
						player.LastRouletteFreeRollUpdateTime = now;
					}
					player.RouletteFreeRolls--;
					break;
				case RouletteRollType.Advertisement:
					// Works the same way as the free branch, but with the advertisement count,
					// period and timestamp.
					if (PlayerHelper.IsDue(player.LastRouletteAdvertisementRollUpdateTime, settings.AdvertisementRollsPeriod, now))
					{
						player.RouletteAdvertisementRolls = settings.AdvertisementRolls;
						player.LastRouletteAdvertisementRollUpdateTime = now;
					}
					player.RouletteAdvertisementRolls--;
					break;
				default:
					// Paid rolls spend the bet's cost, which BetIsPaid required to be above zero.
					Items.SubtractCost(bet.Cost.ToItems(), context);
					break;
			}

			// Next(Count) returns 0 to Count-1, so every sector is equally likely; with 8 sectors
			// each has a 1 in 8 chance.
			var sector = bet.Sectors[context.Random.Next(bet.Sectors.Count)];
			var reward = Cases.RollSlot(sector, context.Random, context);
			Items.AddReward(reward, context);
			context.Events.Add(new CasinoRouletteRollEvent(bet.Id, this.RollType, reward));
		}

		private static RouletteBet FindBet(IServiceProvider services, string betId)
		{
			var settings = services.Resolve<GameData>().CasinoSettings;
			// FreeBet is appended so the lookup finds it as well; the first match wins and an
			// unknown id yields null.
			return settings.Bets.Concat(new[] { settings.FreeBet }).FirstOrDefault(b => b.Id == betId);
		}

		private static bool? BetIsFree(IServiceProvider services, string betId)
		{
			// A null id is rejected before the comparison.
			return betId != null && betId == services.Resolve<GameData>().CasinoSettings.FreeBet.Id;
		}

		private static bool? BetIsPaid(IServiceProvider services, string betId)
		{
			var bet = FindBet(services, betId);
			// A bet whose cost quantity is zero or less fails, which keeps zero-cost bets out of
			// the paid branch.
			return bet != null && bet.Cost.Quantity > 0;
		}

		private static bool? HasRouletteFreeRolls(IServiceProvider services)
		{
			// The remaining count is asked for at the current game time.
			return services.Resolve<PlayerHelper>().GetRouletteFreeRolls(services.Resolve<GameTime>().Ticks) > 0;
		}

		private static bool? HasRouletteAdvertisementRolls(IServiceProvider services)
		{
			return services.Resolve<PlayerHelper>().GetRouletteAdvertisementRolls(services.Resolve<GameTime>().Ticks) > 0;
		}

		private static bool? CouldPurchaseRouletteBet(IServiceProvider services, string betId)
		{
			var bet = FindBet(services, betId);
			// An unknown bet gives null rather than false.
			if (bet == null) return null;
			return StrategyConditions.HasItems(services, bet.Cost.ToItems());
		}
	}
}
