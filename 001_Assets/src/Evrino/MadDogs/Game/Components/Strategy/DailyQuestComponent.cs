/*
 * Records a daily quest's id, the counter value it started from and its start time.
 */
using Evrino.MadDogs.Artemis;

namespace Evrino.MadDogs.Game.Components.Strategy
{
	public sealed class DailyQuestComponent : IComponent
	{
		public string Id { get; set; }
		public long InitialCounterValue { get; set; }
		public long StartTime { get; set; }
	}
}
