/*
 * Announces a clan member's playcard request: who asked, which template, how many, and its
 * expiration time.
 */
using System;

namespace Evrino.MadDogs.Server.Api.Channels.ClanRoom
{
	public sealed class ClanPlaycardAskedEvent
	{
		public string AskingMemberId { get; set; }
		public string PlaycardTemplateId { get; set; }
		public int Quantity { get; set; }
		public DateTime ExpirationTime { get; set; }
	}
}
