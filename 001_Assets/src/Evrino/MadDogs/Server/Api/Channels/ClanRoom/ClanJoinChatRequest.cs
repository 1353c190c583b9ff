/*
 * Request to join the clan chat, with a Silent flag that defaults to false.
 */
namespace Evrino.MadDogs.Server.Api.Channels.ClanRoom
{
	public sealed class ClanJoinChatRequest
	{
		public ClanJoinChatRequest()
		{
		}

		public ClanJoinChatRequest(bool silent)
		{
			this.Silent = silent;
		}

		public bool Silent { get; set; }
	}
}
