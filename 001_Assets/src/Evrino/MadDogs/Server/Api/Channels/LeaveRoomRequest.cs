/*
 * Request to leave a room by id; the parameterless constructor leaves the id null.
 */
namespace Evrino.MadDogs.Server.Api.Channels
{
	public sealed class LeaveRoomRequest
	{
		public LeaveRoomRequest()
		{
		}

		public LeaveRoomRequest(string roomId)
		{
			this.RoomId = roomId;
		}

		public string RoomId { get; set; }
	}
}
