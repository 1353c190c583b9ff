// Stand-in for the Unity engine: UnityEngine.RectTransformUtility (screen point to rectangle plane).
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector3.zero;
            // With no camera this stub starts the ray one unit in front of the rectangle's own
            // depth, while Unity starts it at a fixed z of -100.
            Ray ray = cam != null
                ? cam.ScreenPointToRay(screenPoint)
                : new Ray(new Vector3(screenPoint.x, screenPoint.y, rect.position.z - 1f), Vector3.forward);
            Plane plane = new Plane(rect.rotation * Vector3.back, rect.position);
            float distance;
            if (!plane.Raycast(ray, out distance))
                return false;
            worldPoint = ray.GetPoint(distance);
            return true;
        }

        internal static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector3 worldPoint;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out worldPoint))
                return false;
            return rect.rect.Contains(rect.InverseTransformPoint(worldPoint));
        }
    }
}
