// Stand-in for the Unity engine: a 2D texture of a given size.
namespace UnityEngine
{
    public sealed class Texture2D : Texture
    {
        internal Texture2D()
        {
        }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }
}
