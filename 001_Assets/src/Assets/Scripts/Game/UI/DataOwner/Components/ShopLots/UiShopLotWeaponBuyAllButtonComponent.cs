using Assets.Scripts.Game.UI.Common;

namespace Assets.Scripts.Game.UI.DataOwner.Components.ShopLots
{
    /// <summary>
    /// Buy-all variant for weapon lots. It buys the whole remaining allowance.
    /// </summary>
    public class UiShopLotWeaponBuyAllButtonComponent : UiShopLotWeaponBuyButtonComponent
    {
		protected override int GetCount()
		{
			return GetLimitCount();
		}

        protected override void SetLocalization()
        {
	        SetText(DataOwner.GameData.LocalizationStrings.BuyAllButtonText());
        }
        public override void OnDataUpdated()
        {
            base.OnDataUpdated();
            if (!gameObject.activeSelf)
                return;
            // Runs after the base update, so while the base leaves the button shown this visibility
            // overrides the base one. The button shows only when more than five can still be bought.
            gameObject.SetActiveFast(GetCount()>5);
        }
    }
}
