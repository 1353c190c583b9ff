/*
 * Resets the shop's free utility item slot in tutorial mode. GetCondition returns an empty
 * RequirementsBlock. Commit reads the shop through ShopHelper, stores a new free item id and an
 * update time aligned to the settings period, and raises FreeUtilityItemUpdatedEvent with the
 * previous id, a quantity and the new id.
 */
using System;
using Evrino.MadDogs.Game;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.Game.Helpers.Strategy;
using Evrino.MadDogs.Game.Commands;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.Utils;

using Assets.Scripts.Game.Tutorial;

namespace Assets.Scripts.Game.Tutorial.Commands.Strategy
{
    public class TutorialRefreshFreeUtilityItemCommand : Evrino.MadDogs.Game.Commands.Strategy.Shop.RefreshFreeUtilityItemCommand
    {
        public TutorialRefreshFreeUtilityItemCommand()
            : base()
        {
        }

        /// <summary>
        /// An empty RequirementsBlock replaces the base class's condition for this command.
        /// </summary>
        public override RequirementsBlock GetCondition()
        {
            return new RequirementsBlock();
        }
        protected override void Commit(ExecutionContext context)
        {
            var gameSettings = context.GameData;
            var shopHelper = context.Resolve<ShopHelper>();
            var shop = shopHelper.GetShop();
            var oldFreeItemId = shop.LastFreeUtilityItemId;
            
            var freeItemQuantity = 0;

            string freeItemTemplateId = string.Empty;
            if (!String.IsNullOrEmpty(freeItemTemplateId))
            {
                shop.FreeItems.Increment(freeItemTemplateId, gameSettings.ShopSettings.FreeUtilityItemQuantity);
            }

            // The update time is rounded down to a whole FreeUtilityItemUpdatePeriod: 1050 ticks
            // with a 100-tick period stores 1000. Math.Max stops a time inside the first period
            // from storing 0.
            shop.LastFreeUtilityItemUpdateTime = Math.Max(1, context.Time.Ticks - (context.Time.Ticks % gameSettings.ShopSettings.FreeUtilityItemUpdatePeriod.Ticks));
            shop.LastFreeUtilityItemId = freeItemTemplateId;

            context.Events.Add(new FreeUtilityItemUpdatedEvent(oldFreeItemId, freeItemQuantity, freeItemTemplateId));
        }
    }
}
