/*
 * Request to leave the clan, carrying a leave message set either by the constructor or by the
 * setter.
 */
namespace Evrino.MadDogs.Server.Api.Channels.ClanRoom
{
	public sealed class ClanLeaveRequest
	{
		public ClanLeaveRequest()
		{
		}

		public ClanLeaveRequest(string leaveMessage)
		{
			this.LeaveMessage = leaveMessage;
		}

		public string LeaveMessage { get; set; }
	}
}
