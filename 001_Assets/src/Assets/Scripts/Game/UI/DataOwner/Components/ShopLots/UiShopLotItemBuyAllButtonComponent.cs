/*
 * Buy-all variant of the item buy button. It requests as many units as GetLimitCount returns and
 * labels itself with the buy-all text.
 */
namespace Assets.Scripts.Game.UI.DataOwner.Components.ShopLots
{
    public class UiShopLotItemBuyAllButtonComponent : UiShopLotItemBuyButtonComponent
    {
        #region private methods

        protected override int GetCount()
        {
            return GetLimitCount();
        }

        protected override void SetLocalization()
        {
            SetText(DataOwner.GameData.LocalizationStrings.BuyAllButtonText());
        }

        #endregion private methods
    }
}
