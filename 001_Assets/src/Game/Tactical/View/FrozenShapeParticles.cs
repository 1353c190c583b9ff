/*
 * Makes the smoke and particle emitters spawn from a given mesh. It sets the particle system's
 * playback speed to zero through WaitFrame with 150 so the particles hold still, and on destroy it
 * passes the GameObject to Pool.RemoveRefAndAddNewItem.
 */
using UnityEngine;

namespace Game.Tactical.View
{
    public class FrozenShapeParticles : MonoBehaviour
    {
        public ParticleSystem smoke;
        public ParticleSystem particles;

        protected void Start()
        {
            this.WaitFrame(() => particles.playbackSpeed = 0f, 150);
        }

        public void SetShape(Mesh mesh)
        {
            ParticleSystem.ShapeModule shape = particles.shape;
            shape.enabled = true;
            shape.shapeType = ParticleSystemShapeType.Mesh;
            shape.mesh = mesh;

            ParticleSystem.ShapeModule smokeShape = smoke.shape;
            smokeShape.enabled = true;
            smokeShape.shapeType = ParticleSystemShapeType.Mesh;
            smokeShape.mesh = mesh;           
        }

        private void OnDestroy()
        {
            Pool.RemoveRefAndAddNewItem(gameObject);
        }
    }
}
