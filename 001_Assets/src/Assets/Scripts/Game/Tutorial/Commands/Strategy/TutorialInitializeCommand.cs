/*
 * Builds the tutorial player's starting state on the first game tick. It creates a level 1 player
 * and one mission per template, marking and announcing only story missions as new. It then grants
 * the starting items, creates the shop, and puts two named playcards and the first car into the
 * squad. Commit throws if game time has already advanced, so this command must run before any
 * other one.
 */
namespace Assets.Scripts.Game.Tutorial.Commands.Strategy
{
    using System;
    using System.Linq;
    using Evrino.MadDogs.Game;
    using Evrino.MadDogs.Game.Commands;
    using Evrino.MadDogs.Game.Commands.Strategy;
    using Evrino.MadDogs.Game.Components.Strategy;
    using Evrino.MadDogs.Game.Events;
    using Evrino.MadDogs.Game.Helpers.Strategy;
    using Evrino.MadDogs.GameParameters;

    using Assets.Scripts.Game.UI.Helpers;

    public sealed class TutorialInitializeCommand : StrategyCommand
    {
        public override RequirementsBlock GetCondition()
        {
            return RequirementsBlock.Empty;
        }

        protected override void Commit(ExecutionContext context)
        {
            var game = context.Resolve<GameWorld>();
            var randomGenerator = context.Resolve<GameRandom>();

            // Only an elapsed time of exactly zero is accepted.
            if (context.Time.Span != TimeSpan.Zero)
            {
                throw new InvalidOperationException("Initialize should be called at first game tick.");
            }

            EntityWorldUtils.CreatePlayer(game.World);
            var playerEntity = game.World.Player;
            var player = playerEntity.GetComponent<PlayerComponent>();
           
            player.Level = 1;
            // The creation day comes from the real UTC clock, not from game time.
            player.CreationDayOfWeek = DateTime.UtcNow.DayOfWeek;

            // НЕ ИЗМЕНЯТЬ! Клиент плохо обрабатывает ивенты
            foreach (var missionTemplate in context.GameData.GetMissionTemplates())
            {
                // Missions of every other type are still created, but they are not marked new and
                // get no availability event.
                var isNew = missionTemplate.Type == MissionType.Story;
                EntityWorldUtils.CreateMission(game.World, missionTemplate, isNew);

                if (isNew)
                {
                    context.Events.Add(new MissionBecameAvailableEvent(missionTemplate.Id));
                }
            }
            context.Events.Add(new PlayerLeveledUpEvent(0, 1, 0));
            


            // Стартовые предметы для менеджера
            var rewardItems = context.GameData.ItemsAndDrop.StartingItems.ToItems(randomGenerator);
            // Starting items are rolled with the GameRandom resolved from the context rather than
            // context.Random.
            Items.AddReward(rewardItems, context);

            

            EntityWorldUtils.CreateShop(game.World);

            var itemsHelper = context.Resolve<ItemsHelper>();

            // Both starters join team 1, taking positions 1 and 2 in call order through the
            // post-increment.
            int team = 1, position = 1;

            // The playcards are looked up by template name after the starting items have been
            // granted.
            StrategyCommand.Playcards.AddToSquad(
                itemsHelper.GetPlaycard(UiPlaycardsHelper.GetPlaycardEntity(itemsHelper, "Barger")).Id,
                team,
                position++,
                context);

            StrategyCommand.Playcards.AddToSquad(
                itemsHelper.GetPlaycard(UiPlaycardsHelper.GetPlaycardEntity(itemsHelper, "Alf")).Id,
                team,
                position++,
                context);

            // First throws if no car exists; otherwise the first listed car joins the squad and
            // its template is announced.
            var carComponent = itemsHelper.ListCars().First().GetComponent<CarComponent>();
            carComponent.IsInSquad = true;

            context.Events.Add(new CarAddedToSquadEvent(carComponent.TemplateId));

           
        }
    }
}
