/*
 * Keeps this UI object placed over a target just before canvases render, hooking
 * Canvas.willRenderCanvases in Start and unhooking it in OnDestroy. The target is either a world
 * Transform, projected through a camera to a screen point, or a UI Transform whose position is
 * copied; setting one clears the other. After the object is placed, shiftUi is added in local
 * space.
 */
namespace Assets.Scripts.Game.UI.Common
{
    using UnityEngine.UI;

    using UnityEngine;

    public class UiRectTransformFollower : MonoBehaviour
    {
        [SerializeField]
        private Transform transformToFollow;

        [SerializeField]
        private Transform uiTransformToFollow;

        [SerializeField]
        private Camera rectTransformCamera;

        [SerializeField]
        private Vector2 shiftUi = Vector2.zero;
        
        [SerializeField]
        private Vector3 shift3D = Vector3.zero;

        public Transform TransformToFollow
        {
            get { return this.transformToFollow; }
        }

        public Transform UiTransformToFollow
        {
            get { return this.uiTransformToFollow; }
        }

        public Vector2 ShiftUi
        {
            get { return shiftUi; }
        }

        private void Start()
        {
            if (this.rectTransformCamera == null)
            {
                // Falls back to the main camera when none was assigned in the inspector.
                this.rectTransformCamera = Camera.main;
            }

            UnityEngine.Canvas.willRenderCanvases += Move;
        }

        public void SetTransformToFollow(Transform tr, Camera cam = null)
        {
            this.transformToFollow = tr;
            this.uiTransformToFollow = null;

            // A missing camera selects Camera.main, so the camera-less branch of
            // GetPositionInScreenCoordinates runs only if Camera.main is also null.
            this.rectTransformCamera = cam ?? Camera.main;

            if (this.TransformToFollow == null)
            {
                return;
            }

            // Places the object at once instead of waiting for the next canvas render.
            Move();
        }

        public void SetUiTransformToFollow(Transform tr)
        {
            this.uiTransformToFollow = tr;
            this.transformToFollow = null;


            if (this.uiTransformToFollow == null)
            {
                return;
            }

            Move();
        }

        public void Move()
        {
            // Checks activeSelf only, so an object hidden by an inactive parent still moves.
            if (!this.gameObject.activeSelf || (this.transformToFollow == null && this.uiTransformToFollow == null))
            {
                return;
            }

            var newPosition = new Vector3();

            if (this.transformToFollow != null)
            {
                if (!GetPositionInScreenCoordinates(out newPosition))
                {
                    return;
                }
            }
            else if (this.uiTransformToFollow != null)
            {
                newPosition = this.uiTransformToFollow.position;
            }   

            transform.position = newPosition;

            // The world position is set first and then read back as localPosition, so shiftUi acts
            // in the parent's space: a shift of (0, 20) lifts the object 20 local units above the
            // target.
            newPosition = transform.localPosition;

            if (ShiftUi != Vector2.zero)
            {
                newPosition.x += ShiftUi.x;
                newPosition.y += ShiftUi.y;

                transform.localPosition = newPosition;
            }


        }

        public bool GetPositionInScreenCoordinates(out Vector3 screenPosition)
        {
            screenPosition = new Vector3();

            if (this.TransformToFollow == null)
            {
                return false;
            }

            var position = this.TransformToFollow.transform.position;
            // The x and y of shift3D are added in world space before projection; z is added only
            // when a camera projects the point.
            position.x += this.shift3D.x;
            position.y += this.shift3D.y;

            if (this.rectTransformCamera != null)
            {
                position.z += this.shift3D.z; 
                screenPosition = this.rectTransformCamera.WorldToScreenPoint(position);
            }
            else
            {
                // Without a camera, world x and y are used directly as the screen position, with z
                // forced to 0.
                screenPosition = position;
                screenPosition.z = 0;
            }

            return true;
        }

        /// <summary>
        /// The overload is picked by argument type: a Vector3 sets the world shift and a Vector2
        /// the local UI shift.
        /// </summary>
        public void SetOffset(Vector3 offset3d)
        {
            this.shift3D = offset3d;
        }

        public void SetOffset(Vector2 offsetUi)
        {
            this.shiftUi = offsetUi;
        }

        private void OnDestroy()
        {
            UnityEngine.Canvas.willRenderCanvases -= Move;
        }
    }
}
