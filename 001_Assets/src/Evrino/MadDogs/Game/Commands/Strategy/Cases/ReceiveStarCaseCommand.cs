/*
 * Grants the star case at once, with no timed process. Both conditions must hold: the star case
 * timer has reached zero and the player owns the cost. The cost is then paid, the drop added, the
 * opened counter bumped and the receive time stored.
 */
using System;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.Game.Helpers.Strategy;
using Evrino.MadDogs.GameParameters;
using Evrino.MadDogs.Server.Api.Rest;

namespace Evrino.MadDogs.Game.Commands.Strategy.Cases
{
	public class ReceiveStarCaseCommand : StrategyCommand
	{
		public override RequirementsBlock GetCondition()
		{
			return new RequirementsBlock
			{
				{ StarCaseIsAvailable },
				{ CouldPurchaseStarCase }
			};
		}

		protected override void Commit(ExecutionContext context)
		{
			var settings = context.GameData.CaseSettings;
			Items.SubtractCost(settings.StarCaseCost.ToItems(), context);
			var content = Cases.AddDrop(settings.StarCase, context.Random, context);
			context.Resolve<PlayerHelper>().EventsTracker.Increment(EventsTracker.OpenedCases);
			// Stored in game-clock ticks, the same clock StarCaseIsAvailable passes to
			// GetTimeToStarCaseUpdate.
			context.Resolve<PlayerHelper>().GetPlayer().LastStarCaseTime = context.Time.Ticks;
			context.Events.Add(new CaseWasOpenedEvent(settings.StarCase.Id, content));
		}

		/// <summary>
		/// True only when the remaining time is exactly TimeSpan.Zero, so any positive wait fails
		/// the condition.
		/// </summary>
		private static bool? StarCaseIsAvailable(IServiceProvider services)
		{
			return services.Resolve<PlayerHelper>().GetTimeToStarCaseUpdate(services.Resolve<GameTime>().Ticks) == TimeSpan.Zero;
		}

		private static bool? CouldPurchaseStarCase(IServiceProvider services)
		{
			return StrategyConditions.HasItems(services, services.Resolve<GameData>().CaseSettings.StarCaseCost.ToItems());
		}
	}
}
