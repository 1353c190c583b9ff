/*
 * Request to join a room by id; the parameterless constructor leaves the id null.
 */
namespace Evrino.MadDogs.Server.Api.Channels
{
	public sealed class JoinRoomRequest
	{
		public JoinRoomRequest()
		{
		}

		public JoinRoomRequest(string roomId)
		{
			this.RoomId = roomId;
		}

		public string RoomId { get; set; }
	}
}
