/*
 * Exposes an explosion's game object and an event raised when it explodes.
 */
using UnityEngine;

namespace Game.Tactical.View
{
    public interface IExplosion
    {
        GameObject gameObject { get; }

        event OnExplotionEvent OnExplotion;
    }
}
