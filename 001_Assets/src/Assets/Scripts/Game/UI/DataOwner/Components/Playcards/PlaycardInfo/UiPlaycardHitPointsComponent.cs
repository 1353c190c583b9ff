/*
 * Shows a playcard's hit points in a Text: the entity info's health when entity info is present,
 * otherwise the template's hit points. It shows 0 when there is no playcard data owner or
 * template.
 */
using Assets.Scripts.Game.UI.DataOwner.Owners;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Playcards.PlaycardInfo
{
	[RequireComponent(typeof(Text))]
	public class UiPlaycardHitPointsComponent : UiDataOwnerComponent
	{
		public override void OnDataUpdated()
		{
			base.OnDataUpdated();
			var dataOwner = DataOwner as UiPlaycardDataOwner;
			if (dataOwner == null || dataOwner.PlaycardTemplate == null)
			{
				GetComponent<Text>().text = "0";
				return;
			}

			if (dataOwner.EntityInfo != null)
			{
			    GetComponent<Text>().text = dataOwner.EntityInfo.Health.HitPoints.ToString();
                return;
			}

			// The template's hit points are shown whether or not a playcard component exists.
			if (dataOwner.PlaycardComponent != null)
            {
                GetComponent<Text>().text = dataOwner.PlaycardTemplate.HitPoints.ToString();
            }
			else
			{
                GetComponent<Text>().text = dataOwner.PlaycardTemplate.HitPoints.ToString();
            }
        }
	}
}
