// Stand-in for the Unity engine: UnityEngine.UI.Text. The screen printer shows its text.
namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        private string m_Text = string.Empty;
        private int m_FontSize = 14;

        public virtual string text
        {
            get { return this.m_Text; }
            set { this.m_Text = value ?? string.Empty; }
        }

        public int fontSize
        {
            get { return this.m_FontSize; }
            set { this.m_FontSize = value; }
        }
    }
}
