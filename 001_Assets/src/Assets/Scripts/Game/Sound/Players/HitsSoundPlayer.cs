/*
 * Plays hit sounds at the global volume times the hits volume, looking events up in SoundData by
 * name. The surface overload builds the name from the surface type and plays on the given
 * transform; the other overloads play on the UI sound container.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Game.Sound.Players
{
    public class HitsSoundPlayer : SoundEventPlayer
    {
        public HitsSoundPlayer(SoundManager soundManager) : base(soundManager, soundManager.SoundData.VolumeSettings.GlobalVolume * soundManager.SoundData.VolumeSettings.HitsVolume) { }

        public void Play(Transform transform, SurfaceType type)
        {
            if (transform == null) throw new ArgumentNullException("transform");

            // For example, SurfaceType.Ground gives the event name "Hit_Ground".
            var hits = SoundData.GetHits("Hit_" + type);

            SoundManager.Log.Info("PlayHitSound  HitAudioSource: " + hits.Id);

            PlayShot(hits, transform);
        }

        public void Play(SoundHits hit)
        {
            Play(hit.ToString());
        }

        public override void Play(string eventName)
        {
            var hits = SoundData.GetHits(eventName);

            SoundManager.Log.Info("PlayHitSound  HitAudioSource: " + hits.Id);

            PlayShot(hits, SoundManager.UiSoundContainer);
        }

        public void PlayMiss()
        {
            // A miss reuses the ground hit sound on the UI sound container.
            Play(SoundManager.UiSoundContainer, SurfaceType.Ground);
        }
    }
}
