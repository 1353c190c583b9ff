/*
 * Feeds the sibling UiWeaponDataOwner from a playcard owner. Each update clears the weapon entity,
 * and when the card has runtime info but no entity, it shows the ranged weapon template, falling
 * back to the melee template.
 */
using Assets.Scripts.Game.UI.DataOwner.Owners;
using UnityEngine;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Playcards.WeaponManagement
{
		[RequireComponent(typeof (UiWeaponDataOwner))]
		public class UiPlaycardWeaponTransmitterComponent : UiDataOwnerComponent
		{
			public override void OnDataUpdated()
			{
				base.OnDataUpdated();

				var pdo = DataOwner as UiPlaycardDataOwner;
				if (pdo == null)
					return;

				var wdo = GetComponent<UiWeaponDataOwner>();
				wdo.Entity = null;

				if (pdo.EntityInfo != null && pdo.Entity == null)
				{
					var wid = pdo.EntityInfo.RangedWeapon != null ? pdo.EntityInfo.RangedWeapon.TemplateId : pdo.EntityInfo.MeleeWeapon.TemplateId;
					wdo.WeaponTemplate = pdo.GameData.GetWeaponTemplate(wid);
				}
			}
		}
}
