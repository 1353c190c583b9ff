/*
 * Abstract base component that carries a weapon's combat stats; concrete weapon kinds derive from
 * it.
 */
using Evrino.MadDogs.Artemis;
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Components.Tactical
{
	public abstract class WeaponComponent : IComponent
	{
		protected WeaponComponent()
		{
			// DamageModifier starts at 1, the neutral value for a multiplier; all other stats
			// start at zero or null.
			this.DamageModifier = 1f;
		}

		public string TemplateId { get; set; }
		public WeaponType Type { get; set; }
		public int Damage { get; set; }
		public float DamageModifier { get; set; }
		public float Accuracy { get; set; }
		public float CriticalStrikeChance { get; set; }
		public int AttacksCount { get; set; }
	}
}
