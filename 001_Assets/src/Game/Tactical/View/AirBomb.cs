/*
 * Explosion timed by animation, not by Explode: OnExplotionAnim raises OnExplotion and then
 * returns the object to the pool.
 */
using DG.Tweening;
using UnityEngine;

namespace Game.Tactical.View
{
    public class AirBomb : Explosion
    {
        public ParticleSystem explosion;

        public override event OnExplotionEvent OnExplotion;

        public override void Explode()
        {

        }

        public void OnExplotionAnim()
        {
            if (OnExplotion != null) { OnExplotion(this); };
            // The wait covers the whole effect. For example, a 2 s duration plus a 0.5 s start
            // delay gives 2.5 s.
            float waitTime = explosion.duration + explosion.startDelay;
            this.WaitTime(() =>
            {
                Pool.RestoreOrDestroyItem(gameObject);
            }, waitTime);
        }
    }
}
