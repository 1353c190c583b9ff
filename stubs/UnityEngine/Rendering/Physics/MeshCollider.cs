// Stand-in for the Unity engine: a mesh collider, treated as its box like every collider here.
namespace UnityEngine
{
    public class MeshCollider : Collider
    {
    }
}
