/*
 * A tab for a weapon specialization that shows a count and an icon and sizes itself through its
 * LayoutElement. It colors the icon, the text and the normal-state image by state. A count of
 * exactly "0" marks the tab as empty: it uses the disabled color and is clickable only when
 * IsEmptyTabEnabled is set. OnDataUpdated ends by calling OnSelectionChanged, so the colors follow
 * new data.
 */
using Assets.Scripts.Game.UI.Helpers;
using UnityEngine;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

namespace Assets.Scripts.Game.UI.Common.Tabs
{
    public class UiWeaponSpecializationTabData : UiData
    {
        public string Count;
        public string Icon;
        /// <summary>
        /// Applied as both preferred and minimum width of the LayoutElement.
        /// </summary>
        public int Width = 190;
        public bool IsEmptyTabEnabled = true;
    }

    [RequireComponent(typeof(LayoutElement))]
    public class UiWeaponSpecializationTab : UiSimpleTab
    {
        [SerializeField]
        private Image icon;
        [SerializeField]
        private Text text;
        [SerializeField]
        private Color normalColor;
        [SerializeField]
        private Color selectedColor;
        [SerializeField]
        private Color disabledColor;

        private bool isEnabled = false;

        protected override void OnSelectionChanged()
        {
            // Selected color wins even for an empty tab; otherwise non-empty uses normal and empty
            // uses disabled.
            var color = IsSelected?selectedColor : isEnabled? normalColor : disabledColor;
            icon.color = color;
            text.color = color;
            // The normal state image is colored only when normalState is assigned.
            if (normalState != null)
                normalState.GetComponent<Image>().color = color;

            if (normalState != null)
                normalState.SetActiveFast(!IsSelected);
            if (selectedState != null)
                selectedState.SetActiveFast(IsSelected);
        }

        /// <summary>
        /// Does not call the base method, so UiSimpleTab's title and ActiveState handling is
        /// skipped. Data must be UiWeaponSpecializationTabData, or customData is null and the next
        /// line throws.
        /// </summary>
        protected override void OnDataUpdated()
        {
            var customData = Data as UiWeaponSpecializationTabData;

            text.text = customData.Count;
            icon.sprite = UiResourcesHelper.Load<Sprite>(customData.Icon);

            var layoutElement = GetComponent<LayoutElement>();
            var width = customData.Width;
            layoutElement.preferredWidth = width;
            layoutElement.minWidth = width;

            isEnabled = customData.Count != "0";
            if (isEnabled)
            {
                interactable = true;
            }
            else
            {
                // isEnabled is false in this branch, so this reduces to IsEmptyTabEnabled.
                interactable = isEnabled == false && customData.IsEmptyTabEnabled;
            }

            OnSelectionChanged();
        }
    }
}
