/*
 * Utility is an alias of Item and shares its value.
 */
namespace Evrino.MadDogs.Game.Components.Tactical
{
	public enum IdentityType
	{
		World,
		Entity,
		Playcard,
		Ability,
		AbilityTemplate,
		Activator,
		WeaponTemplate,
		WeaponModification,
		Item,
		Ammo,
		Talent,
		Car,
		Equipment,
		Active,
		Passive,
		Self,
		Utility = Item
	}
}
