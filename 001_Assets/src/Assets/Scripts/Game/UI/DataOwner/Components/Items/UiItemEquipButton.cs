/*
 * Runs a button that toggles whether an item is equipped on the playcard found in its parent
 * hierarchy. OnDataUpdated caches the equipped state and sets the label and button color to match.
 * A click reads that cached state to build either an equip or an unequip command for the slot that
 * fits the item. An equip blocked by a busy playcard shows a notification. A command that passes
 * its condition plays a sound and runs through the strategy command processor; one that fails only
 * logs a warning.
 */
using System.Linq;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.UI.Helpers;
using Evrino.MadDogs.Game.Commands.Strategy.Playcards;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.GameParameters;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Items
{
    [RequireComponent(typeof(Button))]
    public class UiItemEquipButton : UiDataOwnerComponent
    {
        [SerializeField]
        private Text buttonText;

        /// <summary>
        /// Set only in OnDataUpdated, so a click acts on the state from the last data update rather
        /// than on a fresh query.
        /// </summary>
        private bool isEquiped;

        public override void Start()
        {
            base.Start();
            this.GetComponent<Button>().onClick.AddListener(this.OnButtonClicked);
        }

        private void OnButtonClicked()
        {
            var itemDataOwner = (UiItemDataOwner)this.DataOwner;
            Evrino.MadDogs.Game.Commands.Strategy.StrategyCommand command;

            // Weapons go to the melee or ranged slot according to their template, utility items to
            // the utility slot, and any other type throws before a command is built.
            ItemSlot slot = ItemSlot.UtilityItem;
            if (itemDataOwner.ItemTemplate.Type == global::Evrino.MadDogs.GameParameters.ItemType.Weapon)
            {
                var weaponTemplate = itemDataOwner.GameData.GetWeaponTemplate(itemDataOwner.ItemComponent.TemplateId);
                slot = weaponTemplate.IsMelee() ? ItemSlot.MeleeWeapon : ItemSlot.RangedWeapon;
            }
            else if (itemDataOwner.ItemTemplate.Type == global::Evrino.MadDogs.GameParameters.ItemType.UtilityItem)
            {
                slot = ItemSlot.UtilityItem;
            }
            else
            {
                throw new System.ArgumentOutOfRangeException("Equiped item is strange");
            }

            if (isEquiped == false)
            {
                // The playcard comes from the nearest UiPlaycardDataOwner above this button, and
                // the item id from the ItemComponent on the owner's entity.
                command = new EquipItemCommand
                {
                    PlaycardItemId = this.GetComponentInParent<UiPlaycardDataOwner>().PlaycardComponent.Id,
                    ItemId = itemDataOwner.Entity.GetComponent<ItemComponent>().Id,
                    Slot = slot
                };

                if (itemDataOwner != null && itemDataOwner.StrategyGameInstance != null)
                {
                    var condition = command.GetCondition();
                    if (condition != null)
                    {
                        // The full check with reasons runs here only to learn why equipping would
                        // fail; its first reason decides whether the busy notification is shown.
                        var mainReason = condition.Check(itemDataOwner.StrategyGameInstance, true).FirstOrDefault();
                        // The failing check is recognized by its method name, so renaming
                        // PlaycardIsNotBusy would turn this case into a logged warning instead of
                        // the notification.
                        if (mainReason.CheckMethod != null && mainReason.CheckMethod.Name == "PlaycardIsNotBusy")
                        {
                            itemDataOwner.Canvas.UiManager.PopUpHelper.Notification(Localization.PlaycardIsBusyPopUpTitle(),
                                      Localization.PlaycardIsBusyPopUpDescription(), Localization.PlaycardIsBusyPopUpButton());
                            SoundManager.PlayUiSound(UiSound.PlaycardInfoUpgradePlaycardFail);
                            return;
                        }
                    }
                }
            }
            else
            {
                // Unequipping needs only the playcard and the slot, not the item id.
                var unequipedItemOwner = new UnequipItemCommand
                {
                    PlaycardItemId = this.GetComponentInParent<UiPlaycardDataOwner>().PlaycardComponent.Id,
                    Slot = slot
                };
                command = unequipedItemOwner;
            }

            if (command.GetCondition().CheckFast(DataOwner.StrategyGameInstance))
            {
                // The sound is chosen from the same cached state that chose the command.
                SoundManager.PlayUiSound(this.isEquiped == false ? UiSound.WeaponManagementEquipItem : UiSound.WeaponManagementUnEquipItem);
                DataOwner.StrategyGameInstance.CommandProcessor.Execute(command);
            }
            else
            {
                var checkReport = command.GetCondition().Check(DataOwner.StrategyGameInstance, true);
                var firstOrDefault = checkReport.FirstOrDefault();
                Debug.LogWarning("Something WRONG  " + firstOrDefault);
            }
        }

        public override void OnDataUpdated()
        {
            var itemDataOwner = this.DataOwner as UiItemDataOwner;
            if (itemDataOwner == null || itemDataOwner.ItemComponent == null)
            {
                this.gameObject.Disable();
                return;
            }
            // A null answer counts as not equipped, so the button then offers to equip.
            this.isEquiped = Evrino.MadDogs.Game.Commands.Strategy.StrategyCommand.Check.ItemIsEquipped(itemDataOwner.StrategyGameInstance, itemDataOwner.ItemComponent.Id).GetValueOrDefault();
            this.gameObject.Enable();
            if (this.buttonText != null)
            {
                this.buttonText.text = this.isEquiped == false
                    ? Localization.EquipButton()
                    : Localization.UnequipButton();
            }
            // The target graphic gets one fixed color while offering to equip and another while
            // offering to unequip.
            this.GetComponent<Button>().targetGraphic.color = this.isEquiped == false
                ? UiColorHelper.GetColorByHexCode("56A934FF")
                : UiColorHelper.GetColorByHexCode("D80E1EFF");
        }
    }
}
