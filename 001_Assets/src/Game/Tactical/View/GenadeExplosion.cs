/*
 * Grenade explosion: Explode plays the particles, raises OnExplotion, then returns the object to
 * the pool after the effect's duration plus start delay.
 */
using UnityEngine;

namespace Game.Tactical.View
{
    public class GenadeExplosion : Explosion
    {
        public ParticleSystem explosion;

        public override event OnExplotionEvent OnExplotion;

        public override void Explode()
        {
            explosion.Play();
            if (OnExplotion != null) OnExplotion(this);
            float waitTime = explosion.duration + explosion.startDelay;
            this.WaitTime(() =>
            {
                Pool.RestoreOrDestroyItem(gameObject);
            }, waitTime);
        }
    }
}
