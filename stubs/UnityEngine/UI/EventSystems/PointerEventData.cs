// Stand-in for the Unity engine: UnityEngine.EventSystems.PointerEventData.
namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Unity's version also carries members such as delta, dragging and pointerId.
    /// </summary>
    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public InputButton button { get; set; }

        public Vector2 position { get; set; }

        public Vector2 pressPosition { get; set; }

        public int clickCount { get; set; }

        public GameObject pointerEnter { get; set; }

        public GameObject pointerPress { get; set; }

        public RaycastResult pointerCurrentRaycast { get; set; }
    }
}
