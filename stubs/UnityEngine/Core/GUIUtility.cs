// Stand-in for the Unity engine: UnityEngine.GUIUtility. The clipboard is a string kept in memory.
namespace UnityEngine
{
    public static class GUIUtility
    {
        public static string systemCopyBuffer { get; set; }
    }
}
