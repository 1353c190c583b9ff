/*
 * Shows the level of a concrete weapon instance. The label hides itself when there is no weapon
 * component, so a bare template shows no level.
 */
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Labels;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using UnityEngine;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Weapons
{
    [RequireComponent(typeof(UiLabel))]
    public class UiWeaponLevelComponent : UiDataOwnerComponent
    {
        public override void OnDataUpdated()
        {
            var dataOwner = DataOwner as UiWeaponDataOwner;
            // Both the template and the component must be present, but the level is read only from
            // the component.
            if (dataOwner == null || dataOwner.WeaponTemplate == null || dataOwner.WeaponComponent == null)
            {
                gameObject.Disable();
                return;
            }
            gameObject.Enable();
            GetComponent<UiLabel>().Text = dataOwner.WeaponComponent.Level.ToString();
        }
    }
}
