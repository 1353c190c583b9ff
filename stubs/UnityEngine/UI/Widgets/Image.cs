// Stand-in for the Unity engine: UnityEngine.UI.Image. Keeps its sprites and fill; nothing is drawn.
namespace UnityEngine.UI
{
    public class Image : Graphic
    {
        private Sprite m_Sprite;
        private float m_FillAmount = 1f;
        private Sprite m_OverrideSprite;

        public Sprite sprite
        {
            get { return this.m_Sprite; }
            set { this.m_Sprite = value; }
        }

        public Sprite overrideSprite
        {
            get { return this.m_OverrideSprite != null ? this.m_OverrideSprite : this.m_Sprite; }
            set { this.m_OverrideSprite = value; }
        }

        public float fillAmount
        {
            get { return this.m_FillAmount; }
            set { this.m_FillAmount = Mathf.Clamp01(value); }
        }
    }
}
