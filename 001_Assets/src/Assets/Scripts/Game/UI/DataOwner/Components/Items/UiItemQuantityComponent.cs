/*
 * Shows how many of this template the player holds, counted by GetQuantityIgnoreFree, in the
 * sibling UiLabel, and hides the object when the owner has no template.
 */
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Labels;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Items
{
	[UnityEngine.RequireComponent(typeof(UiLabel))]
	public class UiItemQuantityComponent : UiDataOwnerComponent
	{
		public override void OnDataUpdated()
		{
			var dataOwner = DataOwner as UiItemDataOwner;
			if (dataOwner == null || dataOwner.ItemTemplate == null)
			{
				gameObject.Disable();
				return;
			}

			var count = dataOwner.GameWorld.Strategy.Items.GetQuantityIgnoreFree(dataOwner.ItemTemplate.Id);
			GetComponent<UiLabel>().Text = count.ToString();
			// A count of 3 shows "3"; a count of 0 still writes "0" but hides the object.
			gameObject.SetActiveFast(count > 0);
		}
	}
}
