/*
 * Shows a weapon template's magazine size and stays visible only when the template defines a
 * positive size.
 */
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Labels;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using UnityEngine;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Weapons
{
    [RequireComponent(typeof(UiLabel))]
    public class UiWeaponMagazineSizeComponent : UiDataOwnerComponent
    {
        public override void OnDataUpdated()
        {
            var dataOwner = DataOwner as UiWeaponDataOwner;
            if (dataOwner == null || dataOwner.WeaponTemplate == null)
            {
                gameObject.Disable();
                return;
            }
            
            // A null MagazineSize or a zero size hides the label. The text is still written, and a
            // null nullable formats as an empty string.
            gameObject.SetActiveFast(dataOwner.WeaponTemplate.MagazineSize.HasValue && (dataOwner.WeaponTemplate.MagazineSize.Value > 0));
            GetComponent<UiLabel>().Text = dataOwner.WeaponTemplate.MagazineSize.ToString();
        }
    }
}
