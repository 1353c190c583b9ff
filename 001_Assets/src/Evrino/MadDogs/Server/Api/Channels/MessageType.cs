/*
 * Kinds of channel message; Event is an alias of DefaultSubject, and both have the value 2.
 */
namespace Evrino.MadDogs.Server.Api.Channels
{
	public enum MessageType
	{
		Response = 0,
		Request = 1,
		DefaultSubject = 2,
		Event = DefaultSubject,
		ConnectRequest = 3,
		ConnectResponse = 4,
		ConnectReadyAcknowledge = 5,
		PingRequest = 6,
		PongResponse = 7,
		CloseRequest = 8
	}
}
