/*
 * Lists icon choices: money, gold, real money and weapon parts, some with colour variants.
 */
namespace Assets.Scripts.Game.UI.Helpers
{
    public enum UiFlatIcon
    {
        None,
        Money,
        MoneyColor,
        Gold,
        GoldColor,
        RealMoney,
        WeaponParts,
        WeaponPartsColor
    }
}
