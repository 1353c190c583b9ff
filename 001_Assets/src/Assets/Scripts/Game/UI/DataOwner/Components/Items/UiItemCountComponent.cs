/*
 * Shows how many of the item's template the strategy inventory holds, formatted through the
 * serialized pattern, and hides itself when none are held.
 */
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Labels;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using UnityEngine;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Items
{
    [RequireComponent(typeof(UiLabel))]
    public class UiItemCountComponent : UiDataOwnerComponent
    {
        [SerializeField]
        private string pattern = "X {0}";

        public override void OnDataUpdated()
        {
            var itemDataOwner = this.DataOwner as UiItemDataOwner;
            if (itemDataOwner == null || itemDataOwner.ItemTemplate == null)
            {
                this.gameObject.Disable();
                return;
            }

            // The count comes from the component's own GameWorld, looked up by template id, so all
            // items of one template share it. With the default pattern, a count of 3 shows "X 3".
            var count = GameWorld.Strategy.Items.GetQuantity(itemDataOwner.ItemTemplate.Id);
            this.gameObject.SetActiveFast(count > 0);

            this.GetComponent<UiLabel>().Text = string.Format(this.pattern, count);
        }
    }
}
