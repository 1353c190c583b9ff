/*
 * Turns every "Premium1Day" item the player holds into premium time, one day per item, and raises
 * an event with the new expiry.
 */
using System;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.Game.Helpers.Strategy;

namespace Evrino.MadDogs.Game.Commands.Strategy.Shop
{
	public sealed class ConvertPremiumCommand : StrategyCommand
	{
		public const string PremiumDayItemId = "Premium1Day";

		public override RequirementsBlock GetCondition()
		{
			return new RequirementsBlock
			{
				{ HasPremiumDays }
			};
		}

		protected override void Commit(ExecutionContext context)
		{
			var days = context.Resolve<ItemsHelper>().GetQuantity(PremiumDayItemId);
			// All held days are spent in one go; HasPremiumDays ensures there is at least one.
			Items.SubtractCost(new ItemsWithQuantity { { PremiumDayItemId, days } }, context);

			var player = context.Resolve<PlayerHelper>().GetPlayer();
			// Time is added to whichever is later, the current expiry or now. Three days bought
			// while premium has lapsed run from now; bought while it is active, they extend the
			// expiry.
			player.PremiumExpirationTime = Math.Max(player.PremiumExpirationTime, context.Time.Ticks) + TimeSpan.FromDays(days).Ticks;
			context.Events.Add(new PremiumActivatedEvent(player.PremiumExpirationTime));
		}

		private static bool? HasPremiumDays(IServiceProvider services)
		{
			return services.Resolve<ItemsHelper>().GetQuantity(PremiumDayItemId) > 0;
		}
	}
}
