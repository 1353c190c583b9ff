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
		Utility,
		Ammo,
		Talent,
		Car,
		Equipment,
		Active,
		Passive,
		Self
	}
}
