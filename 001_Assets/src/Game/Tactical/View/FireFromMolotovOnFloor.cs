/*
 * Burning-floor effect with two timers started in Start. After fireTime (4 s by default) the flame
 * sound stops, and after lifeTime (6 s by default) the object goes back to the pool. The sound's
 * group id is kept so that only this fire's sound is stopped, either at fire-out or when the
 * object is destroyed.
 */
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.Sound.Players;
using UnityEngine;

namespace Game.Tactical.View
{
    public class FireFromMolotovOnFloor : MonoBehaviour
    {
        /// <summary>
        /// Null when no AnimationSoundPlayer was found, which makes both stop paths do nothing.
        /// </summary>
        private int? soundGroupId;
        private AnimationSoundPlayer animationSoundPlayer;

        public float lifeTime = 6;
        public float fireTime = 4;

        private void Start()
        {
            this.WaitTime(OnFireOut, fireTime);
            this.WaitTime(() => Pool.RestoreOrDestroyItem(gameObject), lifeTime);

            animationSoundPlayer = SoundManager.GetPlayer<AnimationSoundPlayer>();
            if (animationSoundPlayer != null)
            {
                animationSoundPlayer.Play(SoundAnimations.Animation_Ability_Flame);
                soundGroupId = animationSoundPlayer.CurrentGroupId;       
            }
        }

        private void OnFireOut()
        {
            if (animationSoundPlayer != null && soundGroupId != null)
            {
                animationSoundPlayer.StopAndDestroy((int) soundGroupId);
            }            
        }

        private void OnDestroy()
        {
            if (animationSoundPlayer != null && soundGroupId != null)
            {
                animationSoundPlayer.StopAndDestroy((int) soundGroupId);
            }            
        }
    }
}
