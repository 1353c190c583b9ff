// Stand-in for the Unity engine: UnityEngine.SceneManagement. Scenes hold no content here: loading one unloads every
// root object not kept by DontDestroyOnLoad, at the start of the next frame.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        private static readonly List<KeyValuePair<string, AsyncOperation>> s_Pending = new List<KeyValuePair<string, AsyncOperation>>();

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
                load.Value.Complete();
            }
        }

        internal static void Clear()
        {
            s_Pending.Clear();
        }
    }
}
