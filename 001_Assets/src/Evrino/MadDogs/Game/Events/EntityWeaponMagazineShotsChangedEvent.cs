/*
 * Event carrying a weapon entity's remaining shots after a change, together with what caused it.
 */
using Evrino.MadDogs.Game.Components.Tactical;

namespace Evrino.MadDogs.Game.Events
{
	public sealed class EntityWeaponMagazineShotsChangedEvent : IEvent
	{
		public EntityWeaponMagazineShotsChangedEvent()
		{
		}

		public EntityWeaponMagazineShotsChangedEvent(Identity weapon, Identity changeSource, int shotsLeft)
		{
			this.Weapon = weapon;
			this.ChangeSource = changeSource;
			this.ShotsLeft = shotsLeft;
		}

		public Identity Weapon { get; set; }
		public Identity ChangeSource { get; set; }
		/// <summary>
		/// ShotsLeft mirrors the field of the same name on WeaponMagazineComponent; no delta or
		/// capacity is included.
		/// </summary>
		public int ShotsLeft { get; set; }

		public override string ToString()
		{
			return string.Format("EntityWeaponMagazineShotsChangedEvent Weapon: {0}, ChangeSource: {1}, ShotsLeft: {2}", this.Weapon, this.ChangeSource, this.ShotsLeft);
		}
	}
}
