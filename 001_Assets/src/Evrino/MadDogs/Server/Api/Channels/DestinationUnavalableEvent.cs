/*
 * Event naming a destination that could not be reached.
 */
namespace Evrino.MadDogs.Server.Api.Channels
{
	public sealed class DestinationUnavalableEvent
	{
		public string Destination { get; set; }
	}
}
