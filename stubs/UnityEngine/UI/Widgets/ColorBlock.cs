// Stand-in for the Unity engine: UnityEngine.UI.ColorBlock, the tints of a Selectable's states.
using System;

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock
    {
        private Color m_NormalColor;
        private Color m_HighlightedColor;
        private Color m_PressedColor;

        public Color normalColor
        {
            get { return this.m_NormalColor; }
            set { this.m_NormalColor = value; }
        }

        public Color highlightedColor
        {
            get { return this.m_HighlightedColor; }
            set { this.m_HighlightedColor = value; }
        }

        public Color pressedColor
        {
            get { return this.m_PressedColor; }
            set { this.m_PressedColor = value; }
        }

        public static ColorBlock defaultColorBlock
        {
            get
            {
                // Only three tints are kept. Unity's ColorBlock also has disabled and selected
                // colours, a colour multiplier and a fade duration.
                ColorBlock block = new ColorBlock();
                block.m_NormalColor = Color.white;
                block.m_HighlightedColor = new Color(0.96f, 0.96f, 0.96f, 1f);
                block.m_PressedColor = new Color(0.78f, 0.78f, 0.78f, 1f);
                return block;
            }
        }
    }
}
