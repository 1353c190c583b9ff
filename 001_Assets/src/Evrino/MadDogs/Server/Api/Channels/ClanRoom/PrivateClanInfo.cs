/*
 * Clan information extended with the clan's list of invitations.
 */
using System.Collections.Generic;

namespace Evrino.MadDogs.Server.Api.Channels.ClanRoom
{
	public sealed class PrivateClanInfo : ClanInfo
	{
		public List<ClanInvitationInfo> Invitations { get; set; }
	}
}
