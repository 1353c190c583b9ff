/*
 * After the base icon update, greys the image out when there is no playcard component or the
 * card's SquadId is nonzero. It then draws the image at 37% opacity, and otherwise restores the
 * plain white look.
 */
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.UI.Helpers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Playcards.Informant
{
	[RequireComponent(typeof(Image))]
	public class UiPlaycardInformantIconComponent : UiPlaycardIconComponent
	{
		public override void OnDataUpdated()
		{
			base.OnDataUpdated();

			var dataOwner = DataOwner as UiPlaycardDataOwner;
			// Without a template, whatever the base update produced is kept.
			if (dataOwner == null || dataOwner.PlaycardTemplate == null)
			{
				return;
			}

			var icon = GetComponent<Image>();

			if (dataOwner.PlaycardComponent == null || dataOwner.PlaycardComponent.SquadId != 0)
			{
				icon.material = UiResourcesHelper.GetUiGrayscaleMaterial();
				icon.color = new Color(1, 1, 1, 0.37f);
			}
			else
			{
				icon.material = null;
				icon.color = Color.white;
			}
        }
	}
}
