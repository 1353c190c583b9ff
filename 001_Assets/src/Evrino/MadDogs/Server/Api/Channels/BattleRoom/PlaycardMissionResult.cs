/*
 * Battle statistics for one playcard: item and template ids, equipped weapon templates, kills as
 * an ordered set of kill results, counts of attacks and steps, and flags for utility use and
 * death.
 */
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Server.Api.Channels.BattleRoom
{
	public sealed class PlaycardMissionResult
	{
		public int ItemId { get; set; }
		public string TemplateId { get; set; }
		public string RangedWeaponTemplateId { get; set; }
		public string MeleeWeaponTemplateId { get; set; }
		public OrderedSet<PlaycardKillResult> Kills { get; set; }
		public int Attacks { get; set; }
		public int Steps { get; set; }
		public bool UtilityItemIsUsed { get; set; }
		public bool IsDead { get; set; }
	}
}
