/*
 * Writes the player's held quantity of the weapon-parts item template into the required Text on
 * every data update, reading the count from the strategy items helper.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Player
{
    [RequireComponent(typeof(Text))]
    public class UiPlayerRepairPartsCountComponent : UiDataOwnerComponent
    {
        public override void OnDataUpdated()
        {
            var itemsHelper = DataOwner.GameWorld.Strategy.Items;
            var itemTid = DataOwner.GameData.Items.WeaponParts.Id;

            GetComponent<Text>().text = itemsHelper.GetQuantity(itemTid).ToString();
        }
    }
}
