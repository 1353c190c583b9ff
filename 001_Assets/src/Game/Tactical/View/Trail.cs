/*
 * Sizes a bullet trail to a distance by setting the particle lifetime to distance over start
 * speed. For example, 12 / 40 gives 0.3 s.
 */
using UnityEngine;

namespace Game.Tactical.View
{
    public class Trail : MonoBehaviour
    {
        public ParticleSystem bullet;

        public void SetDistance(float distance)
        {
            if (bullet != null)
            {
                var speed = bullet.startSpeed;
                bullet.startLifetime = distance / speed;
            }
        }
    }
}
