/*
 * Account lock statuses; None, with value 0, is the default.
 */
namespace Evrino.MadDogs.Server.Api.Channels.PlayerRoom.RoomCommands.MissionRoomCommands
{
	public enum AccountLockStatus
	{
		None,
		Locked,
		Banned
	}
}
