/*
 * Event naming the car template removed from a squad; it has the same single field as
 * CarAddedToSquadEvent.
 */
namespace Evrino.MadDogs.Game.Events
{
	public sealed class CarRemovedFromSquadEvent : IEvent
	{
		public CarRemovedFromSquadEvent()
		{
		}

		public CarRemovedFromSquadEvent(string carTemplateId)
		{
			this.CarTemplateId = carTemplateId;
		}

		public string CarTemplateId { get; set; }

		public override string ToString()
		{
			return string.Format("CarRemovedFromSquadEvent CarTemplateId: {0}", this.CarTemplateId);
		}
	}
}
