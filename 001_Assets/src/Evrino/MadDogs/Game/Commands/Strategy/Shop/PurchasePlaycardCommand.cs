/*
 * A shop purchase limited to lots whose item is a playcard.
 */
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Commands.Strategy.Shop
{
	public sealed class PurchasePlaycardCommand : ShopLotPurchaseCommand
	{
		protected override ItemType? GetLotItemType()
		{
			return ItemType.Playcard;
		}
	}
}
