/*
 * Toggles global audio mute from a button and shows a matching on or muted icon. A click zeroes
 * AudioListener volume after remembering it in a static field, or restores the remembered level,
 * then hands the new volume to the game's custom state under "SoundVolume". During the tutorial
 * the button also gets its own raycaster and sorted canvas.
 */
namespace Assets.Scripts.Game.UI.Custom.Buttons
{
    using Assets.Scripts.Game.Sound;
    using Assets.Scripts.Game.UI.Common.Buttons;

    using UnityEngine;
    using UnityEngine.UI;

    public class UiSoundButton : UiButton
    {
        [SerializeField]
        private Image icon;

        [SerializeField]
        private Sprite onSprite;

        [SerializeField]
        private Sprite mutedIcon;

        /// <summary>
        /// Shared by every instance and starts at 1, so unmuting restores full volume if nothing
        /// was muted here first. Example: at 0.6, a click stores 0.6 and sets 0; the next click
        /// sets 0.6 again.
        /// </summary>
        private static float volume = 1;

        private void Start()
        {
            // Set before any click so the icon reflects a volume changed elsewhere.
            this.UpdateIcon();
            onClick.AddListener(this.OnClick);

            if (!UiTutorial.IsTutorial)
            {
                return;
            }
            
            // During the tutorial, its own canvas with sorting order 50 draws and accepts clicks
            // above other UI; the raycaster makes it clickable and brings the canvas it requires.
            this.gameObject.AddComponent<GraphicRaycaster>();
            var canvas = this.gameObject.GetComponent<Canvas>();
            if (canvas != null)
            {
                canvas.overrideSorting = true;
                canvas.sortingOrder = 50;
            }
        }

        private void OnClick()
        {
            if (AudioListener.volume > 0)
            {
                volume = AudioListener.volume;
                AudioListener.volume = 0;
            }
            else
            {
                AudioListener.volume = volume;
            }

            // Records 0 while muted, otherwise the restored level.
            FindObjectOfType<GameInstance>().UiManager.CustomState.SetCustomState("SoundVolume", AudioListener.volume, true);
            
            SoundManager.PlayUiSound(UiSound.MapMenuIconsClick);
            this.UpdateIcon();
        }

        private void UpdateIcon()
        {
            // Any positive volume, however small, shows the on sprite.
            if (AudioListener.volume > 0)
            {
                icon.sprite = onSprite;
            }
            else
            {
                icon.sprite = mutedIcon;
            }

        }

    }
}
