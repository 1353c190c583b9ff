/*
 * One effect on an attribute: its source identity, status, value, and how and when it applies. It
 * also holds a duration counted in entity-event units, the values recorded once it is applied, and
 * flags for applied and withdrawn.
 */
using Evrino.MadDogs.Game.Events.Tactical;
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Components.Tactical
{
	public sealed class Effect
	{
		public Identity Source { get; set; }
		public EffectAttribute Attribute { get; set; }
		public EffectStatus Status { get; set; }
		public float Value { get; set; }
		public EffectApplicationMethod ApplicationMethod { get; set; }
		public EffectApplicationTime ApplicationTime { get; set; }
		public EntityEvent DurationUnits { get; set; }
		public int? Duration { get; set; }
		public float AppliedValue { get; set; }
		public float AttributeValueAfterApply { get; set; }
		public bool IsApplied { get; set; }
		public bool IsWithdrawed { get; set; }

		public override string ToString()
		{
			return string.Format("Effect {0} {1} {2} ({3}) from {4}", this.Attribute, this.ApplicationMethod, this.Value, this.Status, this.Source);
		}
	}
}
