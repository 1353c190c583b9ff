/*
 * Event carrying the removal of an effect from a target entity.
 */
using Evrino.MadDogs.Game.Components.Tactical;
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Events
{
	public sealed class EffectIsWithdrawedEvent : IEvent
	{
		public EffectIsWithdrawedEvent()
		{
		}

		/// <summary>
		/// No value is carried, so the removed effect is known only by its source, target and
		/// attribute together.
		/// </summary>
		public EffectIsWithdrawedEvent(Identity source, Identity target, EffectAttribute attribute)
		{
			this.Source = source;
			this.Target = target;
			this.Attribute = attribute;
		}

		public Identity Source { get; set; }
		public Identity Target { get; set; }
		public EffectAttribute Attribute { get; set; }

		public override string ToString()
		{
			return string.Format("EffectIsWithdrawedEvent Source: {0}, Target: {1}, Attribute: {2}", this.Source, this.Target, this.Attribute);
		}
	}
}
