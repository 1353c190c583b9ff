/*
 * Dialog for scrapping one weapon, either plainly or carefully for a price. SetItem is meant to
 * run after Initialize. It shows the card only for items whose template is a weapon, fills the
 * price and yield texts, builds two ScrapWeaponCommand instances and rewires both action buttons
 * to them. Running either command or pressing the background destroys the canvas. Below the unlock
 * level, the paid button is recolored and opens an explanatory popup instead of scrapping.
 */
using System.Linq;
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.UI.Common.Canvas;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Game.UI.Helpers;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Evrino.MadDogs.Game.Commands.Strategy.Items;
using Evrino.MadDogs.Game.Helpers;
using Evrino.MadDogs.GameParameters;
using Evrino.MadDogs.Artemis;
using Assets.Scripts.Game.UI.Common;
using Evrino.MadDogs.Game.Components.Strategy;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.Sound.Players;
using Assets.Scripts.Game.UI.DataOwner;
using Assets.Scripts.Game.UI.DataOwner.Components.ShopLots;

namespace Game.UI.Canvases
{
    /// <summary>
    /// Скрапить оружие UI.
    /// </summary>
#pragma warning disable 618
    [UiResource("WeaponDisassemble/UiWeaponDisassemble")]
    [UiTopPanelIgnore]
    [UiBackButtonDisabled]
    public class UiWeaponDisassemble : UiCanvas
    {
        [SerializeField]
        private UiWeaponDataOwner weaponCard;

        [SerializeField]
        private Button defaultCancelBackGroundButton;

        [SerializeField]
        private Button SimpleDisassembleButton;

        [SerializeField]
        private Button PaidDisassembleButton;

        [SerializeField]
        private Text paidPriceText;

        [SerializeField]
        private Text ScrapItemsFreeText;

        [SerializeField]
        private Text ScrapItemsPaidText;

        [SerializeField]
        private Color PaidButtonWithLowLevel;

        [SerializeField]
        private GameObject PaidPopUp;

        [SerializeField]
        private Text PaidPopUpText;

        [SerializeField]
        private Button PaidPopUpClose;

        #region UI implementation

        /// <summary>
        /// Initializes the canvas.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // Listeners are cleared before adding, so the background button holds only this
            // handler.
            defaultCancelBackGroundButton.onClick.RemoveAllListeners();
            defaultCancelBackGroundButton.onClick.AddListener(this.BackGroundCancelPressed);
            PaidPopUpClose.onClick.AddListener(ClosePopUp);
            // Starts with the level popup and its close button hidden.
            ClosePopUp();
        }

        #endregion

        /// <summary>
        /// Set the specified data owner and entity.
        /// </summary>
        /// <param name="dataOwner">Data owner.</param>
        /// <param name="entity">Entity.</param>
        public void SetItem(UiDataOwner dataOwner, Entity entity)
        {
            // The card is hidden first. For a non-weapon template the method returns before any
            // text or button is touched, so the card stays hidden.
            weaponCard.gameObject.Disable();

            ItemComponent itemComponent = entity.GetComponent<ItemComponent>();
            ItemTemplate itemTemplate = GameData.GetItemTemplate(itemComponent.TemplateId);

            if (itemTemplate.Type != ItemType.Weapon)
            {
                return;
            }

            weaponCard.gameObject.Enable();

            weaponCard.Entity = entity;

            // Shows the first quantity of the careful-scrap cost as an absolute value, e.g. -50 is
            // shown as "50". An empty cost map gives 0.
            paidPriceText.text = Mathf.Abs(dataOwner.GameData.WeaponModificationsSettings.CarefulWeaponScrappingCost.ToItems().Values.FirstOrDefault()).ToString();

            // The owner must be a UiItemDataOwner; any other type throws InvalidCastException.
            int weaponItemId = ((UiItemDataOwner)dataOwner).ItemComponent.Id;
            var items = dataOwner.GameWorld.Strategy.Items.GetWeaponScrapItems(weaponItemId);

            // Both yield texts take the first quantity from the scrap items returned for this
            // weapon, as an absolute value.
            this.ScrapItemsFreeText.text = Mathf.Abs(items.Values.FirstOrDefault()).ToString();
            this.ScrapItemsPaidText.text = Mathf.Abs(items.Values.FirstOrDefault()).ToString();

            // Both commands are built once here and captured by the button handlers below.
            var disassemble = new ScrapWeaponCommand() { WeaponItemId = weaponItemId, Careful = false };
            var careful = new ScrapWeaponCommand() { WeaponItemId = weaponItemId, Careful = true };


            // status becomes NotEnoughtMoney only when the careful check fails and its first
            // failed check method is "CouldPurchaseCarefulWeaponScrap". Other failures are only
            // logged and leave status Ok.
            UiBuyButtonStatus status = UiBuyButtonStatus.Ok;

            if (careful.GetCondition().CheckFast(dataOwner.StrategyGameInstance))
            {
            }
            else
            {
                if (careful.GetCondition().Check(dataOwner.StrategyGameInstance, true).First().CheckMethod.Name == "CouldPurchaseCarefulWeaponScrap")
                {
                    status = UiBuyButtonStatus.NotEnoughtMoney;
                }
                else
                {
                    Debug.LogWarning("Something WRONG  " + careful.GetCondition().Check(dataOwner.StrategyGameInstance, true).FirstOrDefault());
                }
            }

            // Clearing before adding keeps repeated SetItem calls from stacking handlers for
            // earlier weapons.
            SimpleDisassembleButton.onClick.RemoveAllListeners();
            PaidDisassembleButton.onClick.RemoveAllListeners();

            SimpleDisassembleButton.onClick.AddListener(() =>
            {
                SoundManager.PlayUiSound(UiSound.WeaponDisassembleButton);
                dataOwner.StrategyGameInstance.CommandProcessor.Execute(disassemble);
                ExitToArmory();
            });

            // A red price marks the careful option as unaffordable.
            this.paidPriceText.color = status != UiBuyButtonStatus.Ok ? Color.red : Color.black;


            // Below the unlock level, the button keeps its low-level color in every state, the
            // price text is reset to black, and pressing it only opens the popup.
            if (dataOwner.GameData.WeaponModificationsSettings.WeaponModificationUnlockLevel > dataOwner.StrategyGameInstance.ProfileInfo.Level)
            {
                var color = this.PaidDisassembleButton.colors;
                color.normalColor = PaidButtonWithLowLevel;
                color.pressedColor = PaidButtonWithLowLevel;
                color.highlightedColor = PaidButtonWithLowLevel;

                this.PaidDisassembleButton.colors = color;
                this.paidPriceText.color = Color.black;
                this.PaidDisassembleButton.onClick.AddListener(ShowPopUp);
            }
            else
            {
                // The handler reads status as captured when SetItem ran; the condition is not
                // checked again at click time.
                PaidDisassembleButton.onClick.AddListener(() =>
                {
                    if (status == UiBuyButtonStatus.NotEnoughtMoney)
                    {
                        ItemWithQuantity neededCurrency = dataOwner.GameData.WeaponModificationsSettings.CarefulWeaponScrappingCost;
                        // The popup receives the raw first quantity of the cost, not the absolute
                        // value shown on the button.
                        dataOwner.UiManager.PopUpHelper.NotEnoughtMoney(neededCurrency.Item.Id,
neededCurrency.ToItems().Values.FirstOrDefault(),
UiSound.ShopBuyItemFail);
                    }
                    else
                    {
                        SoundManager.PlayUiSound(UiSound.WeaponDisassembleButton);
                        dataOwner.StrategyGameInstance.CommandProcessor.Execute(careful);
                        ExitToArmory();
                    }
                });
            }


            // The popup text is set in both branches and names the unlock level.
            this.PaidPopUpText.text = this.StrategyGameInstance.GameData.LocalizationStrings.WeaponDisassemblePaidPopUp(dataOwner.GameData.WeaponModificationsSettings.WeaponModificationUnlockLevel.ToString());
        }

        /// <summary>
        /// вызывается по нажатию кнопки 'Разобрать за золото'
        /// Показывает окно PopUp.
        /// </summary>
        private void ShowPopUp()
        {
            // The popup and its close button are always shown together.
            this.PaidPopUp.Enable();
            this.PaidPopUpClose.gameObject.Enable();
        }

        /// <summary>
        /// Закрывает окно PopUp если оно открыто;
        /// вызывается кнопкой PaidPopUpClose.
        /// </summary>
        private void ClosePopUp()
        {
            // The popup and its close button are always hidden together.
            this.PaidPopUp.Disable();
            this.PaidPopUpClose.gameObject.Disable();
        }

        /// <summary>
        /// вызывается по нажатию кнопок SimpleDisassembleButton и PaidDisassembleButton.
        /// 
        /// вызывает Destroy().
        /// </summary>
        private void ExitToArmory()
        {
            // Removing the canvas is the only step after a scrap command is executed.
            this.Destroy();
        }

        /// <summary>
        /// вызывается по нажатию defaultCancelBackGroundButton;
        /// вызывает Destroy().
        /// </summary>
        private void BackGroundCancelPressed()
        {
            // A background press closes the dialog without executing either command.
            this.Destroy();
        }
    }
}
