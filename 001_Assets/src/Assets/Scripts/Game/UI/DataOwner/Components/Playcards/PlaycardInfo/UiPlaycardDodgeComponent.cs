/*
 * Shows a playcard's evasion as a percentage in a Text. The entity info's defense is preferred
 * over the playcard component, and 0 is shown when neither is available.
 */
using Assets.Scripts.Game.UI.DataOwner.Owners;
using UnityEngine;
using UnityEngine.UI;
namespace Assets.Scripts.Game.UI.DataOwner.Components.Playcards.PlaycardInfo
{
	[RequireComponent(typeof(Text))]
	public class UiPlaycardDodgeComponent : UiDataOwnerComponent
	{
		public override void OnDataUpdated()
		{
			base.OnDataUpdated();
			var dataOwner = DataOwner as UiPlaycardDataOwner;
			if (dataOwner == null)
			{
				GetComponent<Text>().text = "0";
				return;
			}

			if (dataOwner.EntityInfo != null && dataOwner.EntityInfo.Defense != null)
			{
				// Evasion is multiplied by 100, e.g. 0.25 shows as 25.
				GetComponent<Text>().text = (dataOwner.EntityInfo.Defense.Evasion * 100).ToString();
				return;
			}

			if (dataOwner.PlaycardComponent == null)
			{
				GetComponent<Text>().text = "0";
				return;
			}

            GetComponent<Text>().text = (dataOwner.PlaycardComponent.Evasion * 100).ToString();
        }
	}
}
