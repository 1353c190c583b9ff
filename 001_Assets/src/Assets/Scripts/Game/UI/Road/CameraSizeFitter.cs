/*
 * Sizes an orthographic camera so a background sprite fits the screen, in edit mode as well as
 * play mode. UpdateSize runs on Start and again from LateUpdate whenever the screen size differs
 * from the w and h it last stored. Unless oldRenderMode is set, it also scales by the orthographic
 * size of the camera found by the name UiCamera in Awake.
 */
namespace Assets.Scripts.Game.UI.Road
{
    using UnityEngine;

    [ExecuteInEditMode]
    [RequireComponent(typeof(Camera))]
    public class CameraSizeFitter : MonoBehaviour
    {
       [SerializeField]
        private SpriteRenderer background;

        [SerializeField]
        private bool oldRenderMode;

        [SerializeField]
        private bool needToRescale;

        private int h;

        private int w;

        private Camera cachedCamera;
        private Camera uiCamera;

        private void Awake()
        {
            uiCamera = GameObject.Find("UiCamera").GetComponent<Camera>();
            this.cachedCamera = this.GetComponent<Camera>();
        }

        public void Start()
        {
            this.UpdateSize();
        }

        public void LateUpdate()
        {
            if (w != Screen.width || h != Screen.height)
            {
                this.UpdateSize();
            }
        }

        private void UpdateSize()
        {
            this.transform.localScale = Vector3.one;
            this.transform.localPosition = Vector3.zero;
            this.w = Screen.width;
            this.h = Screen.height;
            // Always the long side over the short, so never below 1: 1920x1080 and 1080x1920 both
            // give about 1.778.
            float aspectRatio = (w <= h) ? ((float)this.h / (float)this.w) : ((float)this.w / (float)this.h);
            float extents = background != null ? this.background.bounds.extents.y : 4f;
            // For 1.778 this is Lerp(1, 2, 0.4375) = 1.4375; a square screen gives 1 and very long
            // screens approach 2.
            float UiY = Mathf.Lerp(1f, 2f, 1f - 1f/aspectRatio);
            float scaleY = 0f;
            if (aspectRatio >= 2f)
            {
                // Extra stretch only past 2:1, e.g. 2340x1080 gives about 0.167; Lerp clamps, so
                // ratios of 3 and above give 1.
                scaleY = Mathf.Lerp(0f, 1f, aspectRatio - 2f);
            }
            if (!this.oldRenderMode)
            {
                extents = extents * uiCamera.orthographicSize * (UiY + scaleY);
                this.transform.localScale = Vector3.one * (1 + scaleY) * (this.needToRescale ? 10 : 1);
            }
            float size = (extents / aspectRatio - 0.02f) *
                this.cachedCamera.rect.width * (this.needToRescale ? 10 : 1);
            // Abs keeps the orthographic size non-negative.
            this.cachedCamera.orthographicSize = Mathf.Abs(size);
        }
    }
}
