/*
 * Card view that adds a mastery points label and a collection progress bar to the icon set by
 * UiBaseItem. Its data must implement IUiCardBaseData.
 */
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Labels;
using Assets.Scripts.Game.UI.Common.Progress;
using UnityEngine;

namespace Assets.Scripts.Game.UI.Items
{
    public class UiCardBase : UiBaseItem
    {

        [SerializeField]
        private UiLabel masteryPointsLabel;

        [SerializeField]
        private UiLineProgress collectionProgressLabel;

        protected override void OnDataUpdated()
        {
            // The base class assigns the icon first. Null data returns before the cast below.
            base.OnDataUpdated();
            if (Data == null)
                return;
            var cardBaseData = (IUiCardBaseData) Data;

            masteryPointsLabel.Text = cardBaseData.MasteryPoints.ToString();
            // The text is written even when the label is hidden at zero points, so re-showing it
            // later displays the current value.
            masteryPointsLabel.gameObject.SetActiveFast(cardBaseData.MasteryPoints != 0);

            // The progress bar receives CollectionMaximum and CollectionValue unchanged, with no
            // clamping here.
            collectionProgressLabel.MaximumValue = cardBaseData.CollectionMaximum;
            collectionProgressLabel.CurrentValue = cardBaseData.CollectionValue;
        }
    }
}
