/*
 * Shows a popup for a missing currency: the player lacks an amount of money, gold or weapon parts.
 * The popup reports the shortfall and offers a route to where more can be got. `Initialize` wires
 * both buttons, and `SetPrice` must run before the bank button is pressed because it fills in
 * `moneyType`. The bank button sends weapon parts to the weapon store and every other currency to
 * the bank screen, with the currency preset. Cancel just destroys the popup.
 */
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Buttons.BuyButton;
using Assets.Scripts.Game.UI.Common.Canvas;
using Assets.Scripts.Game.UI.Custom.Tabs;
using Assets.Scripts.Game.UI.Helpers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Canvases
{
    [UiResource("NotEnoughMoney/UiNotEnoughMoney")]
    [UiTopPanelIgnore]
    [UiBackButtonDisabled]
    public class UiNotEnoughMoney : UiCanvas
    {
        [SerializeField]
        private UiButtonComponent bankButton;

        [SerializeField]
        private Button cancelButton;

        [SerializeField]
        private Text countText;

        [SerializeField]
        private Image icon;

        private UiTabIconType moneyType;

        public override void Initialize()
        {
            base.Initialize();

			bankButton.OnClick.AddListener(OnBankButtonClicked);
            cancelButton.onClick.AddListener(OnCancelButtonClicked);
        }

        /// <summary>
        /// Derives the shortfall as the absolute cost minus the quantity held, then picks the icon
        /// and the target currency by item id. Example: realCost -150 with 100 held shows 50.
        /// </summary>
        public void SetPrice(string itemId, int realCost)
        {
            int result = Mathf.Abs(realCost) - GameWorld.Strategy.Items.GetQuantity(itemId);
            countText.text = result.ToString();
            if (itemId == "Money")
            {
                moneyType = UiTabIconType.Money;

                icon.sprite = UiResourcesHelper.LoadFlatIcon(UiFlatIcon.MoneyColor);

            }
            else if (itemId == "RealMoney")
            {
                moneyType = UiTabIconType.Gold;
                icon.sprite = UiResourcesHelper.LoadFlatIcon(UiFlatIcon.GoldColor);
            }
            else if (itemId == "WeaponParts")
            {
                moneyType = UiTabIconType.Weapons;
                icon.sprite = UiResourcesHelper.LoadFlatIcon(UiFlatIcon.WeaponPartsColor);
                // Only the weapon-parts case relabels the bank button, since its click goes to the
                // weapon store instead of the bank.
                bankButton.Text = GameData.LocalizationStrings.WeaponManagmentPageToWeaponShop();
            }
            else
            {
                // Any other item id throws, after `countText` has already been written.
                throw new System.ArgumentOutOfRangeException("cant find flat icon for item with templateId + " + itemId);
            }
        }

        private void OnCancelButtonClicked()
        {
            Sound.SoundManager.PlayUiSound(Sound.UiSound.CancelButton);
            Destroy();
        }

        private void OnBankButtonClicked()
        {
            Sound.SoundManager.PlayUiSound(Sound.UiSound.OkButton);
            // Weapon parts leave through this early return without reaching the `Destroy` below.
            if (moneyType == UiTabIconType.Weapons)
            {
                UiManager.UiScreenManager.RedirectTo(UiScreen.UiWeaponStore);
                return;
            }

            // The static bank currency is set before both the in-place refresh and the redirect,
            // so either path sees it.
            UiBank.Currency = moneyType;

            // If the bank is already the current screen, it is refreshed in place rather than
            // redirected to again.
            if (UiManager.UiScreenManager.CurrentScreen == UiScreen.UiBank)
            {
                UiManager.UiCanvasManager.FindCanvas<UiBank>().UpdateBank();
            }
            else
            {
                UiManager.UiScreenManager.RedirectTo(UiScreen.UiBank);
            }

            Destroy();
        }
    }
}
