/*
 * Muzzle flash for a weapon. Initialize fires one flash by setting the animator's Random variant
 * and Shot trigger and playing both particle systems, while Stop clears a pending Shot trigger.
 * Each of these parts is skipped when it is unassigned.
 */
using UnityEngine;

namespace Game.Tactical.View
{
    public class MuzzleWeapon : MonoBehaviour
    {
        public Animator animator;

        public GameObject lightOnFloorPrefab;

        public ParticleSystem particles;
        public ParticleSystem subParticles;

        private int _minx;

        private Transform lightOnFloor;

        void Start()
        {
      
        }

        /// <summary>
        /// Стоп выстрела.
        /// </summary>
        public void Stop()
        {
            if (animator != null) animator.ResetTrigger("Shot");
        }

        /// <summary>
        /// Выстрел.
        /// </summary>
        public void Initialize()
        {
            if (animator != null)
            {
                // The pre-increment makes the variant cycle 1, 2, 0, 1, and so on across shots.
                animator.SetInteger("Random", ++_minx % 3);
                animator.SetTrigger("Shot");
            }
            if (particles != null) particles.Play();
            if (subParticles != null)
                subParticles.Play();
        }
    }
}
