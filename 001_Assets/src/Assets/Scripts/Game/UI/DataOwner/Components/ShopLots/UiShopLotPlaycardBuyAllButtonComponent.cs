/*
 * A playcard buy button whose count is the whole remaining limit, labelled with the buy-all
 * localized text.
 */
using Assets.Scripts.Game.UI.Common;

namespace Assets.Scripts.Game.UI.DataOwner.Components.ShopLots
{
    public class UiShopLotPlaycardBuyAllButtonComponent : UiShopLotPlaycardBuyButtonComponent
    {
		protected override int GetCount()
		{
			return GetLimitCount();
		}

        protected override void SetLocalization()
        {
	        SetText(DataOwner.GameData.LocalizationStrings.BuyAllButtonText());
        }
    }
}
