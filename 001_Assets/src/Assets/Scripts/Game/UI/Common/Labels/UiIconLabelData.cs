/*
 * Plain data holder read by UiIconLabel.OnDataUpdated; CreateData fills all five fields in one
 * call.
 */
using UnityEngine;

namespace Assets.Scripts.Game.UI.Common.Labels
{
    public class UiIconLabelData
    {
        public string IconPath;
        public Color IconColor;
        public string Text;
        public Color TextColor;
        public float TextValue;

        public static UiIconLabelData CreateData(string iconPath, string text,
            float textValue, Color iconColor = default(Color), Color textColor = default(Color))
        {
            var data = new UiIconLabelData();
            data.IconPath = iconPath;
            data.IconColor = iconColor;
            data.Text = text;
            data.TextColor = textColor;
            data.TextValue = textValue;
            return data;
        }
    }
}
