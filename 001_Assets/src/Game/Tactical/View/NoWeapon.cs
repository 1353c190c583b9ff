/*
 * Melee weapon variant with no behaviour of its own; its Awake only defers to the base class.
 */
namespace Game.Tactical.View
{
    public class NoWeapon : MeleeWeapon
    {
        protected override void Awake()
        {
            base.Awake();
        }
    }
}
