/*
 * Account lock state: a status plus an accompanying message.
 */
namespace Evrino.MadDogs.Server.Api.Channels.PlayerRoom.RoomCommands.MissionRoomCommands
{
	public sealed class AccountLockStateInfo
	{
		public AccountLockStatus Status { get; set; }
		public string Message { get; set; }
	}
}
