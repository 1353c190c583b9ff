/*
 * Event carrying the id of spawned stuff; the parameterless constructor leaves StuffId at 0.
 */
namespace Evrino.MadDogs.Game.Events
{
	public sealed class StuffIsSpawnedEvent : IEvent
	{
		public StuffIsSpawnedEvent()
		{
		}

		public StuffIsSpawnedEvent(int stuffId)
		{
			this.StuffId = stuffId;
		}

		public int StuffId { get; set; }

		public override string ToString()
		{
			return string.Format("StuffIsSpawnedEvent StuffId: {0}", this.StuffId);
		}
	}
}
