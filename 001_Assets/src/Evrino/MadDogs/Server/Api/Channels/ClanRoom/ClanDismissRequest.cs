/*
 * Clan dismiss request that carries only a leave message, set either by the constructor or by the
 * setter.
 */
namespace Evrino.MadDogs.Server.Api.Channels.ClanRoom
{
	public sealed class ClanDismissRequest
	{
		public ClanDismissRequest()
		{
		}

		public ClanDismissRequest(string leaveMessage)
		{
			this.LeaveMessage = leaveMessage;
		}

		public string LeaveMessage { get; set; }
	}
}
