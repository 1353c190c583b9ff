/*
 * Shows one item entity on one of two cards: a weapon card for weapon templates and a general item
 * card for everything else. SetItem picks the card from the item template's type and remembers the
 * entity in a static field, so SetLastItem can show it again later on any instance. OnEvent closes
 * the screen after a sale or a weapon scrap, showing the sale reward popup for a sale, and
 * refreshes the weapon card after equip, unequip, upgrade and modification events.
 */
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.Events;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Buttons;
using Assets.Scripts.Game.UI.Common.Canvas;
using Assets.Scripts.Game.UI.DataOwner;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.UI.Helpers;
using Evrino.MadDogs.Artemis;
using Evrino.MadDogs.Game.Commands.Strategy.Items;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.GameParameters;
using UnityEngine;

namespace Assets.Scripts.Game.UI.Canvases
{
    [UiResource("PlaycardInfo/UiItemInfo")]
    public class UiItemInfo : UiCanvas
    {
        [SerializeField] UiWeaponDataOwner weaponCard;
        [SerializeField] UiItemDataOwner itemCard;

        /// <summary>
        /// Static, so the remembered item is shared by every instance of this canvas, not just the
        /// current one.
        /// </summary>
        private static Entity lastEntity;

        public void SetItem(Entity entity)
        {
            lastEntity = entity;
            // Both cards are hidden first, so only the one that matches the template type ends up
            // visible.
            weaponCard.gameObject.Disable();
            itemCard.gameObject.Disable();
            var itemComponent = entity.GetComponent<ItemComponent>();
            var template = GameData.GetItemTemplate(itemComponent.TemplateId);
            if (template.Type == ItemType.Weapon)
            {
                weaponCard.gameObject.Enable();
                weaponCard.Entity = entity;
            }
            else
            {
                itemCard.gameObject.Enable();
                itemCard.Entity = entity;
            }
        }


        /// <summary>
        /// Does nothing if there is no remembered item, or if the entity no longer has an
        /// ItemComponent, for example once the item has been removed.
        /// </summary>
        public void SetLastItem()
        {
            if (lastEntity != null && lastEntity.HasComponent<ItemComponent>())
            {
                SetItem(lastEntity);
            }
        }

        /// <summary>
        /// The checks stop at the first match. A sold item or a scrapped weapon leaves the screen
        /// through the back-press path, and the remaining events only refresh the weapon card.
        /// </summary>
        public override void OnEvent(IEvent eventObject)
        {
            base.OnEvent(eventObject);
            if (eventObject is ItemWasSoldEvent)
            {
                var itemSoldEvent = (ItemWasSoldEvent) eventObject;
                var uiManager = UiManager;
                uiManager.UiScreenManager.OnBackPressed();
                uiManager.PopUpHelper.ShowReward(itemSoldEvent.SellingPriceItemTemplateId,
                    itemSoldEvent.SellingPrice);
                return;
            }

            var commandExecutedEvent = eventObject as CommandExecutedEvent;
            if (commandExecutedEvent?.Command is ScrapWeaponCommand)
            {
                var uiManager = UiManager;
                uiManager.UiScreenManager.OnBackPressed();
                return;
            }

            if (eventObject is WeaponModificationRemovedEvent)
            {
                weaponCard.OnDataUpdated();
                var weaponModificationRemovedEvent = (WeaponModificationRemovedEvent) eventObject;
                // The returned-modification reward is shown only when the modification was not
                // destroyed on removal.
                if (!weaponModificationRemovedEvent.IsDestroyed)
                {
                    this.UiManager.PopUpHelper.ShowReward(weaponModificationRemovedEvent.WeaponModificationTemplateId, 1);
                }
                return;
            }

            if (eventObject is WeaponUpgradedEvent)
            {
                weaponCard.OnDataUpdated();
                return;
            }

            if (eventObject is ItemEquipedEvent)
            {
                weaponCard.OnDataUpdated();
                return;
            }
            if (eventObject is ItemUnequipedEvent)
            {
                weaponCard.OnDataUpdated();
                return;
            }
            if (eventObject is WeaponModificationInstalledEvent)
            {
                weaponCard.OnDataUpdated();
                return;
            }
        }
    }
}
