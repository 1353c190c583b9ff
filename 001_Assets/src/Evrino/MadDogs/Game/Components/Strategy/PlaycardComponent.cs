/*
 * Strategy-layer record of a playcard: its level, stats, squad placement, equipped item ids,
 * abilities and talents. The constructor starts it at level 1 with empty collections, so callers
 * can add to them without null checks. Ability ids form a set, so adding one twice keeps a single
 * copy. Talents are an ordered list that keeps duplicates.
 */
using System.Collections.Generic;
using Evrino.MadDogs.Artemis;

namespace Evrino.MadDogs.Game.Components.Strategy
{
	public sealed class PlaycardComponent : IComponent
	{
		public PlaycardComponent()
		{
			this.Level = 1;
			this.AbilityTemplateIds = new HashSet<string>();
			this.TalentTemplateIds = new List<string>();
		}

		public int Id { get; set; }
		public string TemplateId { get; set; }
		public int Level { get; set; }
		public int HitPoints { get; set; }
		public int ActionPoints { get; set; }
		public float Evasion { get; set; }
		public int SquadId { get; set; }
		public int SquadOrdinalNumber { get; set; }
		public int RangeWeaponItemId { get; set; }
		public int MeleeWeaponItemId { get; set; }
		public int UtilityItemId { get; set; }
		public HashSet<string> AbilityTemplateIds { get; set; }
		public List<string> TalentTemplateIds { get; set; }

		public override string ToString()
		{
			return string.Format("Playcard #{0} {1} level {2}", this.Id, this.TemplateId, this.Level);
		}
	}
}
