/*
 * Room join results; Success is the only value.
 */
namespace Evrino.MadDogs.Server.Api.Channels
{
	public enum RoomJoinResult
	{
		Success
	}
}
