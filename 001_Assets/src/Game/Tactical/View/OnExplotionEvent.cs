/*
 * Declares the handler type that receives the IExplosion raising an explosion event.
 */
namespace Game.Tactical.View
{
    public delegate void OnExplotionEvent(IExplosion explosion);
}
