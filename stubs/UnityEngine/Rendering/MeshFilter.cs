// Stand-in for the Unity engine: holds the mesh a MeshRenderer shows.
namespace UnityEngine
{
    public sealed class MeshFilter : Component
    {
        [System.NonSerialized]
        private Mesh ownMesh;

        public Mesh sharedMesh { get; set; }

        public Mesh mesh
        {
            get
            {
                if (sharedMesh == null) return null;
                if (!ReferenceEquals(sharedMesh, ownMesh))
                {
                    var copy = new Mesh();
                    copy.CopyFrom(sharedMesh);
                    copy.name = sharedMesh.name + " Instance";
                    ownMesh = copy;
                    sharedMesh = copy;
                }
                return ownMesh;
            }
            set
            {
                sharedMesh = value;
                ownMesh = value;
            }
        }
    }
}
