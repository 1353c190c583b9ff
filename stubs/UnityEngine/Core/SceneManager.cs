// Stand-in for the Unity engine: UnityEngine.SceneManagement. Scenes hold no content here: loading one unloads every
// root object not kept by DontDestroyOnLoad, at the start of the next frame.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        private readonly string m_Name;

        internal Scene(string name)
        {
            this.m_Name = name;
        }

        public string name
        {
            get { return this.m_Name ?? string.Empty; }
        }
    }

    public static class SceneManager
    {
        private static readonly List<KeyValuePair<string, AsyncOperation>> s_Pending = new List<KeyValuePair<string, AsyncOperation>>();
        private static Scene s_Active;

        public static Scene GetActiveScene()
        {
            return s_Active;
        }

        public static void LoadScene(string sceneName)
        {
            LoadSceneAsync(sceneName);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var operation = new AsyncOperation();
            s_Pending.Add(new KeyValuePair<string, AsyncOperation>(sceneName, operation));
            return operation;
        }

        internal static void ProcessPendingLoads()
        {
            if (s_Pending.Count == 0)
                return;
            var pending = s_Pending.ToArray();
            s_Pending.Clear();
            foreach (var load in pending)
            {
                Lifecycle.DestroyScene(true);
                s_Active = new Scene(load.Key);
                load.Value.Complete();
            }
        }

        internal static void Clear()
        {
            s_Pending.Clear();
            s_Active = default(Scene);
        }
    }
}
