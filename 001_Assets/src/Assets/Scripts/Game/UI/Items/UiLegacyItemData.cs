/*
 * Data objects for item views. UiBaseItemData holds an icon key, UiCardBaseData adds mastery and
 * collection numbers, and UiLegacyItemData adds an entity, item component, template and equipped
 * flag. The static factories fill these objects so that views such as UiBaseItem and UiCardBase
 * can cast Data to the interface they read.
 */
using System;

using Assets.Scripts.Game.UI.Common;
using Evrino.MadDogs.Artemis;
using Evrino.MadDogs.Game.Commands.Strategy;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.GameParameters;

namespace Assets.Scripts.Game.UI.Items
{
    public class UiBaseItemData : UiData, IUiData, IUiBaseItemData
    {
        public UiBaseItemData() : base() { }
        public string Icon { get; set; }

        /// <summary>
        /// Returns the UiLegacyItemData subclass with only Icon set; its entity, component and
        /// template stay null and ItemIsEquiped stays false.
        /// </summary>
        public static UiLegacyItemData CreateData(string icon)
        {
            var data = new UiLegacyItemData();
            
            data.Icon = icon;

            return data;
        }
    }

    public class UiCardBaseData : UiBaseItemData, IUiData, IUiBaseItemData, IUiCardBaseData
    {
        public int MasteryPoints { get; set; }
        public int CollectionValue { get; set; }
        public int CollectionMaximum { get; set; }

        /// <summary>
        /// The values are copied as given with no range check, so a collection value above its
        /// maximum passes through unchanged.
        /// </summary>
        public static UiCardBaseData CreateData(string icon, int masteryPoints, int collectionValue, int collectionMaximum)
        {
            var data = new UiCardBaseData();
            
            data.Icon = icon;
            data.MasteryPoints = masteryPoints;
            data.CollectionValue = collectionValue;
            data.CollectionMaximum = collectionMaximum;

            return data;
        }
    }

    public class UiLegacyItemData : UiBaseItemData
    {
        public UiLegacyItemData() : base() { }

        public Entity Entity { get; set; }
        public ItemComponent ItemComponent { get; set; }
        public ItemTemplate ItemTemplate { get; set; }
        public Boolean ItemIsEquiped { get; set; }

        /// <summary>
        /// The entity's ItemComponent.TemplateId selects the template, and the template's small
        /// icon id becomes Icon.
        /// </summary>
        public static UiLegacyItemData CreateData(Entity entity, GameData gameData, StrategyGameInstance gameInstance)
        {
            var itemComponent = entity.GetComponent<ItemComponent>();
            var itemTemplate = gameData.GetItemTemplate(itemComponent.TemplateId);
            var data = new UiLegacyItemData();

            data.Icon = itemTemplate.IconSet.Small.Id;
            data.Entity = entity;
            data.ItemComponent = itemComponent;
            data.ItemTemplate = itemTemplate;
            // ItemIsEquipped returns a nullable result, and null is treated as not equipped.
            data.ItemIsEquiped = StrategyCommand.Check.ItemIsEquipped(gameInstance, itemComponent.Id) ?? false;

            return data;
        }

        /// <summary>
        /// Same as CreateData, but it reads the car component and template: Icon is the front small
        /// icon, ItemTemplate is the car template's Item, and ItemComponent is left null.
        /// </summary>
        public static UiLegacyItemData CreateCarData(Entity entity, GameData gameData, StrategyGameInstance gameInstance)
        {
            var carComponent = entity.GetComponent<CarComponent>();
            var carTemplate = gameData.GetCarTemplate(carComponent.TemplateId);
            var data = new UiLegacyItemData();

            data.Icon = carTemplate.IconSet.FrontSmall.Id;
            data.ItemTemplate = carTemplate.Item;
            data.Entity = entity;
            data.ItemIsEquiped = StrategyCommand.Check.ItemIsEquipped(gameInstance, carComponent.Id) ?? false;

            return data;
        }
    }
}
