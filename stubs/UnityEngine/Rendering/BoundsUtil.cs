// Stand-in for the Unity engine: the world-space box around a local box under a transform.
namespace UnityEngine
{
    internal static class BoundsUtil
    {
        internal static Bounds ToWorld(Transform t, Bounds local)
        {
            Vector3 min = local.min, max = local.max;
            var world = new Bounds(t.TransformPoint(local.center), Vector3.zero);
            for (int i = 0; i < 8; i++)
            {
                var corner = new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z);
                world.Encapsulate(t.TransformPoint(corner));
            }
            return world;
        }

        internal static Bounds Unit { get { return new Bounds(Vector3.zero, Vector3.one); } }
    }
}
