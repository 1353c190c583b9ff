/*
 * Shows the modifications installed on the weapon in the static WeaponEntity as a row of pooled
 * slots, and lets the player remove them. FillModifications reads the weapon, so WeaponEntity must
 * be set before Initialize; UiModificationLearn reads the same field. Each filled slot's button
 * opens a confirm popup with two choices: a priced button that removes with Destroy false, and a
 * text button that removes with Destroy true. Install and remove events refill the slots, so the
 * row follows the command results rather than the button clicks.
 */
using System.Linq;
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.UI.Canvases;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Buttons.BuyButton;
using Assets.Scripts.Game.UI.Common.Canvas;
using Assets.Scripts.Game.UI.DataOwner.Components.ShopLots;
using Assets.Scripts.Game.UI.Items;
using Evrino.MadDogs.Artemis;
using Evrino.MadDogs.Game.Commands.Strategy.Items;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.GameParameters;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Canvases
{
    [UiResource("PlaycardInfo/UiModification")]
    [UiBackButtonDisabled]
    [UiTopPanelDisabled]
    public class UiModification : UiCanvas
    {
        [SerializeField]
        private UiWeaponModification uiWeaponModification;

        [SerializeField]
        private Button closeButton;

        /// <summary>
        /// Slot views are reused on every refill, so per-slot state such as button listeners must
        /// be reset whenever a slot is handed out.
        /// </summary>
        private UiPool<UiWeaponModification> itemsPool;
        /// <summary>
        /// Static, so the modification popups opened from here find the same weapon without it
        /// being passed to them.
        /// </summary>
        public static Entity WeaponEntity;

        public UiModification()
        {
        }

        public override void Initialize()
        {
            base.Initialize();
            itemsPool = new UiPool<UiWeaponModification>(uiWeaponModification);
            FillModifications();
            closeButton.onClick.AddListener(Close);
        }

        private void FillModifications()
        {
            itemsPool.Reset();

            foreach (var modificationTemplateId in GetWeapon().WeaponModificationTemplateIds)
            {
                var uiWeaponModification = itemsPool.GetNextElement();

                uiWeaponModification.ItemDataOwner.ItemTemplate = GameData.GetItemTemplate(modificationTemplateId);

                uiWeaponModification.ForgoButtonComponent.gameObject.Enable();
                // Pooled slots keep their listeners between refills; without this each refill
                // would add one more handler and a single click would run RemoveModification
                // several times.
                uiWeaponModification.ForgoButtonComponent.OnClick.RemoveAllListeners();
                uiWeaponModification.ForgoButtonComponent.OnClick
                    .AddListener(() => RemoveModification(modificationTemplateId));
            }

            // Pads with empty slots up to five, so two installed modifications give three empty
            // slots; with five or more installed no padding is added.
            while (itemsPool.ActiveElementsCount < 5)
            {
                var uiWeaponModification = itemsPool.GetNextElement();
                // Clearing the entity and hiding the button makes a reused slot look empty even if
                // it held a modification in an earlier fill.
                uiWeaponModification.ItemDataOwner.Entity = null;
                uiWeaponModification.ForgoButtonComponent.gameObject.Disable();
            }
        }

        private void RemoveModification(string id)
        {
            SoundManager.PlayUiSound(UiSound.ModificationsRemoveButton);

            var cmd = new RemoveWeaponModificationCommand
            {
                WeaponItemId = GetWeaponId(),
                WeaponModificationTemplateId = id,
                Destroy = false
            };
            // Status only becomes NotEnoughtMoney when the fast check fails and the first failing
            // check is the removal-purchase check; any other failure leaves it Ok.
            var status = UiBuyButtonStatus.Ok;
            if (!cmd.GetCondition().CheckFast(StrategyGameInstance))
            {
                if (cmd.GetCondition().Check(StrategyGameInstance, true).First().CheckMethod.Name ==
                    "CouldPurchaseWeaponModificationRemoval")
                    status = UiBuyButtonStatus.NotEnoughtMoney;
            }

            // Returns without opening a popup if a UiConfirm is already shown, so repeated clicks
            // cannot stack confirm windows.
            var previousCanvas = UiCanvasManager.FindCanvas<UiConfirm>();
            if (previousCanvas != null)
                return;
            var confirmWindow = UiManager.UiCanvasManager.GetOrCreatePopup<UiConfirm>();
            confirmWindow.Title = StrategyGameInstance.GameData.LocalizationStrings.ModificationDeletePopUpTitle();
            confirmWindow.Message = StrategyGameInstance.GameData.LocalizationStrings
                .ModificationDeletePopUpDescription();
            confirmWindow.AddBuyButton(UiButtonStyleEnum.Green, status,
                GameData.WeaponModificationsSettings.RemovalCost.ToItems(),
                StrategyGameInstance.GameData.LocalizationStrings.ModificationDeletePopUpSaveButton(),
                () => RemoveModificationAction(id, false));
            confirmWindow.AddTextButton(UiButtonStyleEnum.Red,
                StrategyGameInstance.GameData.LocalizationStrings.ModificationDeletePopUpDeleteButton(),
                () => RemoveModificationAction(id, true), UiSound.ModificationsRemoveButton);
        }

        /// <summary>
        /// Builds a fresh command and checks it again, because state can change while the popup is
        /// open; if the check fails nothing runs and no sound plays.
        /// </summary>
        private void RemoveModificationAction(string id, bool destroy)
        {
            var cmd = new RemoveWeaponModificationCommand
            {
                WeaponItemId = GetWeaponId(),
                WeaponModificationTemplateId = id,
                Destroy = destroy
            };
            if (cmd.GetCondition().CheckFast(StrategyGameInstance))
            {
                SoundManager.PlayUiSound(UiSound.ShopBuyItemSuccesfull);
                StrategyGameInstance.CommandProcessor.Execute(cmd);
            }
        }

        public override void OnEvent (IEvent eventObject)
        {
            base.OnEvent (eventObject);

            // Any other event type leaves the slots as they are.
            if (eventObject is WeaponModificationInstalledEvent
               || eventObject is WeaponModificationRemovedEvent)
                FillModifications();
        }

        public void OnAddButtonPressed()
        {
            SoundManager.PlayUiSound(UiSound.ModificationAddButton);
            UiCanvasManager.GetOrCreatePopup<UiModificationLearn>();
        }

        /// <summary>
        /// Both lookups go through WeaponEntity, so they depend on it being set when they are
        /// called.
        /// </summary>
        public int GetWeaponId()
        {
            return GameWorld.Strategy.Items.GetItem(WeaponEntity).Id;
        }

        public WeaponComponent GetWeapon()
        {
            return GameWorld.Strategy.Items.GetWeapon(WeaponEntity);
        }

        private void Close()
        {
            SoundManager.PlayUiSound(UiSound.CloseButtonClick);
            Destroy();
        }
    }
}
