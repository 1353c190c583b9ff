/*
 * Event carrying an effect applied from a source entity to a target: the attribute it touches and
 * the float value applied.
 */
using Evrino.MadDogs.Game.Components.Tactical;
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Events
{
	public sealed class EffectIsAppliedEvent : IEvent
	{
		public EffectIsAppliedEvent()
		{
		}

		public EffectIsAppliedEvent(Identity source, Identity target, EffectAttribute attribute, float value)
		{
			this.Source = source;
			this.Target = target;
			this.Attribute = attribute;
			this.Value = value;
		}

		public Identity Source { get; set; }
		public Identity Target { get; set; }
		public EffectAttribute Attribute { get; set; }
		/// <summary>
		/// Value appears only here; the matching EffectIsWithdrawedEvent names just source, target
		/// and attribute.
		/// </summary>
		public float Value { get; set; }

		public override string ToString()
		{
			return string.Format("EffectIsAppliedEvent Source: {0}, Target: {1}, Attribute: {2}, Value: {3}", this.Source, this.Target, this.Attribute, this.Value);
		}
	}
}
