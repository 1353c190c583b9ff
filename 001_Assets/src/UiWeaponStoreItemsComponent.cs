/*
 * Shows the stored quantity of weapon parts for an item owner whose template is the game data's
 * WeaponParts item. It hides itself for any other item, for a missing template, or when no parts
 * are stored.
 */
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Labels;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Evrino.MadDogs.Game.Helpers.Strategy;
using Evrino.MadDogs.GameParameters;
using UnityEngine;

public class UiWeaponStoreItemsComponent : Assets.Scripts.Game.UI.DataOwner.UiDataOwnerComponent
{
    public override void OnDataUpdated()
    {
        var uiItem = this.DataOwner as UiItemDataOwner;
        if (uiItem == null)
        {
            gameObject.Disable();
            return;
        }
        if (uiItem.ItemTemplate != null)
        {
            ItemsHelper items = this.DataOwner.GameWorld.Strategy.Items;
            string partsId = this.DataOwner.GameData.Items.WeaponParts.Id;
            // Only the single WeaponParts template is handled; every other item template hides the
            // label.
            if (uiItem.ItemTemplate.Id == partsId)
            {
                // The quantity comes from the strategy ItemsHelper by the parts id, and a count of
                // zero hides the label after "0" is written.
                int count = items.GetQuantity(partsId);
                GetComponent<UiLabel>().Text = count.ToString();
                gameObject.SetActiveFast(count > 0);
            }
            else
            {
                gameObject.Disable();
            }
        }
        else
        {
	        gameObject.Disable();
        }
    }
}
