/*
 * Request for a room's status by id; the parameterless constructor leaves the id null.
 */
namespace Evrino.MadDogs.Server.Api.Channels
{
	public sealed class RoomStatusRequest
	{
		public RoomStatusRequest()
		{
		}

		public RoomStatusRequest(string roomId)
		{
			this.RoomId = roomId;
		}

		public string RoomId { get; set; }
	}
}
