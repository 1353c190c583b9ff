/*
 * Draws one training slot tab. On new data it sets the id text, shows the price object only for
 * slots that can be bought, and picks the icon sprite by slot state. On selection changes it
 * recolours the frame, icon, backgrounds and texts. The timer is hidden unless the slot is
 * training and the tab is not selected: data updates do this by deactivating its object, and
 * selection changes by disabling the Text component.
 */
using System;

using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Tabs;
using Assets.Scripts.Game.UI.Helpers;

using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Custom.Tabs.LegacyTabs
{
    public class UiTrainingTab : UiTab
    {
        [SerializeField] private Image icon;
        [SerializeField] private Image frame;
        [SerializeField] private Image background;
        [SerializeField] private Image background2;
        [SerializeField] private Text timeText;
        [SerializeField] private Text idText;
        [SerializeField] private GameObject priceGameObject;

        [SerializeField] private Sprite freeSprite;
        [SerializeField] private Sprite trainingSprite;
        [SerializeField] private Sprite buySlotSprite;

        /// <summary>
        /// Uses an "as" cast, so it yields null when Data is another type, and the State reads that
        /// use it then throw.
        /// </summary>
        private UiTrainingTabData trainingData
        {
            get { return base.Data as UiTrainingTabData; }
        }
        
        protected override void OnDataUpdated()
        {
            var d = base.Data as UiTrainingTabData;
            idText.text = d.Id;
            priceGameObject.SetActiveFast(d.State == UiTrainingTabData.TrainingSlotState.BuySlot);
            switch (d.State)
            {
                case UiTrainingTabData.TrainingSlotState.Free:
                    icon.sprite = freeSprite;
                    break;
                case UiTrainingTabData.TrainingSlotState.Training:
                    icon.sprite = trainingSprite;
                    break;
                case UiTrainingTabData.TrainingSlotState.BuySlot:
                    icon.sprite = buySlotSprite;
                    break;
                // A state outside the three enum values, such as an integer cast to the enum,
                // throws here.
                default:
                    throw new ArgumentOutOfRangeException("not found UiTrainingTabData.TrainingSlotState " +
                                                          d.State);
            }

            timeText.gameObject.SetActiveFast(trainingData.State == UiTrainingTabData.TrainingSlotState.Training && !IsSelected);
        }

        protected override void OnSelectionChanged()
        {
            // Each of the three pairs lists the selected colour first and the unselected one
            // second. Frame and icon share the first pair, both backgrounds the second, and both
            // texts the third.
            var color = IsSelected
                ? Color.black
                : UiColorHelper.GetColorByHexCode("524e49");
            frame.color = color;
            icon.color = color;

            color = IsSelected
                ? UiColorHelper.GetColorByHexCode("e2a100")
                : UiColorHelper.GetColorByHexCode("18130c");
            background2.color = color;
            background.color = color;

            color = IsSelected
                ? Color.black
                : UiColorHelper.GetColorByHexCode("cccccc");
            idText.color = color;
            timeText.color = color;

            // Only the Text component is toggled here, while OnDataUpdated toggles the whole
            // object, so the timer is visible only when both are on.
            timeText.enabled = trainingData.State == UiTrainingTabData.TrainingSlotState.Training && !IsSelected;
        }
    }
}
