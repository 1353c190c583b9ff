/*
 * Molotov explosion that leaves fire behind. Explode spawns fireAfterExplosion at the bomb's spot
 * under the bomb's parent, plays the burst and raises OnExplotion. It returns itself to the pool
 * once the particles finish.
 */
using UnityEngine;

namespace Game.Tactical.View
{
    public class MolotovExplosion : Explosion
    {
        public ParticleSystem explosion;
        public GameObject fireAfterExplosion;
		public float fireAfterExplosionLifeTime;

        public override event OnExplotionEvent OnExplotion;

        public override void Explode()
        {
            var fire = Instantiate(fireAfterExplosion, transform.parent) as GameObject;
            fire.transform.position = transform.position;
            fire.transform.rotation = Quaternion.identity;
            // With a lifetime of zero or less, the fire is not scheduled for removal here.
            if (fireAfterExplosionLifeTime > 0)
            {
                this.WaitTime(() => { Pool.RestoreOrDestroyItem(fire); }, fireAfterExplosionLifeTime);
            }
            
            // Simulate(0) restarts the system at time zero, so a reused instance plays from the
            // start.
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
