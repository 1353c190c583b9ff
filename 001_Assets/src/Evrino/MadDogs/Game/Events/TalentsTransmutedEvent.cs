/*
 * Event recording a talent transmutation as two ItemsWithQuantity values: what was consumed and
 * what was received.
 */
namespace Evrino.MadDogs.Game.Events
{
	public sealed class TalentsTransmutedEvent : IEvent
	{
		public TalentsTransmutedEvent()
		{
		}

		public TalentsTransmutedEvent(ItemsWithQuantity consumed, ItemsWithQuantity received)
		{
			this.Consumed = consumed;
			this.Received = received;
		}

		public ItemsWithQuantity Consumed { get; set; }
		public ItemsWithQuantity Received { get; set; }

		public override string ToString()
		{
			return string.Format("TalentsTransmutedEvent Consumed: {0}, Received: {1}", this.Consumed, this.Received);
		}
	}
}
