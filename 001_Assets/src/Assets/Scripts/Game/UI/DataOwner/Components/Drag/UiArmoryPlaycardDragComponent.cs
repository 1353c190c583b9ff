/*
 * Handles dropping a dragged fighter card onto an item, equipping that item on the fighter. The
 * base class supplies the drag and hit test and calls DragAction with the owner under the pointer.
 * DragAction checks that a playcard was dragged onto an item, picks the equipment slot from the
 * item template, and refuses with a popup if the fighter is in a raid. If the item is already
 * equipped, an unequip command runs first, then an equip command. Every rejected path plays the
 * discard sound and stops.
 */
namespace Assets.Scripts.Game.UI.DataOwner.Components.Drag
{
    using System.Linq;

    using global::Assets.Scripts.Game.Sound;
    using global::Assets.Scripts.Game.UI.Canvases;
    using global::Assets.Scripts.Game.UI.Common.Buttons;
    using global::Assets.Scripts.Game.UI.DataOwner.Owners;

    using UnityEngine.EventSystems;
    using BuyButton = Assets.Scripts.Game.UI.Common.Buttons.BuyButton;

    using global::Evrino.MadDogs.Game.Commands.Strategy.Playcards;
    using global::Evrino.MadDogs.Game.Commands.Strategy;
    using global::Evrino.MadDogs.GameParameters;

    /// <summary>
    /// Drag компонент для арсенала бойца
    /// </summary>
    public class UiArmoryPlaycardDragComponent : UiDragComponent
    {
        #region Methods

        /// <summary>
        /// Plays the start sound only when the base class has actually begun a drag, meaning the
        /// owner is an entity owner with a non-null entity.
        /// </summary>
        public override void OnBeginDrag(PointerEventData eventData)
        {
            base.OnBeginDrag(eventData);

            if (!this.IsDragged)
            {
                return;
            }

            SoundManager.PlayUiSound(UiSound.DragPlaycardStart);
        }

        /// <summary>
        /// Drag'n'drop предмета на бойца
        /// </summary>
        /// <param name="targetDataOwner">UiDataOwner бойца</param>
        protected override void DragAction(UiDataOwner targetDataOwner)
        {
            base.DragAction(targetDataOwner);

            // Both sides are type-checked before the unchecked casts below; any other pairing,
            // such as a card dropped on another card, is refused.
            if (!(targetDataOwner is UiItemDataOwner) || !(this.DataOwner is UiPlaycardDataOwner))
            {
                SoundManager.PlayUiSound(UiSound.DiscardDrag);
                return;
            }

            var playcardDataOwner = (UiPlaycardDataOwner)this.DataOwner;
            var playcard = playcardDataOwner.PlaycardComponent;

            // Если это не предмет, то прерываем
            var itemDataOwner = (UiItemDataOwner)targetDataOwner;
            var companent = itemDataOwner.ItemComponent;
            if (companent == null)
            {
                SoundManager.PlayUiSound(UiSound.DiscardDrag);
                return;
            }

            var strategyGameInstance = base.DataOwner.StrategyGameInstance;
            // A null answer from the check is read as "not equipped", so the unequip step is
            // skipped.
            var itemEquipped = StrategyCommand.Check.ItemIsEquipped(strategyGameInstance, companent.Id) ?? false;
            var template = this.DataOwner.GameData.GetItemTemplate(companent.TemplateId);

            // The slot follows from the template type: a melee weapon goes to SecondaryWeapon, any
            // other weapon to PrimaryWeapon, and a utility item to UtilityItem. Every other item
            // type is refused before any command is built.
            ItemSlot slot;
            if (template.Type == ItemType.Weapon)
            {
                var weaponTemplate = this.DataOwner.GameData.GetWeaponTemplate(companent.TemplateId);
                slot = weaponTemplate.IsMelee() ? ItemSlot.SecondaryWeapon : ItemSlot.PrimaryWeapon;
            }
            else if (template.Type == ItemType.UtilityItem)
            {
                slot = ItemSlot.UtilityItem;
            }
            else
            {
                SoundManager.PlayUiSound(UiSound.DiscardDrag);
                return;
            }

            // A fighter carrying an OccupationComponent is in a raid. Such a drop is refused with
            // a one-button popup, and no command is sent.
            var owner = (UiPlaycardDataOwner)this.DataOwner;

            // если боец в рейде
            if (owner != null && owner.Entity.GetComponent<Evrino.MadDogs.Game.Components.Strategy.OccupationComponent>() != null)
            {
                SoundManager.PlayUiSound(UiSound.DiscardDrag);
                var popup = this.DataOwner.Canvas.UiCanvasManager.GetOrCreatePopup<UiConfirm>();
                popup.Title = this.DataOwner.GameData.LocalizationStrings.PopUpFighterInRaidTitle();
                popup.Message = this.DataOwner.GameData.LocalizationStrings.PopUpFighterInRaidDescription();
                popup.AddTextButton(BuyButton.UiButtonStyleEnum.Red, this.DataOwner.GameData.LocalizationStrings.PopUpFighterInRaidCloseButton());
                return;
            }

            // The item is first removed from its current holder, whose id comes from the item's
            // EquipedItemComponent. If that command's condition fails, the whole drop is
            // abandoned, so equip is never tried.
            if (itemEquipped)
            {
                // Снять предмет:
                var unequipCommand = new UnequipItemCommand
                {
                    PlaycardItemId = itemDataOwner.Entity.GetComponent<Evrino.MadDogs.Game.Components.Strategy.EquipedItemComponent>().OwnerId,
                    Slot = slot,
                };

                if (!unequipCommand.GetCondition().CheckFast(strategyGameInstance))
                {
                    SoundManager.PlayUiSound(UiSound.DiscardDrag);
                    UnityEngine.Debug.LogWarning(unequipCommand.GetCondition().Check(strategyGameInstance).FirstOrDefault());
                    return;
                }

                strategyGameInstance.CommandProcessor.Execute(unequipCommand);
            }

            // Экипировать предмет:
            var equipCommand = new EquipItemCommand
            {
                PlaycardItemId = playcard.Id,
                ItemId = companent.Id,
                Slot = slot,
            };

            // This check runs after any unequip has executed, so it sees the item already freed.
            // Check() is run again only to log the first failure reason.
            if (!equipCommand.GetCondition().CheckFast(strategyGameInstance))
            {
                SoundManager.PlayUiSound(UiSound.DiscardDrag);
                UnityEngine.Debug.LogWarning(equipCommand.GetCondition().Check(strategyGameInstance).FirstOrDefault());
                return;
            }

            // The success sound plays only once the equip condition has passed.
            SoundManager.PlayUiSound(UiSound.WeaponManagementEquipItem);
            strategyGameInstance.CommandProcessor.Execute(equipCommand);
        }
        #endregion
    }
}
