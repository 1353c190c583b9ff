/*
 * Shows the armor points of the playcard's entity info in the UiLabel. The object stays hidden
 * when the data owner, entity info or armor is missing.
 */
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Labels;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using UnityEngine;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Playcards.PlaycardInfo
{
	[RequireComponent(typeof(UiLabel))]
	public class UiPlaycardArmorComponent : UiDataOwnerComponent
	{
		public override void OnDataUpdated()
		{
			base.OnDataUpdated();
			var dataOwner = DataOwner as UiPlaycardDataOwner;
			// Each update starts with the object hidden; it is enabled again only when armor data
			// exists.
			this.gameObject.Disable();

			if (dataOwner == null || dataOwner.EntityInfo == null || dataOwner.EntityInfo.Armor == null)
			{
				gameObject.Disable();
				return;
			}

			gameObject.Enable();
			GetComponent<UiLabel>().Text = dataOwner.EntityInfo.Armor.ArmorPoints.ToString();
        }
	}
}
