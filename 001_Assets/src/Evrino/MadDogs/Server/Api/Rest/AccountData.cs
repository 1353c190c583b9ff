/*
 * Account record holding an id, property and custom-state dictionaries, roles, lock state and
 * credentials.
 */
using System.Collections.Generic;
using Evrino.MadDogs.Server.Api.Channels.PlayerRoom.RoomCommands.MissionRoomCommands;

namespace Evrino.MadDogs.Server.Api.Rest
{
	public sealed class AccountData
	{
		public string Id { get; set; }
		public Dictionary<string, object> Properties { get; set; }
		public List<string> Roles { get; set; }
		public AccountLockStateInfo LockState { get; set; }
		/// <summary>
		/// Properties and CustomState map string keys to untyped objects, so a reader must cast
		/// each value to the type it expects.
		/// </summary>
		public Dictionary<string, object> CustomState { get; set; }
		public List<CredentialsInfo> Credentials { get; set; }
	}
}
