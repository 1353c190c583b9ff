/*
 * A tab that writes its title into up to three state objects (normal, selected and non-active) and
 * toggles them by selection and by the data's ActiveState flag. Selection changes swap only the
 * normal and selected objects. Data updates also set interactable and, when a non-active object
 * exists, show it for inactive data while hiding the other two.
 */
namespace Assets.Scripts.Game.UI.Common.Tabs
{
    using UnityEngine;
    using UnityEngine.UI;

    public class UiSimpleTabData : UiData
    {
        public string Title;
        /// <summary>
        /// Defaults to true, so data that never sets it leaves the tab clickable.
        /// </summary>
        public bool ActiveState = true;
    }

    /// <summary>
    /// UiTab for presenting title string.
    /// </summary>
    public class UiSimpleTab : UiTab
    {
        /// <summary>
        /// Holds main information, normal state.
        /// </summary>
        [SerializeField]
        protected GameObject normalState;

        /// <summary>
        /// Holds main information, selected state.
        /// </summary>
        [SerializeField]
        protected GameObject selectedState;

        /// <summary>
        /// Non active state. Uses for not-available to events.
        /// </summary>
        [SerializeField]
        protected GameObject nonActiveState;

        /// <summary>
        /// Called when selction changed.
        /// </summary>
        protected override void OnSelectionChanged()
        {
            // The non-active object is left as OnDataUpdated set it.
            if (normalState != null)
                normalState.SetActiveFast(!IsSelected);
            if (selectedState != null)
                selectedState.SetActiveFast(IsSelected);
        }

        protected override void OnDataUpdated()
        {
            base.OnDataUpdated();

            var customData = Data as UiSimpleTabData;
            // Data without a title is ignored entirely, including its ActiveState.
            if (customData != null && customData.Title != null)
            {
                // UiTab.OnPointerClick returns early when this is false, so an inactive tab cannot
                // be selected by clicking.
                interactable = customData.ActiveState;

                // Without a non-active object, ActiveState only affects interactable and the
                // normal/selected display follows selection alone.
                if (nonActiveState != null)
                {
                    nonActiveState.SetActiveFast(!customData.ActiveState);

                    if (normalState != null)
                        normalState.SetActiveFast(!IsSelected && customData.ActiveState);
                    if (selectedState != null)
                        selectedState.SetActiveFast(IsSelected && customData.ActiveState);
                }

                // Passing true includes inactive children, so the hidden state objects also get
                // the title.
                var normalStateText = normalState == null ? null : normalState.GetComponentInChildren<Text>(true);
                var selectedStateText = selectedState == null ? null : selectedState.GetComponentInChildren<Text>(true);
                var nonActiveText = nonActiveState == null ? null : nonActiveState.GetComponentInChildren<Text>(true);

                if (normalStateText != null)
                    normalStateText.text = customData.Title;

                if (selectedStateText != null)
                    selectedStateText.text = customData.Title;

                if (nonActiveText != null)
                    nonActiveText.text = customData.Title;
            }
        }
    }




}
