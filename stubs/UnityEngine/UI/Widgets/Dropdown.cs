// Stand-in for the Unity engine: UnityEngine.UI.Dropdown. The caption shows the chosen option; each change of
// value raises onValueChanged.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Dropdown : Selectable
    {
        public DropdownEvent onValueChanged = new DropdownEvent();

        private Text m_CaptionText;
        private List<OptionData> m_Options = new List<OptionData>();
        private int m_Value;

        public Text captionText
        {
            get { return this.m_CaptionText; }
            set { this.m_CaptionText = value; }
        }

        public List<OptionData> options
        {
            get { return this.m_Options; }
            set
            {
                this.m_Options = value ?? new List<OptionData>();
                this.RefreshShownValue();
            }
        }

        public int value
        {
            get { return this.m_Value; }
            set
            {
                if (value == this.m_Value || this.m_Options.Count == 0)
                    return;
                this.m_Value = Mathf.Clamp(value, 0, this.m_Options.Count - 1);
                this.RefreshShownValue();
                this.onValueChanged.Invoke(this.m_Value);
            }
        }

        internal string Caption
        {
            // An out-of-range value gives an empty caption here. Unity's Dropdown clamps the index
            // into the options when it refreshes the caption, so it shows the nearest option; for
            // example, value 4 with two options shows the second.
            get { return this.m_Value >= 0 && this.m_Value < this.m_Options.Count ? this.m_Options[this.m_Value].text : string.Empty; }
        }

        public void RefreshShownValue()
        {
            if (this.m_CaptionText != null)
                this.m_CaptionText.text = this.Caption;
        }

        [Serializable]
        public class OptionData
        {
            private string m_Text;
            private Sprite m_Image;

            public OptionData()
            {
            }

            public OptionData(string text)
            {
                this.m_Text = text;
            }

            public string text
            {
                get { return this.m_Text; }
                set { this.m_Text = value; }
            }

            public Sprite image
            {
                get { return this.m_Image; }
                set { this.m_Image = value; }
            }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }
    }
}
