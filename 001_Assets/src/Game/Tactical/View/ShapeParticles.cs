/*
 * Emits particles from a skinned mesh's surface. After lifeTime seconds the effect goes to
 * Pool.RestoreOrDestroyItem, and a lifeTime of zero or less skips the timer.
 */
using UnityEngine;

namespace Game.Tactical.View
{
	public class ShapeParticles : MonoBehaviour
	{
		public ParticleSystem particles;
		public float lifeTime = 3f;

		protected virtual void Start ()
		{
			if (lifeTime > 0)
			{
				this.WaitTime (() => Pool. RestoreOrDestroyItem (this.gameObject, false), lifeTime);
			}
		}

		public virtual void SetShape (SkinnedMeshRenderer render)
		{
			var main = particles.shape;
			main.enabled = true;
			main.shapeType = ParticleSystemShapeType.SkinnedMeshRenderer;
			main.skinnedMeshRenderer = render;
		}

		private void OnDestroy ()
		{
			// Pool is told on every destroy.
			Pool.RemoveRefAndAddNewItem (this.gameObject);
		}
	}
}
