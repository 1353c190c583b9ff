/*
 * One clan message: its type, the member id, an untyped content object and the creation time.
 */
using System;

namespace Evrino.MadDogs.Server.Api.Channels.ClanRoom
{
	public sealed class ClanMessageInfo
	{
		public ClanMessageType Type { get; set; }
		public string MemberId { get; set; }
		public object Content { get; set; }
		public DateTime CreationDate { get; set; }
	}
}
