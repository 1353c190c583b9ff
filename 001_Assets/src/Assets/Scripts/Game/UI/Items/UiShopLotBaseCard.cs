/*
 * Shop lot view that, after the base class sets the icon, price and buy button, also passes the
 * lot's ItemData to an embedded UiBaseItem.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Game.UI.Items
{
    public class UiShopLotBaseCard : UiShopLotItem
    {

        [SerializeField]
        private UiBaseItem item;

        public UnityAction OnInfoClicked;

        protected override void OnDataUpdated()
        {
            base.OnDataUpdated();
            item.SetData(ShopLegacyLotData.ItemData);
        }
    }
}
