/*
 * Small explosion: Explode restarts and plays its particles, raises OnExplotion, and returns the
 * object to the pool after the duration plus the start delay.
 */
using UnityEngine;

namespace Game.Tactical.View
{
    public class SmallExplosion : Explosion
    {
        public ParticleSystem explosion;

        public override event OnExplotionEvent OnExplotion;

        public override void Explode()
        {
            // Rewinds a reused instance to time zero before it plays.
            explosion.Simulate(0);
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
