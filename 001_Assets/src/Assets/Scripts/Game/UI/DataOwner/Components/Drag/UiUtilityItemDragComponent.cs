/*
 * Handles dropping a dragged utility item onto a fighter card to equip it in the UtilityItem slot.
 * DragAction finds the fighter's card owner on the hit object or one of its parents. For a card
 * slot without a fighter, it forwards the drop to that slot's "UtilityItem" child. For a filled
 * card it calls EquipItem, which sends the equip command only if its condition passes. Other
 * targets play the discard sound.
 */
namespace Assets.Scripts.Game.UI.DataOwner.Components.Drag
{
    using Assets.Scripts.Game.Sound;
    using Assets.Scripts.Game.UI.Canvases;
    using Assets.Scripts.Game.UI.Common;
    using Assets.Scripts.Game.UI.Common.Buttons;
    using Assets.Scripts.Game.UI.DataOwner.Owners;
    using Evrino.MadDogs.Game.Commands.Strategy.Playcards;
    using Evrino.MadDogs.Game.Components.Strategy;
    using Evrino.MadDogs.GameParameters;
    using UnityEngine.EventSystems;

    /// <summary>
    /// Drag компонент для арсенала бойца
    /// </summary>
    public class UiUtilityItemDragComponent : UiDragComponent
    {
        #region Methods

        /// <summary>
        /// The item-drag start sound plays only when the base class really began the drag.
        /// </summary>
        public override void OnBeginDrag(PointerEventData eventData)
        {
            base.OnBeginDrag(eventData);

            if (!this.IsDragged)
            {
                return;
            }

            SoundManager.PlayUiSound(UiSound.DragItemStart);
         }

        /// <summary>
        /// Drag'n'drop предмета на бойца
        /// </summary>
        /// <param name="targetDataOwner">UiDataOwner бойца</param>
        protected override void DragAction(UiDataOwner targetDataOwner)
        {
            base.DragAction(targetDataOwner);

            // Если это не предмет, то прерываем
            var myDataOwner = (UiItemDataOwner)this.DataOwner;
            if (myDataOwner == null)
            {
                SoundManager.PlayUiSound(UiSound.DiscardDrag);
                return;
            }

            // GetComponentInParent also checks the hit object itself, so a drop on any child of a
            // card still resolves to that card.
            var playcardDataOwner = (targetDataOwner as UiPlaycardDataOwner) ?? targetDataOwner.gameObject.GetComponentInParent<UiPlaycardDataOwner>();

            // An empty card slot passes the drop on to its "UtilityItem" child owner, if present.
            // Only an owner on the child itself is taken, so the drop is not passed back to the
            // card.
            if (playcardDataOwner != null && playcardDataOwner.PlaycardComponent == null)
            {
                var targetUtilityItemTransform = targetDataOwner.transform.Find("UtilityItem");
                if (targetUtilityItemTransform != null)
                {
                    var utilityItemDataOwner = targetUtilityItemTransform.GetComponent<UiDataOwner>();
                    if (utilityItemDataOwner != null)
                    {
                        this.DragAction(utilityItemDataOwner);
                    }
                }

                return;
            }

            // Reached only when the card holds a fighter, so PlaycardComponent is non-null inside
            // EquipItem.
            if (playcardDataOwner != null)
            {
                EquipItem(playcardDataOwner, myDataOwner);
            }
            else
            {
                SoundManager.PlayUiSound(UiSound.DiscardDrag);
            }
        }

        private void EquipItem(UiPlaycardDataOwner playcardDataOwner, UiItemDataOwner myDataOwner)
        {
            // The slot is always UtilityItem. The item id comes from the ItemComponent on the
            // dragged entity.
            var equipCommand = new EquipItemCommand
            {
                PlaycardItemId = playcardDataOwner.PlaycardComponent.Id,
                ItemId = myDataOwner.Entity.GetComponent<ItemComponent>().Id,
                Slot = ItemSlot.UtilityItem
            };

            // The condition is checked against the dragged item's own game instance, which also
            // executes the command.
            if (equipCommand.GetCondition().CheckFast(myDataOwner.StrategyGameInstance))
            {
                SoundManager.PlayUiSound(UiSound.BattlePrepareItemDrag);
                myDataOwner.StrategyGameInstance.CommandProcessor.Execute(equipCommand);
            }
            else
            {
                SoundManager.PlayUiSound(UiSound.DiscardDrag);
            }
        }

        #endregion Methods
    }
}
