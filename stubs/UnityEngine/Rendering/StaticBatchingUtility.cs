// Stand-in for the Unity engine: static batching; with no renderer there is nothing to batch.
namespace UnityEngine
{
    public static class StaticBatchingUtility
    {
        public static void Combine(GameObject staticBatchRoot)
        {
        }
    }
}
