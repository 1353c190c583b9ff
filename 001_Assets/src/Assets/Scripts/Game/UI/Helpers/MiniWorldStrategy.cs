/*
 * Builds a standalone strategy GameWorld on an empty EntityWorld, used to create item entities
 * such as playcards and cars outside a live session. The class is the world's IServiceProvider and
 * answers requests for the game data, the world, its time, its strategy helpers and the logger. A
 * static cache keeps one instance: GetOrCreateMiniWorldStratagy returns it while the same GameData
 * reference is passed, and builds a replacement otherwise. AddPlaycard and AddCar take the next
 * item id from the world, create the item entity from the template, attach the caller's component
 * and refresh the entity.
 */
using System;
using Evrino.MadDogs;
using Evrino.MadDogs.Artemis;
using Evrino.MadDogs.Game;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.Game.Helpers.Strategy;
using Evrino.MadDogs.GameParameters;
using UnityEngine;
using Assets.Plugins.Logs;

namespace Assets.Scripts.Game.UI.Helpers
{
    /// <summary>
    /// This class simulates the game world. We can use it to show it's entities. 
    /// </summary>
    public class MiniWorldStrategy : IServiceProvider
    {
        private readonly GameWorld gameWorld;
        private readonly GameData gameData;
        /// <summary>
        /// Holds only the most recently created world. Passing a different GameData drops it and
        /// builds a fresh, empty world.
        /// </summary>
        private static MiniWorldStrategy Instance;

        public MiniWorldStrategy(GameData gameData)
        {
            // The same fresh id is used as both the world id and the revision, and the world's
            // game time starts at 0.
            string id = NewId();
            this.gameData = gameData;
            gameWorld = new GameWorld(this, new GameWorldInfo
            {
                GameDataVersion = gameData.Version,
                GameTime = 0,
                GameWorldId = id,
                Revision = id,
                WorldType = "Strategy"
            }, new EntityWorld());
        }

        /// <summary>
        /// Any type not listed here gets null.
        /// </summary>
        object IServiceProvider.GetService(Type serviceType)
        {
            if (serviceType == typeof(GameData)) return gameData;
            if (serviceType == typeof(GameWorld)) return gameWorld;
            if (serviceType == typeof(GameTime)) return gameWorld.Time;
            if (serviceType == typeof(StrategyHelpers)) return gameWorld.Strategy;
            if (serviceType == typeof(ILogManager)) return UnityLogManager.Default;

            return null;
        }

        public GameData GameData { get { return gameData; } }
        
        public void ClearWorld()
        {
            gameWorld.World.Clear();
        }

        public Entity AddPlaycard(PlaycardComponent playcardComponent)
        {
            var items = gameWorld.Strategy.Items;
            var itemId = items.GetNextItemId();
            var playcardTemplate = gameData.GetPlaycardTemplate(playcardComponent.TemplateId);

            // Removes null or empty ability template ids from the caller's own component set, so
            // the passed object is changed in place.
            playcardComponent.AbilityTemplateIds.RemoveWhere(String.IsNullOrEmpty);

            // Creates a stack of count 1. Masking with the complement of IsNew keeps the
            // template's initial flags but clears IsNew; for example, flags IsNew|X become just X.
            var entity = EntityWorldUtils.CreateItem(gameWorld.World, itemId, playcardTemplate.Item, 1, playcardTemplate.Item.InitialFlags & ~ItemFlags.IsNew);

            entity.AddComponent(playcardComponent);
            entity.Refresh();

            return entity;
        }

        public Entity AddCar(CarComponent carComponent)
        {
            var items = gameWorld.Strategy.Items;
            var itemId = items.GetNextItemId();
            var carTemplate = gameData.GetCarTemplate(carComponent.TemplateId);

            // Same creation as for playcards: count 1, with IsNew cleared from the template's
            // initial flags.
            var entity = EntityWorldUtils.CreateItem(gameWorld.World, itemId, carTemplate.Item, 1, carTemplate.Item.InitialFlags & ~ItemFlags.IsNew);

            entity.AddComponent(carComponent);
            entity.Refresh();

            return entity;
        }

        private string NewId()
        {
            // A GUID string with its hyphens removed, leaving 32 hex characters.
            return Guid.NewGuid().ToString().Replace("-", string.Empty);
        }

        public static MiniWorldStrategy GetOrCreateMiniWorldStratagy(GameData gameData)
        {
            if (gameData == null)
                throw new System.ArgumentNullException("gameData");

            // GameData is compared by reference, so an equal but separate GameData object still
            // builds a new world.
            if ((Instance != null) && (Instance.GameData == gameData))
                return Instance;

            //create new MiniWorldStrategy
            Instance = new MiniWorldStrategy(gameData);

            return Instance;
        }
    }
}
