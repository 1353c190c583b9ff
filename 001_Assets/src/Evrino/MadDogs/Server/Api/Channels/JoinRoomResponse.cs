/*
 * Response to a join-room request, carrying a RoomJoinResult.
 */
namespace Evrino.MadDogs.Server.Api.Channels
{
	public sealed class JoinRoomResponse
	{
		public RoomJoinResult Result { get; set; }
	}
}
