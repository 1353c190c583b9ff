/*
 * Runtime state of one ability an entity holds: its template, its source, an optional weapon,
 * charges, cooldown and use count.
 */
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Components.Tactical
{
	public sealed class Ability
	{
		public string TemplateId { get; set; }
		public Identity ProvidedBy { get; set; }
		public string WeaponTemplateId { get; set; }
		public int? Charges { get; set; }
		public int Cooldown { get; set; }
		public int UseCount { get; set; }

		public Identity GetIdentity()
		{
			// A weapon-bound ability gets a weapon-template identity inserted between itself and
			// its provider. This gives a chain such as AbilityTemplate < WeaponTemplate <
			// ProvidedBy.
			var parent = this.WeaponTemplateId == null ? this.ProvidedBy : new Identity(IdentityType.WeaponTemplate, null, this.WeaponTemplateId, this.ProvidedBy);
			return new Identity(IdentityType.AbilityTemplate, null, this.TemplateId, parent);
		}

		public EffectZone GetUseZone(GameData gameData)
		{
			// Weapon-bound abilities take their zone from the weapon's attack zone instead of the
			// ability template's use zone.
			return this.WeaponTemplateId != null ? gameData.GetWeaponTemplate(this.WeaponTemplateId).AttackZone : gameData.GetAbilityTemplate(this.TemplateId).UseZone;
		}

		public override string ToString()
		{
			return string.Format("Ability {0} charges: {1}, cooldown: {2}", this.TemplateId, this.Charges, this.Cooldown);
		}
	}
}
