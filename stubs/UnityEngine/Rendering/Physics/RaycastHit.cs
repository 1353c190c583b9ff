// Stand-in for the Unity engine: where a ray hit a collider.
namespace UnityEngine
{
    public struct RaycastHit
    {
        private readonly Collider hitCollider;
        private readonly Vector3 hitPoint;
        private readonly Vector3 hitNormal;
        private readonly float hitDistance;

        internal RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance)
        {
            hitCollider = collider;
            hitPoint = point;
            hitNormal = normal;
            hitDistance = distance;
        }

        public Collider collider { get { return hitCollider; } }

        /// <summary>
        /// Always the collider's own transform; Unity gives the transform of the attached rigidbody
        /// when there is one.
        /// </summary>
        public Transform transform { get { return hitCollider != null ? hitCollider.transform : null; } }

        public Vector3 point { get { return hitPoint; } }

        public Vector3 normal { get { return hitNormal; } }

        public float distance { get { return hitDistance; } }
    }
}
