// Stand-in for the Unity engine: the named shader values a Material or MaterialPropertyBlock holds.
using System.Collections.Generic;

namespace UnityEngine
{
    internal sealed class PropertySheet
    {
        internal readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        internal readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        internal readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        internal bool isEmpty
        {
            get { return floats.Count == 0 && vectors.Count == 0 && textures.Count == 0; }
        }

        internal PropertySheet Copy()
        {
            var copy = new PropertySheet();
            foreach (var kv in floats) copy.floats[kv.Key] = kv.Value;
            foreach (var kv in vectors) copy.vectors[kv.Key] = kv.Value;
            foreach (var kv in textures) copy.textures[kv.Key] = kv.Value;
            return copy;
        }

        internal void SetColor(string name, Color value)
        {
            vectors[name] = new Vector4(value.r, value.g, value.b, value.a);
        }

        internal Color GetColor(string name)
        {
            Vector4 v;
            return vectors.TryGetValue(name, out v) ? new Color(v.x, v.y, v.z, v.w) : new Color(0f, 0f, 0f, 0f);
        }

        internal Vector4 GetVector(string name)
        {
            Vector4 v;
            return vectors.TryGetValue(name, out v) ? v : new Vector4(0f, 0f, 0f, 0f);
        }

        internal float GetFloat(string name)
        {
            float f;
            return floats.TryGetValue(name, out f) ? f : 0f;
        }

        internal Texture GetTexture(string name)
        {
            Texture t;
            return textures.TryGetValue(name, out t) ? t : null;
        }
    }
}
