// Stand-in for the Unity engine: a skinned renderer; with no bones to pose, baking copies its mesh.
namespace UnityEngine
{
    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }

        public void BakeMesh(Mesh mesh)
        {
            if (sharedMesh == null) mesh.Clear();
            else mesh.CopyFrom(sharedMesh);
        }

        internal override Bounds LocalBounds()
        {
            return sharedMesh != null ? sharedMesh.bounds : base.LocalBounds();
        }
    }
}
