/*
 * Binds the playcard of a PlaycardCase lot to the sibling UiPlaycardDataOwner. The first owned
 * item with that template id becomes Entity when one exists; otherwise Entity is cleared and the
 * playcard template is set. For other lots nothing changes, so the previous binding stays.
 */
using System.Linq;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Evrino.MadDogs.GameParameters;
using UnityEngine;

namespace Assets.Scripts.Game.UI.DataOwner.Components.ShopLots
{
	[RequireComponent(typeof(UiPlaycardDataOwner))]
	public class UiShopLotPlaycardTransmitterComponent : UiDataOwnerComponent
	{
		public override void OnDataUpdated()
		{
			base.OnDataUpdated();

			var dataOwner = this.DataOwner as UiShopLotDataOwner;
			if (dataOwner == null || dataOwner.ShopLot == null || dataOwner.ShopLot.Item.Type != ItemType.PlaycardCase)
				return;
			
			var playcardDataOwner = GetComponent<UiPlaycardDataOwner>();
			
			string playcardTemplateId = dataOwner.ShopLot.Item.Id;
			var playcard = dataOwner.GameWorld.Strategy.Items.List(playcardTemplateId).FirstOrDefault();
			if (playcard != null)
				playcardDataOwner.Entity = playcard;
			else
			{
				playcardDataOwner.Entity = null;
				playcardDataOwner.PlaycardTemplate = dataOwner.GameData.GetPlaycardTemplate(playcardTemplateId);
			}
		}
	}
}
