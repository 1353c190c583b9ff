/*
 * Levels the player up by one, if a template exists for the next level and there is enough
 * experience. The current level's ExperienceForNextLevel is subtracted as an item cost, so any
 * leftover experience carries over.
 */
using System;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.Game.Helpers.Strategy;
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Commands.Strategy
{
	public sealed class LevelUpCommand : StrategyCommand
	{
		public override RequirementsBlock GetCondition()
		{
			return new RequirementsBlock
			{
				{ PlayerLevelIsNotMax },
				{ Check.HasEnoughExperienceToLevelUp }
			};
		}

		protected override void Commit(ExecutionContext context)
		{
			var player = context.Resolve<PlayerHelper>().GetPlayer();
			var experienceForNextLevel = context.GameData.GetLevelTemplate(player.Level).ExperienceForNextLevel;
			// Experience is spent as an item, so holding 1200 with 1000 needed leaves 200.
			Items.SubtractCost(new ItemsWithQuantity { { PlayerHelper.ExperienceItemId, experienceForNextLevel } }, context);

			var oldLevel = player.Level;
			player.Level++;
			context.Events.Add(new PlayerLeveledUpEvent(oldLevel, player.Level, context.Resolve<PlayerHelper>().Experience));
		}

		private static bool? PlayerLevelIsNotMax(IServiceProvider services)
		{
			var gameData = services.Resolve<GameData>();
			var level = services.Resolve<PlayerHelper>().Level;
			// The maximum level is reached when no template exists for level + 1.
			return Check.Find(() => gameData.GetLevelTemplate(level + 1)) != null;
		}
	}
}
