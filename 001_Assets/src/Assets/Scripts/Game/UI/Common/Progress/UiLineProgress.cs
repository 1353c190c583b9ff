/*
 * Shows a current/maximum pair as "current/maximum" text and as a bar, drawn by resizing a
 * RectTransform's width, by setting an Image fill amount, or both. Assigning CurrentValue or
 * MaximumValue redraws at once through UpdateValues. Start first reads the width range from the
 * first RectTransform found on this object or its parents, then redraws. Redraws before Start use
 * zero width bounds.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Common.Progress
{
    public class UiLineProgress : MonoBehaviour
    {
        [SerializeField] private RectTransform progressLineRectTransform;
        [SerializeField] private Image progressImage;
        [SerializeField] private Text progressText;


        public float CurrentValue
        {
            get { return currentValue; }
            set
            {
                currentValue = value;
                UpdateValues();
            }
        }
        private float currentValue = 0;

        /// <summary>
        /// Only read on the next redraw, so assign it before CurrentValue or MaximumValue.
        /// </summary>
        [NonSerialized]
        public string Delimiter = "/";

        public float MaximumValue
        {
            get { return maximumValue; }
            set
            {
                maximumValue = value;
                // Zero is rejected because UpdateValues divides by the maximum.
                if (maximumValue == 0)
                {
                    throw new ArgumentException(this.GetType() + ": maxValue cant be equal 0");
                }
                UpdateValues();
            }
        }

        private float maximumValue = 1f;

        private float maxWidth;
        private float minWidth;

        public void Start()
        {
            var sizeDelta = GetComponentInParent<RectTransform>().sizeDelta;
            // The x size is the full bar width; the y size (the height) is used as the smallest
            // nonzero bar width.
            maxWidth = sizeDelta.x;
            minWidth = sizeDelta.y;
            UpdateValues();
        }

        private void UpdateValues()
        {
            progressText.text = CurrentValue + Delimiter + MaximumValue;

            // Min equals the value itself, so this only caps at the maximum; for example current 5
            // with maximum 4 gives 4, so the percentage is 1.
            var clampValue = Mathf.Clamp(CurrentValue, CurrentValue, MaximumValue);
            var percentage = clampValue / MaximumValue;
            percentage = Mathf.Clamp(percentage, 0f, 1f);

            // Values under 3% count as empty, for example 1 of 50 (0.02) becomes 0.
            if (percentage < 0.03f)
                percentage = 0f;

            if (progressLineRectTransform != null)
            {
                var sizeDelta = progressLineRectTransform.sizeDelta;
                // Zero progress hides the line entirely instead of leaving it at minWidth.
                if (CurrentValue == 0 || MaximumValue == 0)
                {
                    sizeDelta.x = 0;
                    progressLineRectTransform.sizeDelta = sizeDelta;
                    return;
                }

                // Example: maxWidth 200, minWidth 20, percentage 0.5 gives 20 + 0.5 * 180 = 110.
                sizeDelta.x = minWidth + percentage * (maxWidth - minWidth);
                if (sizeDelta.x < minWidth)
                    sizeDelta.x = minWidth;

                progressLineRectTransform.sizeDelta = sizeDelta;
            }

            if (progressImage != null)
            {
                progressImage.fillAmount = percentage;
            }
        }
    }
}
