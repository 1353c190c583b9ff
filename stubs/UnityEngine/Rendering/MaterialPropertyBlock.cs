// Stand-in for the Unity engine: per-renderer shader values, kept by name.
namespace UnityEngine
{
    public sealed class MaterialPropertyBlock
    {
        internal PropertySheet sheet = new PropertySheet();

        public bool isEmpty { get { return sheet.isEmpty; } }

        public void Clear() { sheet = new PropertySheet(); }

        public void SetColor(string name, Color value) { sheet.SetColor(name, value); }

        public Color GetColor(string name) { return sheet.GetColor(name); }

        public void SetFloat(string name, float value) { sheet.floats[name] = value; }

        public float GetFloat(string name) { return sheet.GetFloat(name); }

        public void SetVector(string name, Vector4 value) { sheet.vectors[name] = value; }

        public Vector4 GetVector(string name) { return sheet.GetVector(name); }

        public void SetTexture(string name, Texture value) { sheet.textures[name] = value; }

        public Texture GetTexture(string name) { return sheet.GetTexture(name); }
    }
}
