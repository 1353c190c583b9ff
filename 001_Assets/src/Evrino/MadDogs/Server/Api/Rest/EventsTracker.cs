/*
 * Keeps named long counters where a name that was never set reads as zero. Increment reads through
 * GetCounterValue and stores the result, so the two methods share the same zero default. The
 * constants name the counters this tracker is meant to hold.
 */
using System;
using System.Collections.Generic;

namespace Evrino.MadDogs.Server.Api.Rest
{
	public sealed class EventsTracker
	{
		public EventsTracker()
		{
			this.Counters = new Dictionary<string, long>();
		}

		public Dictionary<string, long> Counters { get; set; }

		public const string Victories = "VictoryTracker";
		public const string Defeats = "DefeatTracker";
		public const string OpenedCases = "CaseOpenTracker";
		public const string CompletedRaidMissions = "RaidMissionTracker";

		/// <summary>
		/// Recreates the dictionary if it was set to null, then stores one more than the current
		/// value; an unseen counter goes from 0 to 1 and returns 1.
		/// </summary>
		public long Increment(string counterName)
		{
			if (counterName == null) throw new ArgumentNullException("counterName");
			if (this.Counters == null) this.Counters = new Dictionary<string, long>();

			var value = this.GetCounterValue(counterName) + 1;
			this.Counters[counterName] = value;
			return value;
		}

		public long GetCounterValue(string counterName)
		{
			if (counterName == null) throw new ArgumentNullException("counterName");

			// Returns 0 when the dictionary is null or lacks the name, so reading never adds an
			// entry.
			long value;
			return this.Counters != null && this.Counters.TryGetValue(counterName, out value) ? value : 0;
		}
	}
}
