/*
 * Fills the enemy abilities panel for an entity: the specialization icon, the weapon damage text
 * and, when there is one, a utility item's icon and damage. TrySetUtilityItem reports whether the
 * item was filled, and SetPlaycard shows or hides the item object from that result.
 */
using System.Linq;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Labels;
using Assets.Scripts.Game.UI.Helpers;
using Evrino.MadDogs.GameParameters;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Canvases.Battle
{
	public class UiBattleEnemyAbilities : UiBattleCanvasElement
	{
		[SerializeField]
		private GameObject utilityItemGameObject;

		[SerializeField]
		private Image specializationIcon;

		[SerializeField]
		private Image utilityItemIcon;

		[SerializeField]
		private Text weaponDamage;

		[SerializeField]
		private UiLabel utilityItemDamage;

		public void SetPlaycard(EntityInfo info)
		{
			var playcardTemplate = GameData.GetPlaycardTemplate(info.Playcard.TemplateId);

			var success = TrySetUtilityItem(info, playcardTemplate);
			utilityItemGameObject.SetActiveFast(success);

			var uiTypeEnum = WeaponsHelper.GetUiEquipmentType(playcardTemplate.WeaponSpecialization);
			specializationIcon.sprite = UiResourcesHelper.LoadUiEquipmentTypeIcon(uiTypeEnum);

			weaponDamage.text = WeaponsHelper.GetWeaponDamage(info, playcardTemplate).ToString();
		}

		private bool TrySetUtilityItem(EntityInfo info, PlaycardTemplate playcardTemplate)
		{
			// Returns false without touching the item fields when the id is null or empty, the
			// item has no bonus, or its first bonus grants no ability.
			if (string.IsNullOrEmpty(info.Playcard.UtilityItemTemplateId))
			{
				return false;
			}

			var utilityItemTemplate = GameData.GetUtilityItemTemplate(info.Playcard.UtilityItemTemplateId);
			var utilityItemBonusTemplate = utilityItemTemplate.Bonuses.FirstOrDefault();
			if (utilityItemBonusTemplate == null)
			{
				return false;
			}

			// Only the first bonus and its first granted ability are used.
			var ability = utilityItemBonusTemplate.GrantedAbilities.FirstOrDefault();
			if (ability == null)
			{
				return false;
			}

			utilityItemDamage.gameObject.Enable();
			utilityItemDamage.Text = WeaponsHelper.GetUtilityItemDamage(info, playcardTemplate, utilityItemTemplate);
			// The icon comes from that ability's big icon id.
			utilityItemIcon.sprite = UiResourcesHelper.Load<Sprite>(ability.Icon.Big.Id);
			
			return true;
		}
	}
}
