/*
 * Holds a raid mission's tier, requirements, money reward, the playcard and car item ids it uses,
 * whether it is eased, and its process id. Both collections start empty, and playcard ids cannot
 * repeat.
 */
using System.Collections.Generic;
using Evrino.MadDogs.Artemis;

namespace Evrino.MadDogs.Game.Components.Strategy
{
	public sealed class RaidMissionComponent : IComponent
	{
		public RaidMissionComponent()
		{
			this.RequiredPlaycardsTemplateIds = new List<string>();
			this.PlaycardItemIds = new HashSet<int>();
		}

		public RaidMissionTier Tier { get; set; }
		public int BackstoryId { get; set; }
		public int RequiredSquadPower { get; set; }
		public List<string> RequiredPlaycardsTemplateIds { get; set; }
		public int MoneyReward { get; set; }
		public HashSet<int> PlaycardItemIds { get; set; }
		public int CarItemId { get; set; }
		public bool IsEased { get; set; }
		public int ProcessId { get; set; }
	}
}
