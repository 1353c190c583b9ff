/*
 * Shows a playcard template's icon at a chosen size and hides the image when no playcard template
 * is bound.
 */
namespace Assets.Scripts.Game.UI.DataOwner.Components.Playcards
{
    using Assets.Scripts.Game.UI.DataOwner.Owners;
    using Assets.Scripts.Game.UI.Helpers;
    using UnityEngine;
    using UnityEngine.UI;

    [RequireComponent(typeof(Image))]
    public class UiPlaycardIconComponent : UiDataOwnerComponent
    {
        private enum IconSize
        {
            Small,
            Medium,
            Big
        }

        /// <summary>
        /// Medium unless changed in the inspector.
        /// </summary>
        [SerializeField]
        private IconSize iconSize = IconSize.Medium;

        public override void OnDataUpdated()
        {
            var image = this.GetComponent<Image>();
            var dataOwner = this.DataOwner as UiPlaycardDataOwner;
            // The image is disabled rather than cleared, so an icon left from earlier data is not
            // drawn.
            if (dataOwner == null || dataOwner.PlaycardTemplate == null)
            {
                image.enabled = false;
                return;
            }

            var iconSet = dataOwner.PlaycardTemplate.IconSet;
            // Small picks iconSet.Small, Big picks iconSet.Big, and any other value picks Medium.
            var icon = this.iconSize == IconSize.Small ? iconSet.Small : this.iconSize == IconSize.Big ? iconSet.Big : iconSet.Medium;
            // If the sprite is missing, Load logs an error and returns null, yet the image is
            // still enabled.
            image.sprite = UiResourcesHelper.Load<Sprite>(icon.Id);
            image.enabled = true;
        }
    }
}
