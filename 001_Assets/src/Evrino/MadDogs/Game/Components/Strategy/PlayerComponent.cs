/*
 * Stores per-player progress: level, premium expiry, mission and raid bookkeeping, quest and case
 * timestamps, and roulette roll counts with their update times. The events tracker is created in
 * the constructor.
 */
using System;
using Evrino.MadDogs.Artemis;
using Evrino.MadDogs.Server.Api.Rest;

namespace Evrino.MadDogs.Game.Components.Strategy
{
	public sealed class PlayerComponent : IComponent
	{
		public PlayerComponent()
		{
			this.EventsTracker = new EventsTracker();
		}

		public int Level { get; set; }
		public DayOfWeek CreationDayOfWeek { get; set; }
		/// <summary>
		/// Premium counts as active while this value is greater than the current game ticks.
		/// </summary>
		public long PremiumExpirationTime { get; set; }
		public bool MissionBonusRewardIsReceived { get; set; }
		public string LastMissionTemplateId { get; set; }
		public long LastRaidsRefreshTime { get; set; }
		public long LastDailyQuestDiscardTime { get; set; }
		public long LastStarCaseTime { get; set; }
		public int RouletteFreeRolls { get; set; }
		public long LastRouletteFreeRollUpdateTime { get; set; }
		public int RouletteAdvertisementRolls { get; set; }
		public long LastRouletteAdvertisementRollUpdateTime { get; set; }
		public EventsTracker EventsTracker { get; set; }
	}
}
