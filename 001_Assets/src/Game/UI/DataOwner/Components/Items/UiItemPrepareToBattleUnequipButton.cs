/*
 * Removes the Utility item from a playcard on the pre-battle screen, either from its Button's
 * click or through RemoveItem. It finds the playcard data owner through a
 * UiPlaycardUtilityItemTransmitterComponent, first on the data owner's own object and otherwise on
 * a child named UtilityItem. It then runs the unequip command, aliased here as Application, for
 * the Utility slot when its condition passes.
 */
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.UI.DataOwner;
using Assets.Scripts.Game.UI.DataOwner.Components.Playcards.WeaponManagement;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Evrino.MadDogs.GameParameters;
using UnityEngine;
using UnityEngine.UI;
using Application = Evrino.MadDogs.Game.Commands.Strategy.Playcards.UnequipItemCommand;

namespace Game.UI.DataOwner.Components.Items
{
    

    public class UiItemPrepareToBattleUnequipButton : UiDataOwnerComponent
    {
        
        public override void Start()
        {
            base.Start();
            GetComponent<Button>().onClick.AddListener(OnButtonClicked);
        }

        /// <summary>
        /// Lets other code trigger the same path as a click.
        /// </summary>
        public void RemoveItem()
        {
            OnButtonClicked();
        }

        private void OnButtonClicked()
        {
            //set Utility
            var dataOwnerTemp = (UiItemDataOwner)DataOwner;
            var uiItemDataOwner = dataOwnerTemp;
            var uiPlaycardDataOwner = dataOwnerTemp as UiPlaycardDataOwner;

            var needToRecieveRealPlaycardDataOwner = false;
            UiPlaycardDataOwner playcardDataOwnerReal = null;

            // The transmitter on the owner's own object is tried only when the owner is not a
            // playcard owner; a playcard owner, or a null PlaycardDataOwner on that transmitter,
            // falls back to the UtilityItem child.
            if (uiItemDataOwner != null && uiPlaycardDataOwner == null)
            {
                   playcardDataOwnerReal = dataOwnerTemp.gameObject.GetComponent<UiPlaycardUtilityItemTransmitterComponent>()
                    .PlaycardDataOwner;

                if (playcardDataOwnerReal == null) needToRecieveRealPlaycardDataOwner = true;
            }
            else
            {
                needToRecieveRealPlaycardDataOwner = true;
            }

            if (needToRecieveRealPlaycardDataOwner)
            {
                var utilityGameObject = transform.Find("UtilityItem");
                playcardDataOwnerReal =
                    utilityGameObject.GetComponent<UiItemDataOwner>().gameObject.GetComponent
                    <UiPlaycardUtilityItemTransmitterComponent>().PlaycardDataOwner;

                UnEquipItem(playcardDataOwnerReal.PlaycardComponent.Id);
            }

            // After the fallback, UnEquipItem is reached both above and here; each call checks the
            // command's condition on its own.
            if (playcardDataOwnerReal != null) UnEquipItem(playcardDataOwnerReal.PlaycardComponent.Id);
        }

        private void UnEquipItem(int playcardId)
        {
            Application unequipItemCommand = new Application
            {
                PlaycardItemId = playcardId,
                Slot = ItemSlot.Utility
            };

            // A failed condition does nothing and logs nothing.
            if (unequipItemCommand.GetCondition().CheckFast(DataOwner.StrategyGameInstance))
            {
                SoundManager.PlayUiSound(UiSound.WeaponManagementEquipItem);
                DataOwner.StrategyGameInstance.CommandProcessor.Execute(unequipItemCommand);
            }
        }
    }
}
