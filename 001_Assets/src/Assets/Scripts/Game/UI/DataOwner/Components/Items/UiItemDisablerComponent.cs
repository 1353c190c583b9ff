/*
 * Keeps its object active only while the owner is an item owner with a template, re-enabling it on
 * each update that has one, so child elements show or hide together.
 */
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Items
{
    public class UiItemDisablerComponent : UiDataOwnerComponent
    {
        public override void OnDataUpdated()
        {
            var itemDataOwner = this.DataOwner as UiItemDataOwner;
            if (itemDataOwner == null || itemDataOwner.ItemTemplate == null)
            {
                this.gameObject.Disable();
                return;
            }
            this.gameObject.Enable();
        }
    }
}
