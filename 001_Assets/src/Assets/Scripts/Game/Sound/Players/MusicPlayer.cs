/*
 * Plays music events from SoundData on the UI sound container at the global volume times the music
 * volume.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Game.Sound.Players
{
    public class MusicPlayer : SoundEventPlayer
    {
        public MusicPlayer(SoundManager soundManager) : base(soundManager, soundManager.SoundData.VolumeSettings.GlobalVolume * soundManager.SoundData.VolumeSettings.MusicVolume) {
            IsCacheClipsEnable = false;
        }
        protected override void PlayShot(ISoundEvent soundEvent, Transform targetTransform)
        {
            // Clearing this player's clips before each shot makes a new track replace the current
            // one instead of playing over it.
            StopAndRemoveAudioClips();
            base.PlayShot(soundEvent, targetTransform);
        }

        public override void Play(string eventName)
        {
            if (eventName == null) throw new ArgumentNullException("eventName");

            var music = SoundData.GetMusic(eventName);

            PlayShot(music, SoundManager.UiSoundContainer);
        }
    }
}
