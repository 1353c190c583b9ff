// Stand-in for the Unity engine: a rigidbody keeps its settings and velocity; forces change the velocity
// at once, and there is no simulation step that moves it.
namespace UnityEngine
{
    public sealed class Rigidbody : Component
    {
        private const float FixedStep = 0.02f;

        public Vector3 velocity { get; set; }

        public float mass { get; set; } = 1f;

        public bool useGravity { get; set; } = true;

        public bool isKinematic { get; set; }

        public bool detectCollisions { get; set; } = true;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            switch (mode)
            {
                case ForceMode.Force:
                    velocity += force * (FixedStep / mass);
                    break;
                case ForceMode.Acceleration:
                    velocity += force * FixedStep;
                    break;
                case ForceMode.Impulse:
                    velocity += force * (1f / mass);
                    break;
                case ForceMode.VelocityChange:
                    velocity += force;
                    break;
            }
        }
    }
}
