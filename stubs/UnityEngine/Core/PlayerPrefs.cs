// Stand-in for the Unity engine: UnityEngine.PlayerPrefs, kept in PlayerPrefs.txt (JSON) in the user's data folder.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Unity's PlayerPrefs also has DeleteAll and getter overloads that take a default value; this
    /// stub has neither, so a missing key always gives an empty string, 0 or 0f.
    /// </summary>
    public static class PlayerPrefs
    {
        private sealed class Store
        {
            public Dictionary<string, string> Strings { get; set; }
            public Dictionary<string, int> Ints { get; set; }
            public Dictionary<string, float> Floats { get; set; }
        }

        private static readonly object s_Lock = new object();
        private static readonly JsonSerializerOptions s_Options = new JsonSerializerOptions
        {
            WriteIndented = true,
            NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowNamedFloatingPointLiterals
        };
        private static Dictionary<string, object> s_Values;
        private static string s_LoadedFrom;

        private static string FilePath
        {
            get { return Path.Combine(Application.DataFolder, "PlayerPrefs.txt"); }
        }

        private static Dictionary<string, object> Values
        {
            get
            {
                var path = FilePath;
                if (s_Values != null && s_LoadedFrom == path)
                    return s_Values;
                s_LoadedFrom = path;
                s_Values = new Dictionary<string, object>();
                if (!File.Exists(path))
                    return s_Values;
                var store = JsonSerializer.Deserialize<Store>(File.ReadAllText(path), s_Options);
                if (store == null)
                    return s_Values;
                foreach (var pair in store.Strings ?? new Dictionary<string, string>())
                    s_Values[pair.Key] = pair.Value;
                foreach (var pair in store.Ints ?? new Dictionary<string, int>())
                    s_Values[pair.Key] = pair.Value;
                foreach (var pair in store.Floats ?? new Dictionary<string, float>())
                    s_Values[pair.Key] = pair.Value;
                return s_Values;
            }
        }

        private static T Get<T>(string key, T defaultValue)
        {
            lock (s_Lock)
            {
                object value;
                return Values.TryGetValue(key, out value) && value is T ? (T)value : defaultValue;
            }
        }

        private static void Set(string key, object value)
        {
            lock (s_Lock)
                Values[key] = value;
        }

        public static string GetString(string key)
        {
            return Get(key, string.Empty);
        }

        public static void SetString(string key, string value)
        {
            Set(key, value ?? string.Empty);
        }

        public static int GetInt(string key)
        {
            return Get(key, 0);
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value);
        }

        public static float GetFloat(string key)
        {
            return Get(key, 0f);
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, value);
        }

        public static bool HasKey(string key)
        {
            lock (s_Lock)
                return Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            lock (s_Lock)
                Values.Remove(key);
        }

        public static void Save()
        {
            lock (s_Lock)
            {
                var store = new Store
                {
                    Strings = new Dictionary<string, string>(),
                    Ints = new Dictionary<string, int>(),
                    Floats = new Dictionary<string, float>()
                };
                foreach (var pair in Values)
                {
                    if (pair.Value is string)
                        store.Strings[pair.Key] = (string)pair.Value;
                    else if (pair.Value is int)
                        store.Ints[pair.Key] = (int)pair.Value;
                    else
                        store.Floats[pair.Key] = (float)pair.Value;
                }
                var path = FilePath;
                var temp = path + ".tmp";
                File.WriteAllText(temp, JsonSerializer.Serialize(store, s_Options));
                File.Move(temp, path, true);
            }
        }
    }
}
