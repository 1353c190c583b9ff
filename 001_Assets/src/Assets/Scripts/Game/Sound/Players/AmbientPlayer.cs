/*
 * Plays ambient sound events at a volume fixed at construction: the global volume times the
 * ambient volume. Both Play overloads look an event up in SoundData and hand it to the inherited
 * PlayShot on the UI sound container. The screen overload does nothing for screens that have no
 * sound entry.
 */
using System;
using Assets.Scripts.Game.UI;

namespace Assets.Scripts.Game.Sound.Players
{
    public class AmbientPlayer : SoundEventPlayer
    {
        public AmbientPlayer(SoundManager soundManager) : base(soundManager, soundManager.SoundData.VolumeSettings.GlobalVolume * soundManager.SoundData.VolumeSettings.AmbientVolume) {
            IsCacheClipsEnable = false;
        }

        public void Play(UiScreen screen)
        {
            if (!SoundData.HasUiScreenSound(screen.ToString()))
                return;

            var uiScreenSound = SoundData.GetUiScreenSound(screen.ToString());
            var ambient = uiScreenSound.AnbientSoundEvent;

            // A screen entry with no ambient event stops and removes the clips this player already
            // started, instead of playing anything.
            if (ambient == null)
            {
                StopAndRemoveAudioClips();
                return;
            }

            SoundManager.Log.Info("Play Ambient for UiScreen: " + screen + " UiAudioSource: " + ambient.Id);

            PlayShot(ambient, SoundManager.UiSoundContainer);
        }

        public override void Play(string name)
        {
            if (name == null) throw new ArgumentNullException("name");

            var ambient = SoundData.GetAmbient(name);

            SoundManager.Log.Info("Play Ambient: " + name);

            PlayShot(ambient, SoundManager.UiSoundContainer);
        }
    }
}
