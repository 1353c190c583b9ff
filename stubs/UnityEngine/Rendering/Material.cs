// Stand-in for the Unity engine: a material keeps its shader, render queue and property values; nothing is drawn.
namespace UnityEngine
{
    public class Material : Object
    {
        private PropertySheet sheet = new PropertySheet();

        internal Material()
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            this.shader = source.shader;
            this.renderQueue = source.renderQueue;
            this.name = source.name;
            this.sheet = source.sheet.Copy();
        }

        public Shader shader { get; set; }

        public int renderQueue { get; set; } = 2000;

        public void SetColor(string name, Color value) { sheet.SetColor(name, value); }

        public Color GetColor(string name) { return sheet.GetColor(name); }

        public void SetFloat(string name, float value) { sheet.floats[name] = value; }

        public float GetFloat(string name) { return sheet.GetFloat(name); }

        public void SetVector(string name, Vector4 value) { sheet.vectors[name] = value; }

        public Vector4 GetVector(string name) { return sheet.GetVector(name); }

        public void SetTexture(string name, Texture value) { sheet.textures[name] = value; }

        public Texture GetTexture(string name) { return sheet.GetTexture(name); }

        public void SetTextureScale(string name, Vector2 value)
        {
            var st = ScaleOffset(name);
            sheet.vectors[name + "_ST"] = new Vector4(value.x, value.y, st.z, st.w);
        }

        private Vector4 ScaleOffset(string name)
        {
            Vector4 st;
            return sheet.vectors.TryGetValue(name + "_ST", out st) ? st : new Vector4(1f, 1f, 0f, 0f);
        }
    }
}
