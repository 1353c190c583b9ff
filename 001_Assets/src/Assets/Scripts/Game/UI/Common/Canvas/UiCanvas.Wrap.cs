/*
 * Lifts chosen child objects above the rest of a canvas by giving each one its own sorting Canvas.
 */
namespace Assets.Scripts.Game.UI.Common.Canvas
{
    using UnityEngine;

    public partial class UiCanvas
    {
        protected void WrapElementsToCanvasWithoutRaycast(params GameObject[] gameObjects)
        {
            foreach (var go in gameObjects)
            {
                if (go == null || this.WrappedElements.Contains(go))
                {
                    continue;
                }

                // An existing Canvas is reused and only a missing one is added; no
                // GraphicRaycaster is added in either case.
                var canvas = go.GetComponent<UnityEngine.Canvas>();
                if (canvas == null)
                {
                    canvas = go.AddComponent<UnityEngine.Canvas>();
                }

                canvas.overrideSorting = true;
                // The counter is incremented before use, so starting at 5 two new objects get 6
                // and 7; skipped objects consume no order.
                SorterOrder++;
                canvas.sortingOrder = SorterOrder;
                // Recording the object makes later calls skip it, so it keeps its first sorting
                // order.
                this.WrappedElements.Add(go);
            }
        }
    }
}
