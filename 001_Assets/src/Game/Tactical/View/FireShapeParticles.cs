/*
 * Makes both the fire and the smoke emitters spawn particles from the surface of the given skinned
 * mesh. ShapeModule is a handle, so edits made through the local copies still apply to each
 * system.
 */
using UnityEngine;

namespace Game.Tactical.View
{
    public class FireShapeParticles : ShapeParticles
    {
        public ParticleSystem fire;
        public ParticleSystem smoke;

        public override void SetShape(SkinnedMeshRenderer render)
        {
            ParticleSystem.ShapeModule shape = fire.shape;
            shape.enabled = true;
            shape.shapeType = ParticleSystemShapeType.SkinnedMeshRenderer;
            shape.skinnedMeshRenderer = render;

            ParticleSystem.ShapeModule smokeShape = smoke.shape;
            smokeShape.enabled = true;
            smokeShape.shapeType = ParticleSystemShapeType.SkinnedMeshRenderer;
            smokeShape.skinnedMeshRenderer = render;
        }
    }
}
