// Stand-in for the Unity engine: a collider is a box (a unit box under its transform) that rays can hit;
// there is no physics simulation, so trigger and collision messages are never sent.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        public bool isTrigger { get; set; }

        /// <summary>
        /// Always a unit box carried into world space by the transform, whatever kind of collider
        /// this is; in Unity the bounds follow the collider's own shape, center and size.
        /// </summary>
        public Bounds bounds { get { return BoundsUtil.ToWorld(transform, BoundsUtil.Unit); } }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            var box = bounds;
            Vector3 origin = ray.origin, direction = ray.direction.normalized;
            float near = 0f, far = maxDistance;
            int axis = -1;
            float side = 0f;
            for (int i = 0; i < 3; i++)
            {
                float o = Axis(origin, i), d = Axis(direction, i), min = Axis(box.min, i), max = Axis(box.max, i);
                if (System.Math.Abs(d) < 1e-8f)
                {
                    if (o < min || o > max) return false;
                    continue;
                }
                float t1 = (min - o) / d, t2 = (max - o) / d, s = -1f;
                if (t1 > t2)
                {
                    float swap = t1;
                    t1 = t2;
                    t2 = swap;
                    s = 1f;
                }
                if (t1 > near)
                {
                    near = t1;
                    axis = i;
                    side = s;
                }
                if (t2 < far) far = t2;
                if (near > far) return false;
            }
            if (axis < 0) return false;
            var normal = new Vector3(axis == 0 ? side : 0f, axis == 1 ? side : 0f, axis == 2 ? side : 0f);
            hitInfo = new RaycastHit(this, origin + direction * near, normal, near);
            return true;
        }

        private static float Axis(Vector3 v, int i)
        {
            return i == 0 ? v.x : i == 1 ? v.y : v.z;
        }
    }
}
