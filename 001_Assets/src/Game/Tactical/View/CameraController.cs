/*
 * Moves a camera by tracking a focus point and placing the camera a zoom-dependent distance behind
 * it along its forward axis. Update handles mouse dragging, eases the zoom toward its target
 * percent and pulls the focus toward a followed transform. LateUpdate then positions the camera
 * from the resulting focus and distance. Starting a drag clears the follow target, and zoom
 * percents map linearly from nearDistance to farDistance.
 */
using System;
using UnityEngine;

namespace Game.Tactical.View
{
    [RequireComponent(typeof(Camera))]
    public class CameraController : MonoBehaviour
    {
        public Camera mainCamera;
        public float MinZoomPrc = 0f;
        public float MaxZoomPrc = 100f;
        public float nearDistance = 8f;
        public float farDistance = 30f;
        public float zoomSpeed = 100f;
        public float followSharpness = 5f;
        public float dragThreshold = 10f;

        private Vector3 _focus;
        private Transform _target;
        private bool _stayOnTarget;
        private Action _onZoomComplete;
        private bool _pointerDown;
        private Vector3 _pointerStart;
        private Vector3 _pointerLast;

        public bool LockDragging { get; set; }
        public bool IsDragging { get; private set; }
        public float CurrentPercentZoom { get; private set; }
        public float RealTimePercentZoom { get; private set; }

        private void Awake()
        {
            if (mainCamera == null)
                mainCamera = GetComponent<Camera>();
            // Both zooms start at MaxZoomPrc and the focus is placed that distance ahead, so the
            // first LateUpdate leaves the camera where it was put.
            CurrentPercentZoom = RealTimePercentZoom = MaxZoomPrc;
            _focus = transform.position + transform.forward * Distance(RealTimePercentZoom);
        }

        public void Follow(Transform target, bool stayOnTarget = true)
        {
            _target = target;
            // With stayOnTarget false, the target is dropped once the focus comes within 0.01
            // units of it.
            _stayOnTarget = stayOnTarget;
        }

        public void ZoomToPercentValue(float percent, Action onComplete = null)
        {
            CurrentPercentZoom = Mathf.Clamp(percent, MinZoomPrc, MaxZoomPrc);
            // A new call replaces any pending callback, and that replaced callback never runs.
            _onZoomComplete = onComplete;
        }

        public bool InVisible(Vector3 worldPosition)
        {
            var viewport = mainCamera.WorldToViewportPoint(worldPosition);
            // A z above zero means the point is in front of the camera.
            return viewport.z > 0f && viewport.x >= 0f && viewport.x <= 1f && viewport.y >= 0f && viewport.y <= 1f;
        }

        private void Update()
        {
            UpdateDrag();

            // Moves at zoomSpeed percent per second, so at 100 a zoom from 100 to 0 takes one
            // second.
            RealTimePercentZoom = Mathf.MoveTowards(RealTimePercentZoom, CurrentPercentZoom, zoomSpeed * Time.deltaTime);
            if (RealTimePercentZoom == CurrentPercentZoom && _onZoomComplete != null)
            {
                // The callback is cleared before it is called, so a callback that starts another
                // zoom keeps its own new callback.
                var onComplete = _onZoomComplete;
                _onZoomComplete = null;
                onComplete();
            }

            if (_target != null)
            {
                // Each frame covers that fraction of the remaining gap; at sharpness 5 and
                // 0.02-second frames that is 10 percent.
                _focus = Vector3.Lerp(_focus, _target.position, Mathf.Clamp01(followSharpness * Time.deltaTime));
                if (!_stayOnTarget && (_focus - _target.position).sqrMagnitude < 0.0001f)
                    _target = null;
            }
        }

        private void LateUpdate()
        {
            var distance = Distance(RealTimePercentZoom);
            // Runs after Update, so the camera uses this frame's focus and zoom.
            transform.position = _focus - transform.forward * distance;
            // Makes the orthographic half-height match what the field of view spans at that
            // distance; 30 units at 60 degrees gives about 17.3.
            if (mainCamera.orthographic)
                mainCamera.orthographicSize = distance * Mathf.Tan(mainCamera.fieldOfView * 0.5f * Mathf.Deg2Rad);
        }

        private void UpdateDrag()
        {
            var pointer = Input.mousePosition;
            if (Input.GetMouseButtonDown(0))
            {
                _pointerDown = true;
                _pointerStart = _pointerLast = pointer;
            }

            // A drag starts only after the pointer moves more than dragThreshold pixels from where
            // it was pressed.
            if (_pointerDown && !LockDragging && !IsDragging && (pointer - _pointerStart).magnitude > dragThreshold)
            {
                IsDragging = true;
                _target = null;
            }

            if (IsDragging)
            {
                // Shifts the focus by the ground distance between the pointer positions, so the
                // ground point under the cursor stays under it.
                _focus += GroundPoint(_pointerLast) - GroundPoint(pointer);
                _pointerLast = pointer;
            }

            // LockDragging also ends the press, so lifting the lock mid-press does not resume a
            // drag until the next press.
            if (Input.GetMouseButtonUp(0) || LockDragging)
            {
                _pointerDown = false;
                IsDragging = false;
            }
        }

        private Vector3 GroundPoint(Vector3 screenPosition)
        {
            var ray = mainCamera.ScreenPointToRay(screenPosition);
            float enter;
            // Intersects the ray with a horizontal plane through the focus; a ray that misses the
            // plane yields the focus itself.
            return new Plane(Vector3.up, _focus).Raycast(ray, out enter) ? ray.GetPoint(enter) : _focus;
        }

        private float Distance(float percent)
        {
            // Percent 0 gives nearDistance and 100 gives farDistance; 50 with the defaults gives
            // 19. Mathf.Lerp clamps, so percents outside 0 to 100 stop at the ends.
            return Mathf.Lerp(nearDistance, farDistance, percent / 100f);
        }
    }
}
