// Stand-in for the Unity engine: the base of data objects that are not components.
namespace UnityEngine
{
    public class ScriptableObject : Object
    {
    }
}
