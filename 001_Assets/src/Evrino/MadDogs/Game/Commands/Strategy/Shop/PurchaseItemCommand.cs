/*
 * A shop purchase with no item type restriction.
 */
namespace Evrino.MadDogs.Game.Commands.Strategy.Shop
{
	public sealed class PurchaseItemCommand : ShopLotPurchaseCommand
	{
	}
}
