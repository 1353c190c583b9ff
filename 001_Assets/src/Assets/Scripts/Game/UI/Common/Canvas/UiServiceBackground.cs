/*
 * Sets a screen background sprite by loading a resource whose name is built from a chosen enum
 * value; the attributes make it run in the editor and require an aspect-ratio cutter.
 */
using Assets.Scripts.Game.UI.Helpers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Common.Canvas
{
	[ExecuteInEditMode]
	[RequireComponent(typeof(UiAspectRatioCutter))]
	public class UiServiceBackground : MonoBehaviour
	{
		/// <summary>
		/// Unity serializes the field as its integer, so renumbering would change saved choices.
		/// Gaps in the numbering are allowed.
		/// </summary>
		public enum UiServiceBackgroundType
		{
            MechanicGarage = 0,
            MechanicStreet = 1,
            WeaponsStore = 2,
            Common = 3,
            ShootingRange = 4,
            Hospital = 5,
            DrugStore = 6,
            Bank = 7,
            Gym = 8,
            PlaycardHire = 10,
            Cases = 12,
            CasesBuy = 13,
            BanditProfile = 17,
            PlayerProfile = 20,
            Informant = 24,
            Casino = 25,
            OnlineSevices = 26,
            InformantMission = 28,
            CityMap = 29,
            VipStore = 31,
            AfterBattle = 32,
			CaseReward = 33,
			Gang = 34,
		}

		[SerializeField]
		private UiServiceBackgroundType backgroundType = UiServiceBackgroundType.OnlineSevices;

		public void SetBackground(UiServiceBackgroundType background)
		{
			backgroundType = background;
			var draggableImage = GetComponent<Image>() ?? gameObject.AddComponent<Image>();
			// The enum name forms the path; for example, Gym loads
			// "UiGraphics/BackGrounds/GymBackGround".
			draggableImage.sprite = UiResourcesHelper.Load<Sprite>("UiGraphics/BackGrounds/" + backgroundType + "BackGround");
		}
	}
}
