/*
 * Sets the item background sprite from the serialized size alone: Big loads the big common
 * background, and Small, the default enum value, loads the rarity background. The owner only has
 * to be an item owner; none of its data is read, and a non-item owner leaves the sprite unchanged.
 */
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.UI.Helpers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Items
{
    [RequireComponent(typeof(Image))]
    public class UiItemBackgroundComponent : UiDataOwnerComponent
    {
        [SerializeField]
        private Size size;

        public override void OnDataUpdated()
        {
            var itemDataOwner = this.DataOwner as UiItemDataOwner;
            if (itemDataOwner == null)
            {
                return;
            }

            this.GetComponent<Image>().sprite = this.size == Size.Big
                ? UiResourcesHelper.Load<Sprite>("UiGraphics/Items/CommonBigBackground")
                : UiResourcesHelper.Load<Sprite>("UiGraphics/Items/CommonRarityBackground");
        }

        private enum Size
        {
            Small,
            Big
        }
    }
}
