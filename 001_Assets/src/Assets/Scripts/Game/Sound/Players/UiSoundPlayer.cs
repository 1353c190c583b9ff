/*
 * Turns UI action names into sounds by playing the named action's sound source as a shot under the
 * UI sound container at zero offset.
 */
using System;

namespace Assets.Scripts.Game.Sound.Players
{
    public class UiSoundPlayer : SoundEventPlayer
    {
        public UiSoundPlayer(SoundManager soundManager)
            : base(soundManager, soundManager.SoundData.VolumeSettings.GlobalVolume * soundManager.SoundData.VolumeSettings.UiVolume)
        {

        }

        public void Play(UiSound action)
        {
            Play(action.ToString());
        }
        public override void Play(string eventName)
        {
            if (eventName == null) throw new ArgumentNullException("eventName");
            var uiAction = SoundData.GetUiAction(eventName);
            var source = uiAction.SoundSource;
            // An action without a resolved sound source is logged as a warning and skipped instead
            // of throwing.
            if (source == null)
            {
                SoundManager.Log.Warn("PlayUiSound UiAction: " + eventName + "But UiAudioSource is Null check it");
                return;
            }
            PlayShot(source, SoundManager.UiSoundContainer);
        }
    }
}
