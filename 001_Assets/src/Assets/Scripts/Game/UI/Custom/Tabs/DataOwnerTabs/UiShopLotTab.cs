/*
 * Wraps a ShopLot as UI data and defines a tab that hands that lot to its UiShopLotDataOwner,
 * showing a selection marker while selected.
 */
namespace Assets.Scripts.Game.UI.Custom.Tabs.DataOwnerTabs
{
    using Assets.Scripts.Game.UI.Common;
    using Assets.Scripts.Game.UI.Common.Tabs;
    using Assets.Scripts.Game.UI.DataOwner.Owners;
    using Assets.Scripts.Game.UI.Items;

    using Evrino.MadDogs.GameParameters;

    using UnityEngine;

    public class UiShopLotData : UiData
    {
        public ShopLot ShopLot;
    }

    public sealed class UiShopLotTab : UiTab
    {
        [SerializeField]
        public UiShopLotDataOwner DataOwner;

        [SerializeField]
        private GameObject selectionGameObject;

        public UiShopLotData ShopLotData
        {
            get { return (UiShopLotData)this.Data; }
        }

        protected override void OnSelectionChanged()
        {
            base.OnSelectionChanged();
            
            this.selectionGameObject.SetActive(IsSelected);
        }

        protected override void OnDataUpdated()
        {
            // Null data clears the owner's lot, so it keeps none from earlier data.
            if (this.Data == null)
            {
                this.DataOwner.ShopLot = null;
                return;
            }

            // ShopLotData casts Data, so data of any other type throws an InvalidCastException
            // here.
            this.DataOwner.ShopLot = ShopLotData.ShopLot;
        }
    }
}
