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

		public long GetCounterValue(string counterName)
		{
			if (counterName == null) throw new ArgumentNullException("counterName");

			long value;
			return this.Counters != null && this.Counters.TryGetValue(counterName, out value) ? value : 0;
		}
	}
}
