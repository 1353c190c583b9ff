// Stand-in for the Unity engine: a mesh keeps its vertex data, sub-meshes and bounds; nothing is uploaded or drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        private Vector3[] vertexArray = new Vector3[0];
        private Color[] colorArray = new Color[0];
        private readonly Vector2[][] uvChannels = new Vector2[8][];
        private readonly List<int[]> subMeshes = new List<int[]>();

        public Mesh()
        {
        }

        public Bounds bounds { get; set; }

        public int vertexCount { get { return vertexArray.Length; } }

        public Vector3[] vertices
        {
            get { return (Vector3[])vertexArray.Clone(); }
            set
            {
                vertexArray = value == null ? new Vector3[0] : (Vector3[])value.Clone();
                RecalculateBounds();
            }
        }

        public Color[] colors
        {
            get { return (Color[])colorArray.Clone(); }
            // Any length is accepted here; Unity rejects a color array whose length differs from
            // the vertex count.
            set { colorArray = value == null ? new Color[0] : (Color[])value.Clone(); }
        }

        public Vector2[] uv
        {
            get { return uvChannels[0] == null ? new Vector2[0] : (Vector2[])uvChannels[0].Clone(); }
            set { uvChannels[0] = value == null ? null : (Vector2[])value.Clone(); }
        }

        public int[] triangles
        {
            get
            {
                var all = new List<int>();
                foreach (var sub in subMeshes) all.AddRange(sub);
                return all.ToArray();
            }
            set
            {
                subMeshes.Clear();
                // Indices are not checked against the vertex count here, while Unity refuses
                // triangles that point past the last vertex.
                subMeshes.Add(value == null ? new int[0] : (int[])value.Clone());
            }
        }

        public void SetVertices(List<Vector3> inVertices) { vertices = inVertices.ToArray(); }

        /// <summary>
        /// No length check against the vertices either, unlike Unity.
        /// </summary>
        public void SetColors(List<Color> inColors) { colorArray = inColors.ToArray(); }

        public void SetUVs(int channel, List<Vector2> uvs) { uvChannels[channel] = uvs.ToArray(); }

        /// <summary>
        /// Missing sub-meshes are added here, so any index works; Unity rejects a submesh index at
        /// or above subMeshCount.
        /// </summary>
        public void SetTriangles(int[] triangles, int submesh)
        {
            while (subMeshes.Count <= submesh) subMeshes.Add(new int[0]);
            subMeshes[submesh] = (int[])triangles.Clone();
        }

        public void Clear()
        {
            vertexArray = new Vector3[0];
            colorArray = new Color[0];
            for (int i = 0; i < uvChannels.Length; i++) uvChannels[i] = null;
            subMeshes.Clear();
            bounds = new Bounds(Vector3.zero, Vector3.zero);
        }

        public void RecalculateBounds()
        {
            if (vertexArray.Length == 0)
            {
                bounds = new Bounds(Vector3.zero, Vector3.zero);
                return;
            }
            var b = new Bounds(vertexArray[0], Vector3.zero);
            foreach (var v in vertexArray) b.Encapsulate(v);
            bounds = b;
        }

        public void CombineMeshes(CombineInstance[] combine)
        {
            var verts = new List<Vector3>();
            var cols = new List<Color>();
            var tris = new List<int>();
            var uvs = new List<Vector2>[uvChannels.Length];
            bool anyColors = false;
            foreach (var ci in combine)
            {
                if (ci.mesh != null && ci.mesh.colorArray.Length > 0) anyColors = true;
                for (int c = 0; c < uvChannels.Length; c++)
                    if (ci.mesh != null && ci.mesh.uvChannels[c] != null && uvs[c] == null) uvs[c] = new List<Vector2>();
            }
            foreach (var ci in combine)
            {
                var src = ci.mesh;
                if (src == null) continue;
                int baseIndex = verts.Count;
                foreach (var v in src.vertexArray) verts.Add(ci.transform.MultiplyPoint3x4(v));
                if (anyColors)
                    for (int i = 0; i < src.vertexArray.Length; i++)
                        cols.Add(i < src.colorArray.Length ? src.colorArray[i] : Color.white);
                for (int c = 0; c < uvChannels.Length; c++)
                {
                    if (uvs[c] == null) continue;
                    var channel = src.uvChannels[c];
                    for (int i = 0; i < src.vertexArray.Length; i++)
                        uvs[c].Add(channel != null && i < channel.Length ? channel[i] : Vector2.zero);
                }
                if (ci.subMeshIndex < src.subMeshes.Count)
                    foreach (var index in src.subMeshes[ci.subMeshIndex]) tris.Add(baseIndex + index);
            }
            Clear();
            vertices = verts.ToArray();
            colorArray = cols.ToArray();
            for (int c = 0; c < uvChannels.Length; c++)
                if (uvs[c] != null) uvChannels[c] = uvs[c].ToArray();
            subMeshes.Add(tris.ToArray());
        }

        internal void CopyFrom(Mesh source)
        {
            if (ReferenceEquals(source, this)) return;
            Clear();
            if (source == null) return;
            vertices = source.vertexArray;
            colorArray = (Color[])source.colorArray.Clone();
            for (int c = 0; c < uvChannels.Length; c++)
                if (source.uvChannels[c] != null) uvChannels[c] = (Vector2[])source.uvChannels[c].Clone();
            foreach (var sub in source.subMeshes) subMeshes.Add((int[])sub.Clone());
        }
    }
}
