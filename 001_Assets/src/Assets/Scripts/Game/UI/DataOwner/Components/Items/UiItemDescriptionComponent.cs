/*
 * Writes the item template's description into the Text on this object.
 */
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Items
{
    [RequireComponent(typeof(Text))]
    public class UiItemDescriptionComponent : UiDataOwnerComponent
    {
        public override void OnDataUpdated()
        {
            var itemDataOwner = this.DataOwner as UiItemDataOwner;
            if (itemDataOwner == null || itemDataOwner.ItemTemplate == null)
            {
                this.gameObject.Disable();
                return;
            }
            // Enabling here undoes a Disable from an earlier update that had no template, so the
            // object reappears once data arrives.
            this.gameObject.Enable();
            this.GetComponent<Text>().text = itemDataOwner.ItemTemplate.Description;
        }
    }
}
