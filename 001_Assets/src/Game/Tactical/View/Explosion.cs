/*
 * Abstract base for explosion effects: subclasses supply Explode and the OnExplotion event, and
 * IExplosion reaches the component's GameObject.
 */
using UnityEngine;

namespace Game.Tactical.View
{
    public abstract class Explosion : MonoBehaviour, IExplosion, IWarmed
    {
        GameObject IExplosion.gameObject { get { return gameObject; } }

        /// <summary>
        /// Делегат, происходящий при взрыве.
        /// </summary>
        public abstract event OnExplotionEvent OnExplotion;

        public abstract void Explode();
    }
}
