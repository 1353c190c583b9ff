/*
 * Lets the player drag a utility item off a playcard's slot and drop it elsewhere in the UI,
 * turning the drop into strategy commands. OnBeginDrag adds a start sound only after the base
 * class has accepted the drag. DragAction gets the drop target and chooses between removing the
 * item, swapping it with the target playcard's item, or discarding the drop. UnEquipItem and
 * EquipItem build a utility-slot command and run it only when its condition passes against the
 * shared StrategyGameInstance.
 */
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Evrino.MadDogs.Game.Commands.Strategy.Playcards;
using Evrino.MadDogs.GameParameters;
using UnityEngine.EventSystems;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Drag
{
    public class UiUtilityItemRemoveFromPlaycardDragComponent : UiDragComponent
    {
        public override void OnBeginDrag(PointerEventData eventData)
        {
            base.OnBeginDrag(eventData);
            // IsDragged stays false when the base class refused to start the drag, so a rejected
            // drag plays no sound.
            if (!IsDragged)
            {
                return;
            }

            SoundManager.PlayUiSound(UiSound.DragItemStart);
        }

        protected override void DragAction(UiDataOwner targetDataOwner)
        {
            base.DragAction(targetDataOwner);

            var itemDataOwner = (UiItemDataOwner)DataOwner;
            if (itemDataOwner == null)
            {
                SoundManager.PlayUiSound(UiSound.DiscardDrag);
                return;
            }

            // Dropping on an item owner that is not a playcard removes the item from its playcard.
            // Dropping on a playcard swaps the items. Any other target only plays the discard
            // sound.
            var targetItemDataOwner = targetDataOwner as UiItemDataOwner;
            var targetPlaycardDataOwner = targetDataOwner as UiPlaycardDataOwner;
            if (targetItemDataOwner != null && targetPlaycardDataOwner == null)
            {
                // The source playcard comes from the transmitter component on the dragged item's
                // own object, not from the drop target.
                var playcardDataOwner = itemDataOwner.gameObject.GetComponent<Playcards.WeaponManagement.UiPlaycardUtilityItemTransmitterComponent>().PlaycardDataOwner;
                this.UnEquipItem(playcardDataOwner.PlaycardComponent.Id);
            }
            else if (targetPlaycardDataOwner != null)
            {
                var equipedItemId = itemDataOwner.ItemComponent.Id;
                // This is read before any command runs, so it holds the target's item as it was
                // before the swap; zero means the target had no item.
                var equipedItemIdToTarget = targetPlaycardDataOwner.PlaycardComponent.UtilityItemId;
                var playcardDataOwner = itemDataOwner.gameObject.GetComponent<Playcards.WeaponManagement.UiPlaycardUtilityItemTransmitterComponent>().PlaycardDataOwner;
                // Dropping back on the playcard that already holds the item changes nothing.
                if (playcardDataOwner.PlaycardComponent.Id == targetPlaycardDataOwner.PlaycardComponent.Id)
                {
                    SoundManager.PlayUiSound(UiSound.DiscardDrag);
                    return;
                }
                // Both slots are emptied before either equip, then the items cross over. For
                // example, source playcard 5 holds item 12 and target playcard 7 holds item 30:
                // unequip 5, unequip 7, equip 12 on 7, equip 30 on 5. If playcard 7 was empty,
                // only item 12 moves.
                this.UnEquipItem(playcardDataOwner.PlaycardComponent.Id);
                this.UnEquipItem(targetPlaycardDataOwner.PlaycardComponent.Id);
                this.EquipItem(targetPlaycardDataOwner.PlaycardComponent.Id, equipedItemId);
                if (equipedItemIdToTarget != 0)
                {
                    this.EquipItem(playcardDataOwner.PlaycardComponent.Id, equipedItemIdToTarget);
                }
            }
            else
            {
                SoundManager.PlayUiSound(UiSound.DiscardDrag);
            }
        }

        private void UnEquipItem(int playcardId)
        {
            UnequipItemCommand unequipItemCommand = new UnequipItemCommand { PlaycardItemId = playcardId, Slot = ItemSlot.UtilityItem };
            // The sound plays and the command runs only when its condition passes; otherwise
            // nothing happens and no feedback is given.
            if (unequipItemCommand.GetCondition().CheckFast(DataOwner.StrategyGameInstance))
            {
                SoundManager.PlayUiSound(UiSound.WeaponManagementEquipItem);
                DataOwner.StrategyGameInstance.CommandProcessor.Execute(unequipItemCommand);
            }
        }

        private void EquipItem(int playcardComponentId, int itemId)
        {
            var equipItemCommand = new EquipItemCommand
            {
                PlaycardItemId = playcardComponentId,
                ItemId = itemId,
                Slot = ItemSlot.UtilityItem
            };
            // Unlike UnEquipItem, a passing equip plays no sound of its own.
            if (equipItemCommand.GetCondition().CheckFast(this.DataOwner.StrategyGameInstance))
            {
                this.DataOwner.StrategyGameInstance.CommandProcessor.Execute(equipItemCommand);
            }
        }
    }
}
