// Stand-in for the Unity engine: UnityEngine.UI.GraphicRaycaster. Hits the raycast-target graphics of its canvas
// whose rectangles contain the pointer, topmost (last drawn) first. With no layout pass every blank object covers its
// parent, so where the input names the object under the pointer, the hits are that object and the ones it lies on.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : UIBehaviour
    {
        public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            Canvas canvas = this.GetComponent<Canvas>();
            if (canvas == null)
                return;
            GameObject pointed = eventData.pointerCurrentRaycast.gameObject;
            if (pointed != null)
            {
                List<RaycastResult> hits = new List<RaycastResult>();
                for (Transform t = pointed.transform; t != null; t = t.parent)
                {
                    hits.Add(new RaycastResult { gameObject = t.gameObject, sortingOrder = canvas.sortingOrder, screenPosition = eventData.position });
                    if (t == this.transform)
                    {
                        resultAppendList.AddRange(hits);
                        break;
                    }
                }
                return;
            }
            Camera cam = canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : canvas.worldCamera;
            Graphic[] graphics = this.GetComponentsInChildren<Graphic>(false);
            for (int depth = graphics.Length - 1; depth >= 0; depth--)
            {
                Graphic graphic = graphics[depth];
                if (!graphic.raycastTarget || !graphic.isActiveAndEnabled || graphic.rectTransform == null
                    || !CanvasGroup.Allows(graphic.transform, false)
                    || !RectTransformUtility.RectangleContainsScreenPoint(graphic.rectTransform, eventData.position, cam))
                    continue;
                RaycastResult result = new RaycastResult();
                result.gameObject = graphic.gameObject;
                result.depth = depth;
                result.index = resultAppendList.Count;
                result.sortingOrder = canvas.sortingOrder;
                result.screenPosition = eventData.position;
                resultAppendList.Add(result);
            }
        }
    }
}
