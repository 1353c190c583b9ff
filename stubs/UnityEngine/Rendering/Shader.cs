// Stand-in for the Unity engine: shaders are names; global shader values are kept by name.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        private static readonly PropertySheet globals = new PropertySheet();

        internal Shader()
        {
        }

        /// <summary>
        /// Any name gives back a kept shader, never null; Unity returns null for a name it does not
        /// know.
        /// </summary>
        public static Shader Find(string name)
        {
            Shader shader;
            if (!shaders.TryGetValue(name, out shader))
            {
                shader = new Shader();
                shader.name = name;
                shaders[name] = shader;
            }
            return shader;
        }

        public static void SetGlobalColor(string name, Color value) { globals.SetColor(name, value); }

        public static void SetGlobalVector(string name, Vector4 value) { globals.vectors[name] = value; }
    }
}
