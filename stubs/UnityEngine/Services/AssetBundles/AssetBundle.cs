// Stand-in for the Unity engine: UnityEngine.AssetBundle. There is no art, so a bundle file is read as the
// JSON description of its contents ({"name": ..., "assets": [paths]}, the shape of a manifest entry); scene
// paths end in ".unity". Loading an asset answers the same blank placeholder Resources.Load makes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private static readonly Dictionary<string, string> typeByExtension = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { ".prefab", "GameObject" }, { ".controller", "RuntimeAnimatorController" }, { ".overrideController", "AnimatorOverrideController" },
            { ".wav", "AudioClip" }, { ".mp3", "AudioClip" }, { ".ogg", "AudioClip" }, { ".png", "Texture2D" }, { ".jpg", "Texture2D" },
            { ".tga", "Texture2D" }, { ".psd", "Texture2D" }, { ".mat", "Material" }, { ".anim", "AnimationClip" }, { ".shader", "Shader" },
            { ".ttf", "Font" }, { ".otf", "Font" }
        };

        private readonly List<string> assetPaths = new List<string>();
        private readonly List<string> scenePaths = new List<string>();
        private readonly List<Object> loaded = new List<Object>();

        private AssetBundle()
        {
        }

        public bool isStreamedSceneAssetBundle { get { return scenePaths.Count > 0; } }

        internal static AssetBundle FromBytes(string url, byte[] data)
        {
            AssetBundle bundle = new AssetBundle();
            string path = url.Split('?')[0];
            bundle.name = path.Substring(path.LastIndexOf('/') + 1);
            try
            {
                using (JsonDocument document = JsonDocument.Parse(data))
                {
                    JsonElement element;
                    if (document.RootElement.TryGetProperty("name", out element) && element.ValueKind == JsonValueKind.String)
                        bundle.name = element.GetString();
                    if (document.RootElement.TryGetProperty("assets", out element) && element.ValueKind == JsonValueKind.Array)
                    {
                        foreach (JsonElement asset in element.EnumerateArray())
                            bundle.AddPath(asset.GetString());
                    }
                }
            }
            catch (Exception e)
            {
                // Bytes that are not such JSON still produce a bundle, named after the last URL
                // segment and holding no assets; Unity fails to load a bundle from them.
                if (!(e is JsonException || e is InvalidOperationException || e is ArgumentException))
                    throw;
            }
            return bundle;
        }

        public string[] GetAllAssetNames()
        {
            return assetPaths.Select(p => p.ToLowerInvariant()).ToArray();
        }

        public string[] GetAllScenePaths()
        {
            return scenePaths.ToArray();
        }

        public bool Contains(string name)
        {
            return Find(name) != null;
        }

        public Object LoadAsset(string name)
        {
            return LoadAsset(name, typeof(Object));
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return (T)LoadAsset(name, typeof(T));
        }

        public Object LoadAsset(string name, Type type)
        {
            if (name == null)
                throw new ArgumentNullException("name");
            string path = Find(name);
            // A name the bundle does not list is added to it and loaded as a placeholder, while
            // Unity returns null for an asset the bundle does not hold.
            if (path == null)
            {
                path = name;
                AddPath(name);
            }
            string extension = Path.GetExtension(path);
            string typeName;
            if (type == typeof(Object) && typeByExtension.TryGetValue(extension, out typeName))
                type = typeof(Object).Assembly.GetType("UnityEngine." + typeName) ?? type;
            Object asset = Resources.Load(extension.Length > 0 ? path.Substring(0, path.Length - extension.Length) : path, type);
            if (asset != null && !loaded.Contains(asset))
                loaded.Add(asset);
            return asset;
        }

        public AssetBundleRequest LoadAssetAsync(string name)
        {
            // The asset is loaded here, before the request object is made; Unity loads it in the
            // background over later frames.
            return new AssetBundleRequest(LoadAsset(name));
        }

        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object
        {
            return new AssetBundleRequest(LoadAsset<T>(name));
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                foreach (Object asset in loaded)
                {
                    if (asset)
                        Lifecycle.DestroyNow(asset);
                }
            }
            loaded.Clear();
            Lifecycle.DestroyNow(this);
        }

        private void AddPath(string path)
        {
            if (string.IsNullOrEmpty(path))
                return;
            List<string> list = path.EndsWith(".unity", StringComparison.OrdinalIgnoreCase) ? scenePaths : assetPaths;
            if (!list.Contains(path))
                list.Add(path);
        }

        private string Find(string name)
        {
            return assetPaths.FirstOrDefault(p => string.Equals(p, name, StringComparison.OrdinalIgnoreCase)
                || string.Equals(Path.GetFileNameWithoutExtension(p), name, StringComparison.OrdinalIgnoreCase)
                || string.Equals(Path.ChangeExtension(p, null), name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
