/*
 * Marks a weapon component as melee without adding members.
 */
namespace Evrino.MadDogs.Game.Components.Tactical
{
	public sealed class MeleeWeaponComponent : WeaponComponent
	{
	}
}
