// Stand-in for the Unity engine: UnityEngine.Caching, the on-disk cache of downloaded asset bundles,
// one file per URL (without its query) and version hash, under Application.persistentDataPath.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class Caching
    {
        /// <summary>
        /// Fixed at true in this stub; Unity's Caching.ready reports whether its cache is ready.
        /// </summary>
        public static bool ready { get { return true; } }

        public static bool IsVersionCached(string url, Hash128 hash)
        {
            return File.Exists(PathFor(url, hash));
        }

        internal static bool TryRead(string url, Hash128 hash, out byte[] data)
        {
            string path = PathFor(url, hash);
            data = File.Exists(path) ? File.ReadAllBytes(path) : null;
            return data != null;
        }

        internal static void Write(string url, Hash128 hash, byte[] data)
        {
            string path = PathFor(url, hash);
            string temporary = path + "." + Guid.NewGuid().ToString("N");
            File.WriteAllBytes(temporary, data);
            File.Move(temporary, path, true);
        }

        private static string PathFor(string url, Hash128 hash)
        {
            string folder = Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "UnityCache")).FullName;
            int query = url.IndexOf('?');
            string key = (query < 0 ? url : url.Substring(0, query)) + "\n" + hash;
            using (SHA256 sha = SHA256.Create())
            {
                byte[] digest = sha.ComputeHash(Encoding.UTF8.GetBytes(key));
                return Path.Combine(folder, BitConverter.ToString(digest).Replace("-", string.Empty).ToLowerInvariant());
            }
        }
    }
}
