/*
 * Request for the mission room; it carries no fields.
 */
namespace Evrino.MadDogs.Server.Api.Channels.PlayerRoom
{
	public sealed class MissionRoomRequest
	{
	}
}
