/*
 * Shows its GameObject only while the data owner is an item owner with a template, so the object
 * and its children are hidden for an empty slot.
 */
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.DataOwner.Owners;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Items
{
    public class UiItemObjectDisablerComponent : UiDataOwnerComponent
	{
		public override void OnDataUpdated()
		{
            var dataOwner = DataOwner as UiItemDataOwner;
			if (dataOwner == null || dataOwner.ItemTemplate == null)
			{
				gameObject.Disable();
				return;
			}

			gameObject.Enable();
		}
	}
}
