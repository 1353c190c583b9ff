/*
 * A shop purchase limited to lots whose item is a car.
 */
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Commands.Strategy.Shop
{
	public sealed class PurchaseCarCommand : ShopLotPurchaseCommand
	{
		protected override ItemType? GetLotItemType()
		{
			return ItemType.Car;
		}
	}
}
