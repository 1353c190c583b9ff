// Stand-in for the Unity engine: a renderer whose bounds come from the MeshFilter beside it.
namespace UnityEngine
{
    public class MeshRenderer : Renderer
    {
        internal override Bounds LocalBounds()
        {
            var filter = GetComponent<MeshFilter>();
            if (filter != null && filter.sharedMesh != null) return filter.sharedMesh.bounds;
            return base.LocalBounds();
        }
    }
}
