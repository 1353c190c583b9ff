/*
 * Unity behaviour that builds a UiManager in Init and forwards frame updates, focus changes and
 * pause changes to it. Until Init has run, all of these forwards are skipped. Focus changes also
 * re-enable or disable ads, but only after the ads helper reports that it has been initialized.
 */
using Ads;
using UnityEngine;

namespace Assets.Scripts.Game.UI
{
    public class GameInstance : MonoBehaviour
    {
        [System.NonSerialized] public UiManager UiManager;

        /// <summary>
        /// A null argument throws before anything is built. Calling Init again replaces the current
        /// manager.
        /// </summary>
        public void Init(GameSettings gameSettings)
        {
            if (gameSettings == null)
                throw new System.ArgumentNullException("gameSettings");

            UiManager = new UiManager(gameSettings);
        }

        private void OnApplicationFocus(bool hasFocus)
        {
            if (UiManager != null)
                UiManager.OnApplicationFocus(hasFocus);

            // The UiManager is told about the focus change before this check, so it is notified
            // even when the ads step is skipped.
            if (!AdsHelper.IsInited())
                return;

            if (hasFocus)
                AdsHelper.ReEnable();
            else
                AdsHelper.Disable();
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            if (UiManager != null)
                UiManager.OnApplicationPause(pauseStatus);
        }

        private void Update()
        {
            if (UiManager != null)
                UiManager.Update();
        }
    }
}
