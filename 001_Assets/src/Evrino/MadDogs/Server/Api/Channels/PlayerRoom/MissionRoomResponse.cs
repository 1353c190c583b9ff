/*
 * Response giving the mission room's id.
 */
namespace Evrino.MadDogs.Server.Api.Channels.PlayerRoom
{
	public sealed class MissionRoomResponse
	{
		public string RoomId { get; set; }
	}
}
