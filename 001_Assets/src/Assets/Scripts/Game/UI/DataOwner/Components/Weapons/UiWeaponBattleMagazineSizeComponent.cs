/*
 * Label showing the shots left in the weapon magazine from a playcard's entity info. It is hidden
 * when the owner, the entity info or the magazine is missing.
 */
using Assets.Scripts.Game.UI.Common.Labels;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.UI.Helpers;
using Assets.Scripts.Game.UI.Common;
using UnityEngine;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Weapons
{
    [RequireComponent(typeof(UiLabel))]
    public class UiWeaponBattleMagazineSizeComponent : UiDataOwnerComponent
    {
        public override void OnDataUpdated()
        {
            var dataOwner = DataOwner as UiPlaycardDataOwner;
            if (dataOwner == null || dataOwner.EntityInfo == null || dataOwner.EntityInfo.WeaponMagazine == null)
            {
                gameObject.Disable();
                return;
            }
            gameObject.Enable();

            var label = GetComponent<UiLabel>();
            label.Text = dataOwner.EntityInfo.WeaponMagazine.ShotsLeft.ToString();
            // An empty magazine (0 shots) is drawn in the NotEnoughtAmmo color; any other count is
            // drawn in white.
            label.Color = dataOwner.EntityInfo.WeaponMagazine.ShotsLeft == 0
                ? UiColor.NotEnoughtAmmo
                : Color.white;
        }
    }
}
