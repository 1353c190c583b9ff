/*
 * Shows or hides its GameObject by whether the owner has a shop lot. isVisible set to false
 * inverts the rule, so the object shows only while no lot is set.
 */
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using UnityEngine;

namespace Assets.Scripts.Game.UI.DataOwner.Components.ShopLots
{
    public class UiShopLotGameObjectDisablerComponent : UiDataOwnerComponent
    {
        [SerializeField]
        private bool isVisible = true;

        public override void OnDataUpdated()
        {
            base.OnDataUpdated();
            UpdateVisibility();
        }

        private void UpdateVisibility()
        {
            // A direct cast, so a non-lot owner throws. A null owner returns early and leaves the
            // current visibility unchanged.
            var dataOwner = (UiShopLotDataOwner)DataOwner;

            if (dataOwner == null)
                return;

            gameObject.SetActiveFast(dataOwner.ShopLot != null ? isVisible : !isVisible);
        }
    }
}
