/*
 * Writes a playcard's melee damage into a Text. It prefers the entity info's melee weapon damage,
 * then the template's melee damage bonus plus the hit-point damage of the equipped or default
 * melee weapon. The text is left unchanged when there is no template or the melee specialization
 * is NotDefined.
 */
using Assets.Scripts.Game.UI.DataOwner.Owners;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Playcards.PlaycardInfo.Legacy
{
	[RequireComponent(typeof(Text))]
	public class UiPlaycardMeleeDamageComponentLegacy : UiDataOwnerComponent
	{
		public override void OnDataUpdated()
		{
			base.OnDataUpdated();
			var dataOwner = DataOwner as UiPlaycardDataOwner;

			if (dataOwner == null || dataOwner.PlaycardTemplate == null || dataOwner.MeleeSpecialization == Evrino.MadDogs.GameParameters.WeaponType.NotDefined)
			{
				return;
			}

			if (dataOwner.EntityInfo != null && dataOwner.EntityInfo.MeleeWeapon != null)
			{
				var meleeDamage = dataOwner.EntityInfo.MeleeWeapon.Damage;
				GetComponent<Text>().text = meleeDamage.ToString();
				return;
			}

			var damageDefault = dataOwner.PlaycardTemplate.MeleeDamageBonus;
			var damageDefaultString = damageDefault.ToString();

			if (dataOwner.PlaycardComponent != null)
			{ 
				var itemId = dataOwner.PlaycardComponent.MeleeWeaponItemId;
				var template = dataOwner.GameData.BattleSettings.DefaultMeleeWeapon;
				// With item id 0 the battle settings' default melee weapon is kept. Otherwise the
				// equipped weapon's template is used, e.g. a bonus of 5 plus weapon damage of 20
				// shows 25.
				if (itemId != 0)
				{
					var entityWeapon = dataOwner.GameWorld.Strategy.Items.GetWeapon(itemId);
					var weaponTemplate = dataOwner.GameData.GetWeaponTemplate(entityWeapon.TemplateId);
					template = weaponTemplate;
				}

				damageDefault += template.DamageHitPoints;
				damageDefaultString = damageDefault.ToString();
			}

			// Without a playcard component, only the template's bonus is shown.
			GetComponent<Text>().text = damageDefaultString;
        }
	}
}
