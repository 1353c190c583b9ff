/*
 * Marks a weapon component as ranged without adding members.
 */
namespace Evrino.MadDogs.Game.Components.Tactical
{
	public sealed class RangedWeaponComponent : WeaponComponent
	{
	}
}
