// Stand-in for the Unity engine: UnityEngine.UI.Slider; value is kept within its range (whole numbers if asked)
// and each change raises onValueChanged.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        public SliderEvent onValueChanged = new SliderEvent();

        private float m_MinValue;
        private float m_MaxValue = 1f;
        private bool m_WholeNumbers;
        private float m_Value;

        public float minValue
        {
            get { return this.m_MinValue; }
            set { this.m_MinValue = value; this.Set(this.m_Value); }
        }

        public float maxValue
        {
            get { return this.m_MaxValue; }
            set { this.m_MaxValue = value; this.Set(this.m_Value); }
        }

        public bool wholeNumbers
        {
            get { return this.m_WholeNumbers; }
            set { this.m_WholeNumbers = value; this.Set(this.m_Value); }
        }

        public float value
        {
            get { return this.m_Value; }
            set { this.Set(value); }
        }

        public float normalizedValue
        {
            // Here only exactly equal ends give 0. Unity's Slider gives 0 when the ends are
            // approximately equal.
            get { return this.m_MaxValue == this.m_MinValue ? 0f : (this.m_Value - this.m_MinValue) / (this.m_MaxValue - this.m_MinValue); }
            set { this.Set(this.m_MinValue + (this.m_MaxValue - this.m_MinValue) * Mathf.Clamp01(value)); }
        }

        private void Set(float input)
        {
            float v = Mathf.Clamp(input, Mathf.Min(this.m_MinValue, this.m_MaxValue), Mathf.Max(this.m_MinValue, this.m_MaxValue));
            if (this.m_WholeNumbers)
                v = Mathf.Round(v);
            if (v == this.m_Value)
                return;
            this.m_Value = v;
            this.onValueChanged.Invoke(v);
        }

        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }
    }
}
