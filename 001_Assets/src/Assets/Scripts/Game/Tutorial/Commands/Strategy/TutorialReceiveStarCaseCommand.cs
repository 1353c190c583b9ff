/*
 * Opens a star case in the tutorial. Commit charges the star case cost, rolls items from the
 * GoldCaseDrop table with the context's random source, grants them, and raises CaseWasOpenedEvent
 * with the star case template id and the rolled items.
 */
using System;
using Evrino.MadDogs.Game;
using Evrino.MadDogs.Game.Commands;
using Evrino.MadDogs.Game.Commands.Strategy;
using Evrino.MadDogs.Game.Commands.Strategy.Cases;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.GameParameters;

namespace Assets.Scripts.Game.Tutorial.Commands.Strategy
{
    public sealed class TutorialReceiveStarCaseCommand : ReceiveStarCaseCommand
    {
        public TutorialReceiveStarCaseCommand()
            : base()
        {
        }

        protected override void Commit(ExecutionContext context)
        {
            var gameData = context.Resolve<GameData>();
            CaseTemplate caseTemplate = gameData.CaseSettings.StarCase;
            // The cost is one entry mapping the StarCaseCost item id to its quantity. A
            // StarCaseCost quantity of 10 gives one entry of 10.
            var cost = new ItemsWithQuantity { { gameData.CaseSettings.StarCaseCost.Item.Id, gameData.CaseSettings.StarCaseCost.Quantity } };
            ItemsWithQuantity starCaseDropItems;

            Items.SubtractCost(cost, context);
            starCaseDropItems = gameData.ItemsAndDrop.GoldCaseDrop.ToItems(context.Random);
            Items.AddReward(starCaseDropItems, context);

            context.Events.Add(new CaseWasOpenedEvent(caseTemplate.Id, starCaseDropItems));
        }
    }
}
