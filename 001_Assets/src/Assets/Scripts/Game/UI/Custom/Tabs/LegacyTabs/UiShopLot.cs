/*
 * Extends the listed item view for shop lots: after the base view fills in the item, it writes the
 * lot's price and remaining purchase count into two labels.
 */
using Assets.Scripts.Game.UI.Common.Labels;
using Assets.Scripts.Game.UI.Items;

using UnityEngine;

namespace Assets.Scripts.Game.UI.Custom.Tabs.LegacyTabs
{
    public class UiShopLot : UiListedItem
    {
        [SerializeField]
        private UiIconLabel priceLabel;
        [SerializeField]
        private UiLabel countLabel;

        protected override void OnDataUpdated()
        {
            base.OnDataUpdated();

            var data = (UiShopLegacyLotData) Data;

            priceLabel.Text = data.Price.ToString();
            countLabel.Text = data.LimitCount.ToString();
        }
    }
}
