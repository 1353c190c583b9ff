/*
 * Event for a shot that hit its target. It carries the ability and target identities, the target
 * position, the ability template id and whether the hit was critical. Every property is settable,
 * and ToString lists the fields in that order.
 */
using Evrino.MadDogs.Game.Components.Tactical;
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Events
{
	public sealed class ShotHitTargetEvent : IEvent
	{
		public ShotHitTargetEvent()
		{
		}

		public ShotHitTargetEvent(Identity ability, Identity target, Point targetPosition, string abilityTemplateId, bool isCriticalStrike)
		{
			this.Ability = ability;
			this.Target = target;
			this.TargetPosition = targetPosition;
			this.AbilityTemplateId = abilityTemplateId;
			this.IsCriticalStrike = isCriticalStrike;
		}

		public Identity Ability { get; set; }
		public Identity Target { get; set; }
		public Point TargetPosition { get; set; }
		public string AbilityTemplateId { get; set; }
		public bool IsCriticalStrike { get; set; }

		public override string ToString()
		{
			return string.Format("ShotHitTargetEvent Ability: {0}, Target: {1}, TargetPosition: {2}, AbilityTemplateId: {3}, IsCriticalStrike: {4}", this.Ability, this.Target, this.TargetPosition, this.AbilityTemplateId, this.IsCriticalStrike);
		}
	}
}
