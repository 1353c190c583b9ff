/*
 * Shows how many weapons of the owner's item template are held in the strategy inventory, and
 * hides itself when none are held.
 */
using System.Linq;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Labels;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using UnityEngine;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Weapons
{
    [RequireComponent(typeof(UiLabel))]
    public class UiWeaponQuantityComponent : UiDataOwnerComponent
    {
        public override void OnDataUpdated()
        {
            var dataOwner = DataOwner as UiWeaponDataOwner;
            if (dataOwner == null || dataOwner.WeaponTemplate == null)
            {
                gameObject.Disable();
                return;
            }
            // The lookup uses ItemTemplate.Id; WeaponTemplate serves only as the guard above.
            // Count() walks the whole sequence on every update.
            var items = dataOwner.GameWorld.Strategy.Items.ListWeapons(dataOwner.ItemTemplate.Id);
            var count = items.Count();
            GetComponent<UiLabel>().Text = count.ToString();
            gameObject.SetActiveFast(count > 0);
        }
    }
}
