/*
 * Tracks shop state: free and purchased item quantities, both created empty; the last free utility
 * item with its update time; and when the current purchase period began.
 */
using System.Collections.Generic;
using Evrino.MadDogs.Artemis;

namespace Evrino.MadDogs.Game.Components.Strategy
{
	public sealed class ShopComponent : IComponent
	{
		public ShopComponent()
		{
			this.FreeItems = new ItemsWithQuantity();
			this.PurchasedItems = new ItemsWithQuantity();
		}

		public ItemsWithQuantity FreeItems { get; set; }
		public string LastFreeUtilityItemId { get; set; }
		public long LastFreeUtilityItemUpdateTime { get; set; }
		public ItemsWithQuantity PurchasedItems { get; set; }
		public long PurchasesPeriodStartTime { get; set; }
	}
}
