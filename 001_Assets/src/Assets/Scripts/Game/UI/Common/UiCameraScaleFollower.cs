/*
 * Scales its object's x and y between minScale and maxScale according to where the camera
 * controller's zoom lies between its minimum and maximum zoom percentages. Rescale is subscribed
 * to Canvas.willRenderCanvases from Start until OnDestroy, so it runs before each canvas render.
 * It does nothing while no controller is set or the object itself is inactive.
 */
using Game.Tactical.View;
using System;
using UnityEngine;
using UnityEngine.UI;
using Utils = Assets.Scripts.Game.UI.Common.UiExtensions;

namespace Assets.Scripts.Game.UI.Common
{
    /// <summary>
    /// Rescale object depending of cameraSize.
    /// </summary>
    public class UiCameraScaleFollower : MonoBehaviour
    {
        [SerializeField]
        private CameraController cameraController;

        [SerializeField]
        private float minScale = 1;

        [SerializeField]
        private float maxScale = 1;

        private void Start()
        {
            UnityEngine.Canvas.willRenderCanvases += Rescale;
        }

        public void SetCameraController(CameraController controller)
        {
            if (controller == null)
            {
                throw new ArgumentNullException("controller");
            }

            this.cameraController = controller;
        }

        public void DropCameraController()
        {
            this.cameraController = null;
        }

        public void Rescale()
        {
            if (this.cameraController == null || !gameObject.activeSelf)
                return;

            // Clamping keeps the percentage within 0 to 1 even when the live zoom overshoots its
            // bounds.
            var zoomValue = Mathf.Clamp(this.cameraController.RealTimePercentZoom, this.cameraController.MinZoomPrc, this.cameraController.MaxZoomPrc);
            // Example: zoom 75 within 50 to 100 gives 0.5; with minScale 1 and maxScale 2 the
            // scale becomes 1.5.
            var percentage = (zoomValue - this.cameraController.MinZoomPrc) / (this.cameraController.MaxZoomPrc - this.cameraController.MinZoomPrc);

            var currentScale = transform.localScale;
            var newScale = this.minScale + (percentage * (this.maxScale - this.minScale));
            // Z scale is kept as it was.
            currentScale.x = currentScale.y = newScale;

            transform.localScale = currentScale;
        }

        private void OnDestroy()
        {
            cameraController = null;
            // Unsubscribing here stops the static event from calling into a destroyed object.
            UnityEngine.Canvas.willRenderCanvases -= Rescale;
        }
    }
}
