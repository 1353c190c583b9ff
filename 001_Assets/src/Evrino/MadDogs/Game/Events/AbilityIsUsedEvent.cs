/*
 * Event carrying one ability use: the ability entity, its target entity, the target cell and the
 * ability template id.
 */
using Evrino.MadDogs.Game.Components.Tactical;
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Events
{
	public sealed class AbilityIsUsedEvent : IEvent
	{
		public AbilityIsUsedEvent()
		{
		}

		/// <summary>
		/// Stores the arguments as given; nothing checks that TargetPosition matches where Target
		/// stands.
		/// </summary>
		public AbilityIsUsedEvent(Identity ability, Identity target, Point targetPosition, string abilityTemplateId)
		{
			this.Ability = ability;
			this.Target = target;
			this.TargetPosition = targetPosition;
			this.AbilityTemplateId = abilityTemplateId;
		}

		public Identity Ability { get; set; }
		public Identity Target { get; set; }
		public Point TargetPosition { get; set; }
		public string AbilityTemplateId { get; set; }

		public override string ToString()
		{
			// Formats all four fields, in constructor order, into a single log line.
			return string.Format("AbilityIsUsedEvent Ability: {0}, Target: {1}, TargetPosition: {2}, AbilityTemplateId: {3}", this.Ability, this.Target, this.TargetPosition, this.AbilityTemplateId);
		}
	}
}
