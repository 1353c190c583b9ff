/*
 * Buy button states with three distinct values: Ok and IsAvaible equal Normal, NotEnoughMoney
 * equals NotEnoughtMoney, and IsNotAvaible and MaximumAmount equal Disabled.
 */
namespace Assets.Scripts.Game.UI.DataOwner.Components.ShopLots
{
    public enum UiBuyButtonStatus
    {
        Normal,
        Ok = Normal,
        IsAvaible = Normal,
        NotEnoughtMoney,
        NotEnoughMoney = NotEnoughtMoney,
        Disabled,
        IsNotAvaible = Disabled,
        MaximumAmount = Disabled
    }
}
