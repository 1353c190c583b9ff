// Stand-in for the Unity engine: UnityEngine.EventSystems.RaycastResult.
namespace UnityEngine.EventSystems
{
    public struct RaycastResult
    {
        public GameObject gameObject;
        public float distance;
        public int index;
        public int depth;
        public int sortingOrder;
        public Vector2 screenPosition;

        /// <summary>
        /// Unity also requires a raycaster module here, and this stub checks the object only.
        /// </summary>
        public bool isValid
        {
            get { return this.gameObject != null; }
        }
    }
}
