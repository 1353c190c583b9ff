/*
 * Shows a car template's icon from the front or the back, in big or small size, and scales its
 * transform to match the loaded texture. Start saves the view set in the inspector as baseView.
 * Each data update and each DropView call reset to that view, while SwapView flips between front
 * and back and plays a click sound. GetIconPath maps the view and size pair onto one of four icon
 * ids in the template's IconSet.
 */
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.UI.Helpers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Cars
{
    [RequireComponent(typeof(Image))]
    public class UiCarIconComponent : UiDataOwnerComponent
    {
        private enum IconSize
        {
            Big,
            Small
        }

        private enum IconView
        {
            Front,
            Back
        }

        [SerializeField]
        private IconView view;
        /// <summary>
        /// Start saves this view, so a flip made by SwapView is undone on the next data update or
        /// DropView call.
        /// </summary>
        private IconView baseView;

        [SerializeField]
        private IconSize iconSize = IconSize.Small;

        public override void Start()
        {
            base.Start();
            baseView = view;
        }

        public override void OnDataUpdated()
        {
            var uiCarDataOwner = DataOwner as UiCarDataOwner;
            if (uiCarDataOwner == null || uiCarDataOwner.CarTemplate == null)
            {
                GetComponent<Image>().gameObject.Disable();
                return;
            }
            view = baseView;
            UpdateSprite();
            // UpdateScale reads the sprite that was just set, so it has to run after UpdateSprite.
            UpdateScale();
        }

        private void UpdateScale()
        {
            // Scale is the texture width divided by the width expected for the size: a 512-pixel
            // texture gives 512 / 256 = 2 for Small and 512 / 1024 = 0.5 for Big.
            int resolution = GetComponent<Image>().overrideSprite.texture.width;
            float scale = resolution / (iconSize == IconSize.Big ? 1024f : 256f);
            transform.localScale = new Vector3(scale, scale, 1);
        }

        private void UpdateSprite()
        {
            GetComponent<Image>().gameObject.Enable();
            GetComponent<Image>().sprite = UiResourcesHelper.Load<Sprite>(GetIconPath());
        }

        private string GetIconPath()
        {
            var uiCarDataOwner = (UiCarDataOwner)DataOwner;

            if (view == IconView.Front && iconSize == IconSize.Big)
            {
                return uiCarDataOwner.CarTemplate.IconSet.FrontBig.Id;
            }

            if (view == IconView.Front && iconSize == IconSize.Small)
            {
                return uiCarDataOwner.CarTemplate.IconSet.FrontSmall.Id;
            }

            if (view == IconView.Back && iconSize == IconSize.Big)
            {
                return uiCarDataOwner.CarTemplate.IconSet.BackBig.Id;
            }
            // Back with Small is the only remaining pair, so it is the fallthrough.
            return uiCarDataOwner.CarTemplate.IconSet.BackSmall.Id;
        }

        public void SwapView()
        {
            SoundManager.PlayUiSound(UiSound.GarageFlipCarClick);
            view = view == IconView.Back ? IconView.Front : IconView.Back;
            // Only the sprite is refreshed here, so the scale from the last data update is kept.
            UpdateSprite();
        }

        public void DropView()
        {
            view = baseView;
            UpdateSprite();

        }
    }
}
