/*
 * Writes the item template's display name into the sibling Text and shows the object, or hides the
 * object when there is no item owner or template.
 */
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Items
{
	[UnityEngine.RequireComponent(typeof(Text))]
	public class UiItemNameComponent : UiDataOwnerComponent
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
			GetComponent<Text>().text = dataOwner.ItemTemplate.DisplayName;	
		}
	}
}
