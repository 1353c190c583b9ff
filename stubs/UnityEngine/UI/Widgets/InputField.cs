// Stand-in for the Unity engine: UnityEngine.UI.InputField. Text is cut to characterLimit, shown in the text
// component (the placeholder only while empty), and each change raises onValueChanged; typed input (TypedInput)
// edits with the field focused and ends the edit with onEndEdit.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();

        [SerializeField] private Text m_TextComponent;
        [SerializeField] private Graphic m_Placeholder;
        private int m_CharacterLimit;
        private string m_Text = string.Empty;
        private bool m_Focused;

        public Text textComponent
        {
            get { return this.m_TextComponent; }
            set { this.m_TextComponent = value; }
        }

        public Graphic placeholder
        {
            get { return this.m_Placeholder; }
            set { this.m_Placeholder = value; }
        }

        public int characterLimit
        {
            get { return this.m_CharacterLimit; }
            set { this.m_CharacterLimit = value; }
        }

        public bool isFocused
        {
            get { return this.m_Focused; }
        }

        public string text
        {
            get { return this.m_Text; }
            set
            {
                string v = value ?? string.Empty;
                // Only the character limit is applied here. Unity's InputField also removes null
                // characters, removes line breaks in a single-line field, and checks each
                // character against its content type.
                if (this.m_CharacterLimit > 0 && v.Length > this.m_CharacterLimit)
                    v = v.Substring(0, this.m_CharacterLimit);
                if (v == this.m_Text)
                    return;
                this.m_Text = v;
                if (this.m_TextComponent != null)
                    this.m_TextComponent.text = v;
                if (this.m_Placeholder != null)
                    this.m_Placeholder.enabled = v.Length == 0;
                this.onValueChanged.Invoke(v);
            }
        }

        internal void Type(string value)
        {
            this.m_Focused = true;
            try
            {
                this.text = value;
            }
            finally
            {
                this.m_Focused = false;
            }
            this.onEndEdit.Invoke(this.m_Text);
        }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }
    }
}
