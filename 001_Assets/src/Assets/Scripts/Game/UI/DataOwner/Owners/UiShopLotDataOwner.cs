/*
 * Holds a shop lot definition for UI subscribers and notifies them whenever it is replaced.
 */
using Evrino.MadDogs.GameParameters;

namespace Assets.Scripts.Game.UI.DataOwner.Owners {
    public class UiShopLotDataOwner : UiDataOwner {
        private ShopLot shopLot;

        public ShopLot ShopLot {
            get { return shopLot; }
            set {
                shopLot = value;
                OnDataUpdated();
            }
        }
    }
}
