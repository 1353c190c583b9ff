/*
 * Base behaviour for shop buy buttons. It paints the background, price, icon and interactability
 * from a UiBuyButtonStyle palette and a UiBuyButtonStatus. Subclasses pick the palette with
 * SetStyle, set the price, and work out a status. They use CheckFast and, when that fails,
 * GetFirstWrongCondition on a purchase command, then call SetStatus, which repaints. Start hooks
 * the click listener and the localized label, and OnClicked here only plays the OK sound;
 * subclasses override it to run the purchase.
 */
using System.Linq;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.UI.Helpers;
using Evrino.MadDogs.Game;
using Evrino.MadDogs.Game.Commands.Strategy;
using Evrino.MadDogs.GameParameters;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.ShopLots
{
    [RequireComponent(typeof(Button))]
    public class UiBuyButtonComponent : UiDataOwnerComponent
    {
        [SerializeField]
        private Text buttonText;

        [SerializeField]
        private Text priceText;

        [SerializeField]
        private Image backImage;

        [SerializeField]
        private Image priceBackImage;

        [SerializeField]
        private Image iconImage;

        /// <summary>
        /// Holds the default struct, with every color fully transparent, until SetStyle runs.
        /// UpdateVisualization paints from it either way.
        /// </summary>
        protected UiBuyButtonStyle Style;

        /// <summary>
        /// Read by OnClicked and UpdateVisualization. Subclasses may assign it directly, but only
        /// SetStatus repaints.
        /// </summary>
        protected UiBuyButtonStatus Status;

        #region private fields

        /// <summary>
        /// Cached in Start. Until then it is null, which is why UpdateVisualization guards every
        /// use.
        /// </summary>
        private Button button;

        #endregion private fields

        #region protected methods

        protected void SetText(string str)
        {
            buttonText.text = str;
        }

        protected void SetPrice(string str)
        {
            priceText.text = str;
        }

        /// <summary>
        /// The count is formatted with int.ToString, so it has no currency symbol or grouping added
        /// here.
        /// </summary>
        protected void SetPrice(int count)
        {
            SetPrice(count.ToString());
        }

        #endregion protected methods

        #region public methods

        /// <summary>
        /// base.Start runs first. Then the click listener is added once and the label text is set
        /// through the virtual SetLocalization, so a subclass can supply its own wording.
        /// </summary>
        public override void Start()
        {
            base.Start();
            button = GetComponent<Button>();
            button.onClick.AddListener(OnClicked);
            SetLocalization();
        }

        protected virtual void SetLocalization()
        {
            SetText(DataOwner.GameData.LocalizationStrings.BuyButtonText());
        }

        protected virtual void OnClicked()
        {
            // Only the Normal status plays the OK sound. Overrides call this first and then handle
            // the purchase or its failure.
            if (Status == UiBuyButtonStatus.Normal)
            {
                SoundManager.PlayUiSound(UiSound.OkButton);
            }
        }

        /// <summary>
        /// Compares the price item's template id with the Money, RealMoney and WeaponParts
        /// templates. RealMoney maps to GoldStyle. Any other id leaves Style as it was: the
        /// previous palette, or the transparent default.
        /// </summary>
        protected void SetStyle(string itemtemplateId)
        {
            var itemTemplates = DataOwner.GameData.Items;

            if (itemtemplateId == itemTemplates.Money.Id)
            {
                SetStyle(UiBuyButtonStyle.MoneyStyle);
            }
            else if (itemtemplateId == itemTemplates.RealMoney.Id)
            {
                SetStyle(UiBuyButtonStyle.GoldStyle);
            }
            else if (itemtemplateId == itemTemplates.WeaponParts.Id)
            {
                SetStyle(UiBuyButtonStyle.RepairPartsStyle);
            }
        }

        /// <summary>
        /// Only the icon sprite changes here. Colors are applied when SetStatus calls
        /// UpdateVisualization, so SetStyle has to come before SetStatus.
        /// </summary>
        protected void SetStyle(UiBuyButtonStyle style)
        {
            Style = style;
            iconImage.sprite = UiResourcesHelper.LoadFlatIcon(Style.IconSprite);
        }

        /// <summary>
        /// This is the only path that repaints, so any change to Style or Status takes effect only
        /// through this call.
        /// </summary>
        protected void SetStatus(UiBuyButtonStatus status)
        {
            Status = status;
            UpdateVisualization();
        }

        private void UpdateVisualization()
        {
            // Change back colors...
            backImage.color = (Status == UiBuyButtonStatus.Disabled) ? Style.DisabledBackColor : Style.BackColor;
            // Only NotEnoughtMoney switches the price to the wrong color and gives the price a
            // visible back. Every other status leaves the price back fully transparent.
            priceText.color = (Status == UiBuyButtonStatus.NotEnoughtMoney) ? Style.PriceWrongColor : Style.PriceColor;
            buttonText.color = Style.TextColor;

            // Change the back of price...
            priceBackImage.color = (Status == UiBuyButtonStatus.NotEnoughtMoney) ? Style.PriceBackColor : new Color(0, 0, 0, 0);

            // Change the icon colors...
            iconImage.color = Style.IconColor;

            // Disable the button...
            if (Status == UiBuyButtonStatus.Disabled)
            {
                // Only the Disabled status blocks clicks. NotEnoughtMoney keeps the button
                // clickable, so a click can still reach the failure handling.
                if (button != null) button.interactable = false;
            }
            else
            {
                if (button != null) button.interactable = true;
            }
        }

        /// <summary>
        /// Runs the full condition check and returns its first result. Subclasses read that
        /// result's CheckMethod name to tell a money shortage from other failures.
        /// </summary>
        protected RequirementCheckResult GetFirstWrongCondition(StrategyCommand cmd)
        {
            return cmd.GetCondition().Check(DataOwner.StrategyGameInstance, true).FirstOrDefault();
        }

        /// <summary>
        /// The quick yes-or-no check. Subclasses call GetFirstWrongCondition only when this returns
        /// false.
        /// </summary>
        protected bool CheckFast(StrategyCommand cmd)
        {
            return cmd.GetCondition().CheckFast(DataOwner.StrategyGameInstance);
        }

        /// <summary>
        /// A free lot shows the button text and hides the price block. A priced lot does the
        /// opposite.
        /// </summary>
        protected void SetFree(bool isFree)
        {
            buttonText.gameObject.SetActive(isFree);
            priceBackImage.gameObject.SetActive(!isFree);
        }

        #endregion public methods
    }

    /// <summary>
    /// The color palette and currency icon for one kind of buy button. The static instances are the
    /// ones SetStyle and subclasses pick from.
    /// </summary>
    public struct UiBuyButtonStyle
    {
        public static UiBuyButtonStyle MoneyStyle = new UiBuyButtonStyle
        {
            BackColor = UiColorHelper.GetColorByHexCode("2ea555"),
            TextColor = Color.black,
            PriceBackColor = UiColorHelper.GetColorByHexCode("0e3119"),
            PriceColor = Color.white,
            PriceWrongColor = Color.red,
            IconColor = Color.white,
            IconSprite = UiFlatIcon.Money,
            DisabledBackColor = Color.gray
        };

        public static UiBuyButtonStyle GoldStyle = new UiBuyButtonStyle
        {
            BackColor = UiColorHelper.GetColorByHexCode("e7b711"),
            TextColor = Color.black,
            PriceBackColor = UiColorHelper.GetColorByHexCode("9c7e15"),
            PriceColor = Color.black,
            PriceWrongColor = Color.red,
            IconColor = Color.black,
            IconSprite = UiFlatIcon.Gold,
            DisabledBackColor = Color.gray
        };

        public static UiBuyButtonStyle RepairPartsStyle = new UiBuyButtonStyle
        {
            BackColor = UiColor.RedButtonBackColor,
            TextColor = Color.black,
            PriceBackColor = Color.black,
            PriceColor = Color.white,
            PriceWrongColor = Color.red,
            IconColor = Color.white,
            IconSprite = UiFlatIcon.WeaponParts,
            DisabledBackColor = Color.gray
        };

        /// <summary>
        /// SetStyle(string) never chooses this palette. It is used only when passed directly to
        /// SetStyle(UiBuyButtonStyle).
        /// </summary>
        public static UiBuyButtonStyle RealMoneyStyle = new UiBuyButtonStyle
        {
            BackColor = Helpers.UiColor.BuyButtonMoneyBackColor,
            TextColor = Color.black,
            PriceBackColor = Helpers.UiColorHelper.GetColorByHexCode("15214c"),
            PriceColor = Color.white,
            PriceWrongColor = Color.red,
            IconColor = Color.white,
            IconSprite = UiFlatIcon.RealMoney,
            DisabledBackColor = Color.gray
        };

        /// <summary>
        /// Both sell palettes match RepairPartsStyle except for the icon sprite: Money here, Gold
        /// below.
        /// </summary>
        public static UiBuyButtonStyle MoneySellStyle = new UiBuyButtonStyle
        {
            BackColor = UiColor.RedButtonBackColor,
            TextColor = Color.black,
            PriceBackColor = Color.black,
            PriceColor = Color.white,
            PriceWrongColor = Color.red,
            IconColor = Color.white,
            IconSprite = UiFlatIcon.Money,
            DisabledBackColor = Color.gray
        };

        public static UiBuyButtonStyle GoldSellStyle = new UiBuyButtonStyle
        {
            BackColor = UiColor.RedButtonBackColor,
            TextColor = Color.black,
            PriceBackColor = Color.black,
            PriceColor = Color.white,
            PriceWrongColor = Color.red,
            IconColor = Color.white,
            IconSprite = UiFlatIcon.Gold,
            DisabledBackColor = Color.gray
        };

        public Color BackColor;
        public Color TextColor;
        public Color PriceBackColor;
        public Color PriceColor;
        public Color PriceWrongColor;
        public Color IconColor;
        /// <summary>
        /// Gray in all six palettes. It replaces BackColor only for the Disabled status.
        /// </summary>
        public Color DisabledBackColor;
        public UiFlatIcon IconSprite;
    }
}
