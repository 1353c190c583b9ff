/*
 * Sets a loading-screen avatar from a playcard template: its small icon, and the equipment-type
 * icon derived from its weapon specialization, as UiBattleAvatar.SetSpecialization does.
 */
using Assets.Scripts.Game.UI.Helpers;
using Evrino.MadDogs.GameParameters;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Canvases.Battle
{
	public class UiBattleLoadingAvatar : MonoBehaviour
	{
		[SerializeField]
		private Image icon;

		[SerializeField]
		private Image specialization;

		public void SetPlaycard(PlaycardTemplate template)
		{
			icon.sprite = UiIconHelper.LoadSmallIcon(template);

			var uiTypeEnum = WeaponsHelper.GetUiEquipmentType(template.WeaponSpecialization);
			specialization.sprite = UiResourcesHelper.LoadUiEquipmentTypeIcon(uiTypeEnum);
		}
	}
}
