// Stand-in for the Unity engine: a renderer showing a sprite; its bounds are the sprite's.
namespace UnityEngine
{
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }

        public Color color { get; set; } = Color.white;

        internal override Bounds LocalBounds()
        {
            return sprite != null ? sprite.bounds : new Bounds(Vector3.zero, Vector3.zero);
        }
    }
}
