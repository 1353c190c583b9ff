/*
 * Buy button that shows one pooled price entry for each item in its price map, picks the button
 * color from the currencies present, and checks the player's stock of each item. A click reaches
 * OnClick only when every price is covered; otherwise a not-enough-money popup names the first
 * missing item. Prices are rebuilt when the map, the status or interactability changes.
 */
namespace Assets.Scripts.Game.UI.Common.Buttons.BuyButton
{
    using System.Collections.Generic;
    using System.Linq;
    using Assets.Scripts.Game.Attributes;
    using Assets.Scripts.Game.Sound;
    using Assets.Scripts.Game.UI.Common.Buttons.Styles;
    using Assets.Scripts.Game.UI.DataOwner.Components.ShopLots;
    using Evrino.MadDogs.Artemis;
    using Evrino.MadDogs.Game.Helpers.Strategy;
    using Evrino.MadDogs.GameParameters;
    using UnityEngine;
    using UnityEngine.UI;

    [RequireComponent(typeof(Button))]
    [UiResource("Components/BuyButton")]
    public class UiBuyButtonComponent : UiButtonComponent
    {
        [SerializeField]
        private UiButtonPriceComponent priceComponent;

        private UiPool<UiButtonPriceComponent> pricePool;

        private bool isEnoughMoney;

        /// <summary>
        /// Keys are item template ids and values are quantities; the sign is ignored by Mathf.Abs,
        /// so a negative cost is shown and checked as positive.
        /// </summary>
        private Dictionary<string, int> priceItems = new Dictionary<string, int>();

        public void SetPrice(Dictionary<string, int> items)
        {
            // Keeps the caller's dictionary by reference, so a later SetPrice(ItemWithQuantity) or
            // RemovePrice also clears the caller's dictionary.
            this.priceItems = items;

            this.UpdatePrice();
        }

        public void SetPrice(ItemWithQuantity cost)
        {
            this.priceItems.Clear();
            this.priceItems.Add(cost.Item.Id, cost.Quantity);

            this.UpdatePrice();
        }

        public void RemovePrice()
        {
            this.priceItems.Clear();

            this.UpdatePrice();
        }

        protected override void OnInteractableUpdated()
        {
            base.OnInteractableUpdated();
            this.UpdatePrice();
        }

        public virtual void UpdatePrice()
        {
            if (this.pricePool == null)
            {
                this.pricePool = new UiPool<UiButtonPriceComponent>(this.priceComponent, false);
            }

            // Priority is RealMoney, then Money, then WeaponParts: {Money:100, WeaponParts:5}
            // gives Green. With none of these keys, the current ButtonStyle is kept.
            if (this.priceItems.Any(p => p.Key == "RealMoney"))
            {
                this.SetStyle(UiButtonStyleEnum.Yellow);
            }
            else if (this.priceItems.Any(p => p.Key == "Money"))
            {
                this.SetStyle(UiButtonStyleEnum.Green);
            }
            else if (this.priceItems.Any(p => p.Key == "WeaponParts"))
            {
                this.SetStyle(UiButtonStyleEnum.Red);
            }

            // The pool is reset before reuse, and the flag starts true so that any missing item
            // clears it; an empty map shows no entries and counts as enough.
            this.pricePool.Reset();
            this.isEnoughMoney = true;
            foreach (var pair in this.priceItems)
            {
                var priceValue = this.pricePool.GetNextElement();
                priceValue.Text = Mathf.Abs(pair.Value).ToString();
                priceValue.SetStyle(UiPriceComponentStyle.GetStyle(this.ButtonStyle, pair.Key));

                var enough = this.ItemsIsEnough(pair.Key, pair.Value);

                // Needing 100 Money while holding 80 gives NotEnoughtMoney, and a non-interactable
                // button gives Disabled whatever the stock.
                var itemStatus = !this.Interactable ? UiBuyButtonStatus.Disabled : (enough ? UiBuyButtonStatus.Ok : UiBuyButtonStatus.NotEnoughtMoney);
                priceValue.SetStatus(itemStatus);

                if (!enough)
                {
                    this.isEnoughMoney = false;
                }
            }
        }

        protected override void OnButtonClicked()
        {
            if (this.isEnoughMoney)
            {
                base.OnButtonClicked();
            }
            else
            {
                // Stock is checked again at click time. If every item is now covered, the default
                // pair has a null Key and the click goes through.
                var min = this.priceItems.FirstOrDefault(pair => !this.ItemsIsEnough(pair.Key, pair.Value));
                if (min.Key == null)
                {
                    base.OnButtonClicked();
                    return;
                }

                UiCanvas.UiManager.PopUpHelper.NotEnoughtMoney(min.Key, min.Value, UiSound.ShopBuyItemFail);
            }
        }

        private bool ItemsIsEnough(string itemTemplateId, int needCount)
        {
            ItemsHelper itemShelper = UiCanvas.StrategyGameInstance.GameWorld.Strategy.Items;

            int itemCount = itemShelper.GetQuantity(itemTemplateId);

            // Compares against the absolute amount, so a cost of -50 still needs at least 50
            // items.
            return itemCount >= Mathf.Abs(needCount);
        }

        /// <summary>
        /// Changing the status also refreshes the price entries.
        /// </summary>
        public override void SetStatus(UiBuyButtonStatus newStatus)
        {
            base.SetStatus(newStatus);
            this.UpdatePrice();
        }
    }
}
