/*
 * Shows a playcard's power, computed by the raid mission rules, in the UiLabel. The object is
 * hidden when there is no playcard data owner or playcard component.
 */
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Labels;
using Assets.Scripts.Game.UI.DataOwner.Owners;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Playcards.Informant
{
	[UnityEngine.RequireComponent(typeof(UiLabel))]
	public class UiPlaycardRatingComponent : UiDataOwnerComponent
	{
		public override void OnDataUpdated()
		{
			base.OnDataUpdated();
			var dataOwner = DataOwner as UiPlaycardDataOwner;
			if (dataOwner == null || dataOwner.PlaycardComponent == null)
			{
				gameObject.Disable();
				return;
			}

			// Re-enables the object, which an earlier update may have hidden.
			gameObject.Enable();
			var playcardPower = dataOwner.GameWorld.Strategy.RaidMissions.GetPlaycardPower(dataOwner.PlaycardComponent);
			GetComponent<UiLabel>().Text = playcardPower.ToString();
        }
	}
}
