/*
 * Button handler whose GameObject hides itself in Start; a click plays the map-menu click sound
 * and then calls UpdateIcon.
 */
namespace Assets.Scripts.Game.UI.Custom.Buttons
{
    using Assets.Scripts.Game.Sound;
    using Assets.Scripts.Game.UI.Common;
    using Assets.Scripts.Game.UI.Custom.Buttons;

    using UnityEngine;
    using UnityEngine.UI;

    public class UiFullscreenButton : MonoBehaviour
    {
        [SerializeField]
        private Image icon;

        [SerializeField]
        private Sprite toFullscreen;

        [SerializeField]
        private Sprite toExitFullscreen;

        private void Start()
        {
            // Start runs only once, so an object enabled again later stays visible.
            this.gameObject.Disable();
        }

        public void OnFullScreenClickedClick()
        {
            SoundManager.PlayUiSound(UiSound.MapMenuIconsClick);

            this.UpdateIcon();
        }

        private void UpdateIcon()
        {
        }

    }
}
