/*
 * Describes a timed process by its type, template, start and end ticks, boost flag, involved item
 * ids and free-form parameters. Both collections start empty.
 */
using System;
using System.Collections.Generic;
using Evrino.MadDogs.Artemis;

namespace Evrino.MadDogs.Game.Components.Strategy
{
	public sealed class ProcessComponent : IComponent
	{
		public ProcessComponent()
		{
			this.InvolvedItemIds = new List<int>();
			this.Parameters = new Dictionary<string, object>();
		}

		public int Id { get; set; }
		public ProcessType Type { get; set; }
		public string TemplateId { get; set; }
		public long StartTime { get; set; }
		public long EndTime { get; set; }
		public bool IsBoosted { get; set; }
		public List<int> InvolvedItemIds { get; set; }
		public Dictionary<string, object> Parameters { get; set; }

		public bool IsFinished(GameTime time)
		{
			if (time == null) throw new ArgumentNullException("time");

			return this.IsFinished(time.Ticks);
		}

		public bool IsFinished(long timeTicks)
		{
			// The end is inclusive. With EndTime 100, a time of 100 ticks already counts as
			// finished, and a null GameTime throws ArgumentNullException.
			return timeTicks >= this.EndTime;
		}

		public TimeSpan GetDuration()
		{
			return TimeSpan.FromTicks(this.EndTime - this.StartTime);
		}

		public override string ToString()
		{
			return string.Format("Process #{0} {1} [{2}..{3}]", this.Id, this.Type, TimeSpan.FromTicks(this.StartTime), TimeSpan.FromTicks(this.EndTime));
		}
	}
}
