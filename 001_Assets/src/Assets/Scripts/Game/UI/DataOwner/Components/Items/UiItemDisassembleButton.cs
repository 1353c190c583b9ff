/*
 * Runs the disassemble button for items. A click opens the weapon disassembly popup for the item,
 * or, when the item is still equipped, first asks the player to unequip it. Confirming runs
 * Unequip, which picks the slot from the item's type, executes an unequip command for the owning
 * playcard, and then clicks again so the second pass finds the item free and opens the popup.
 * OnDataUpdated shows the button only for items the strategy rules allow to be scrapped.
 */
using System.Linq;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Evrino.MadDogs.Game.Commands.Strategy;
using Evrino.MadDogs.Game.Commands.Strategy.Playcards;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.GameParameters;
using Game.UI.Canvases;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Items
{
    [RequireComponent(typeof(Button))]
    public class UiItemDisassembleButton : UiDataOwnerComponent
    {
        public override void Start()
        {
            base.Start();
            this.GetComponent<Button>().onClick.AddListener(this.OnButtonClicked);
        }

        private void OnButtonClicked()
        {
            SoundManager.PlayUiSound(UiSound.SimpleButtonClick);
            var itemDataOwner = (UiItemDataOwner)this.DataOwner;

            // ItemIsEquipped returns a nullable result, and only an explicit true leads to the
            // confirmation, so an unknown state goes straight to disassembly.
            if (StrategyCommand.Check.ItemIsEquipped(itemDataOwner.StrategyGameInstance, itemDataOwner.ItemComponent.Id) == true)
            {
                itemDataOwner.Canvas.UiManager.PopUpHelper.Confirm(DataOwner.GameData.LocalizationStrings.DisassembleUsableConfirmTitle(),
                              Localization.NeedToUnequipWeaponMessage(), Localization.UnequipButton(), this.Unequip);
            }
            else
            {
                // The popup is created if needed, then looked up as a canvas so the item owner and
                // its entity can be handed to it.
                DataOwner.Canvas.UiManager.UiCanvasManager.GetOrCreatePopup<UiWeaponDisassemble>();
                var uiScreenWeaponDisassemble = DataOwner.Canvas.UiManager.UiCanvasManager.FindCanvas<UiWeaponDisassemble>();
                uiScreenWeaponDisassemble.SetItem(itemDataOwner, itemDataOwner.Entity);
            }
        }

        private void Unequip()
        {
            var itemDataOwner = ((UiItemDataOwner)this.DataOwner);
            var slot = ItemSlot.UtilityItem;
            // Weapons use the melee or ranged slot from their weapon template, utility items use
            // the utility slot, and any other item type throws.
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

            // The playcard to unequip from is the OwnerId stored on the item's
            // EquipedItemComponent.
            var unequipItemCommand = new UnequipItemCommand
            {
                PlaycardItemId = itemDataOwner.Entity.GetComponent<EquipedItemComponent>().OwnerId,
                Slot = slot
            };

            if (unequipItemCommand.GetCondition().CheckFast(DataOwner.StrategyGameInstance))
            {
                DataOwner.StrategyGameInstance.CommandProcessor.Execute(unequipItemCommand);
                // Calling the click handler again replays the click sound and, now that the item
                // is unequipped, opens the disassembly popup.
                this.OnButtonClicked();
            }
            else
            {
                // A failed check is reported only by logging the first reason from the full check.
                var checkReport = unequipItemCommand.GetCondition().Check(DataOwner.StrategyGameInstance, true);
                Debug.LogWarning("Something WRONG  " + checkReport.FirstOrDefault());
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

            // A null answer from WeaponCanBeScrapped counts as false and hides the button.
            this.gameObject.SetActiveFast(Evrino.MadDogs.Game.Commands.Strategy.StrategyCommand.Check.WeaponCanBeScrapped(this.DataOwner.StrategyGameInstance ,itemDataOwner.ItemComponent.Id).GetValueOrDefault());
        }
    }
}
