/*
 * Event naming the car template added to a squad; only the template id travels, with no item or
 * squad id.
 */
namespace Evrino.MadDogs.Game.Events
{
	public sealed class CarAddedToSquadEvent : IEvent
	{
		public CarAddedToSquadEvent()
		{
		}

		public CarAddedToSquadEvent(string carTemplateId)
		{
			this.CarTemplateId = carTemplateId;
		}

		public string CarTemplateId { get; set; }

		public override string ToString()
		{
			return string.Format("CarAddedToSquadEvent CarTemplateId: {0}", this.CarTemplateId);
		}
	}
}
