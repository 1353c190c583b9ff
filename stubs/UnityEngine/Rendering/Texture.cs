// Stand-in for the Unity engine: textures keep their size; there are no pixels to show.
namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; internal set; }

        public int height { get; internal set; }
    }
}
