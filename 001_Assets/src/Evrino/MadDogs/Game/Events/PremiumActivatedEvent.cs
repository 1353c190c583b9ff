/*
 * Event carrying the expiration time of an activated premium; the parameterless constructor leaves
 * ExpirationTime at 0 until it is set.
 */
namespace Evrino.MadDogs.Game.Events
{
	public sealed class PremiumActivatedEvent : IEvent
	{
		public PremiumActivatedEvent()
		{
		}

		public PremiumActivatedEvent(long expirationTime)
		{
			this.ExpirationTime = expirationTime;
		}

		public long ExpirationTime { get; set; }

		public override string ToString()
		{
			return string.Format("PremiumActivatedEvent ExpirationTime: {0}", this.ExpirationTime);
		}
	}
}
