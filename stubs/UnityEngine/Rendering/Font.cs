// Stand-in for the Unity engine: a font asset, known by name only.
namespace UnityEngine
{
    public class Font : Object
    {
    }
}
