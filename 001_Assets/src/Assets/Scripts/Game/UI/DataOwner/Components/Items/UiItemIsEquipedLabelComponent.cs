/*
 * Shows its GameObject only while the owner's item is equipped, asking the strategy game's check
 * by item component id; no owner or no entity hides it.
 */
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Evrino.MadDogs.Game.Commands.Strategy;
using UnityEngine;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Items
{
	public class UiItemIsEquipedLabelComponent : UiDataOwnerComponent
	{
		public override void OnDataUpdated()
		{
			var dataOwner = DataOwner as UiItemDataOwner;
			if (dataOwner == null || dataOwner.Entity == null)
			{
				gameObject.Disable();
				return;
			}


			// A null check result counts as not equipped.
			var isItemEquiped = StrategyCommand.Check.ItemIsEquipped(dataOwner.StrategyGameInstance, dataOwner.ItemComponent.Id).GetValueOrDefault();
			gameObject.SetActiveFast(isItemEquiped);
		}
	}
}
