/*
 * Data for a clan's message of the day: its text and expiration time.
 */
using System;

namespace Evrino.MadDogs.Server.Api.Channels.ClanRoom
{
	public sealed class ClanMessageOfTheDayEvent
	{
		public string Text { get; set; }
		public DateTime ExpirationTime { get; set; }
	}
}
