// Stand-in for the Unity engine: a camera keeps its projection settings and maps between world, viewport and
// screen with real perspective or orthographic maths from its transform and the Screen size; nothing is drawn.
namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (var camera in FindObjectsOfType<Camera>())
                {
                    if (!camera.isActiveAndEnabled) continue;
                    if (camera.gameObject.tag == "MainCamera") return camera;
                    // Falls back to the first active camera when none is tagged MainCamera; Unity
                    // returns null then.
                    if (first == null) first = camera;
                }
                return first;
            }
        }

        public bool orthographic { get; set; }

        public float orthographicSize { get; set; } = 5f;

        public float fieldOfView { get; set; } = 60f;

        public float nearClipPlane { get; set; } = 0.3f;

        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        public Rect pixelRect
        {
            get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); }
        }

        public float aspect
        {
            get
            {
                var pixels = pixelRect;
                return pixels.height > 0f ? pixels.width / pixels.height : 1f;
            }
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight = HalfHeightAt(local.z);
            float halfWidth = halfHeight * aspect;
            return new Vector3(0.5f + 0.5f * local.x / halfWidth, 0.5f + 0.5f * local.y / halfHeight, local.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var viewport = WorldToViewportPoint(position);
            var pixels = pixelRect;
            return new Vector3(pixels.x + viewport.x * pixels.width, pixels.y + viewport.y * pixels.height, viewport.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var pixels = pixelRect;
            float ndcX = 2f * (position.x - pixels.x) / pixels.width - 1f;
            float ndcY = 2f * (position.y - pixels.y) / pixels.height - 1f;
            float halfHeight = HalfHeightAt(position.z);
            var local = new Vector3(ndcX * halfHeight * aspect, ndcY * halfHeight, position.z);
            return transform.position + transform.rotation * local;
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            var origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            var direction = orthographic ? transform.rotation * Vector3.forward : origin - transform.position;
            return new Ray(origin, direction);
        }

        private float HalfHeightAt(float depth)
        {
            return orthographic ? orthographicSize : depth * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        }
    }
}
