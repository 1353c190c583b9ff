/*
 * Extension shortcuts that run a strategy command only when its condition passes and report
 * whether it ran. Each one builds a fresh command and hands it to TryExecute. TryExecute checks
 * the condition with CheckFast and then executes the command through the command processor.
 */
namespace Assets.Scripts.Game.UI.Helpers
{
    using System;
    using Evrino.MadDogs.Game;
    using Evrino.MadDogs.Game.Commands.Strategy;
    using Evrino.MadDogs.Game.Commands.Strategy.DailyQuests;
    using Evrino.MadDogs.Game.Commands.Strategy.Shop;

    public static class UiCommandsHelper
    {
        public static bool TryRefreshFreeUtilityItemCommand(this IStrategyGameInstance strategyGameInstance)
        {
            return TryExecute(strategyGameInstance, new RefreshFreeUtilityItemCommand());
        }

        public static bool TryRefreshDailyQuests(this IStrategyGameInstance strategyGameInstance)
        {
            return TryExecute(strategyGameInstance, new RefreshDailyQuestsCommand());
        }

        public static bool TryConvertPremium(this IStrategyGameInstance strategyGameInstance)
        {
            return TryExecute(strategyGameInstance, new ConvertPremiumCommand());
        }

        public static bool TryLevelUp(this IStrategyGameInstance strategyGameInstance, bool allLevels = false)
        {
            var leveledUp = false;
            // A new command is built on each pass. With allLevels set, the loop runs until the
            // condition fails, so three earned levels run three commands and return true.
            while (TryExecute(strategyGameInstance, new LevelUpCommand()))
            {
                leveledUp = true;
                if (!allLevels)
                {
                    break;
                }
            }

            return leveledUp;
        }

        private static bool TryExecute<T>(IStrategyGameInstance strategyGameInstance, T command) where T : StrategyCommand
        {
            if (strategyGameInstance == null)
            {
                throw new ArgumentNullException("strategyGameInstance");
            }

            // A failing condition returns false instead of throwing, so callers can call these at
            // any time and test the result.
            if (!command.GetCondition().CheckFast(strategyGameInstance))
            {
                return false;
            }

            strategyGameInstance.CommandProcessor.Execute(command);
            return true;
        }
    }
}
