/*
 * Shop lot view over UiShopLegacyLotData. SetData stores the lot and refreshes the icon, price and
 * buy button. A buy click raises OnBuyClicked with the lot id and a quantity of 1.
 */
using System;

using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Custom.Tabs;
using Assets.Scripts.Game.UI.Helpers;
using UnityEngine;
using UnityEngine.UI;

using Button = UnityEngine.UI.Button;

namespace Assets.Scripts.Game.UI.Items {
    public class UiShopLotItem : MonoBehaviour, IUiDataAccepter {
        [SerializeField] private Image iconImage;
        [SerializeField] private Button buyButton;
        [SerializeField] private Text priceText;

        /// <summary>
        /// Casts on every read, so it throws InvalidCastException when Data holds any other IUiData
        /// type.
        /// </summary>
        public UiShopLegacyLotData ShopLegacyLotData {
            get { return (UiShopLegacyLotData)Data; }
        }

        public IUiData Data { get; private set; }

        public Action<Int32, Int32> OnBuyClicked;

        public void SetData(IUiData data) {
            Data = data;
            OnDataUpdated();
        }

        /// <summary>
        /// Expects non-null lot data whose ItemData.Icon is the key passed to
        /// UiResourcesHelper.Load.
        /// </summary>
        protected virtual void OnDataUpdated() {
            iconImage.sprite = UiResourcesHelper.Load<Sprite>(ShopLegacyLotData.ItemData.Icon);

            priceText.text = ShopLegacyLotData.Price.ToString();

            // A LimitCount of 0 hides the buy button; any other value, negative included, shows
            // it.
            buyButton.gameObject.SetActiveFast(ShopLegacyLotData.LimitCount != 0);
        }

        public virtual void Start() {
            buyButton.onClick.AddListener(OnBuyHandler);
        }

        private void OnBuyHandler() {
            // OnBuyClicked must be assigned before a click, because invoking it with no subscriber
            // throws NullReferenceException.
            OnBuyClicked(ShopLegacyLotData.ShopLotId, 1);
        }
    }
}
