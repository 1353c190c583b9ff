/*
 * Empty response to a leave-room request; it carries no fields.
 */
namespace Evrino.MadDogs.Server.Api.Channels
{
	public sealed class LeaveRoomResponse
	{
	}
}
