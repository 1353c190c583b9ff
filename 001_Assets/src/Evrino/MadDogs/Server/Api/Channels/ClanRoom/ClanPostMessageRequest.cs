/*
 * Request to post a clan message, carrying its text, whether it is the message of the day, and a
 * maximum age.
 */
using System;

namespace Evrino.MadDogs.Server.Api.Channels.ClanRoom
{
	public sealed class ClanPostMessageRequest
	{
		/// <summary>
		/// The parameterless constructor leaves Content null, IsMessageOfTheDay false and MaxAge at
		/// TimeSpan.Zero, while the other one sets all three at once.
		/// </summary>
		public ClanPostMessageRequest()
		{
		}

		public ClanPostMessageRequest(string content, bool isMessageOfTheDay, TimeSpan maxAge)
		{
			this.Content = content;
			this.IsMessageOfTheDay = isMessageOfTheDay;
			this.MaxAge = maxAge;
		}

		public string Content { get; set; }
		public bool IsMessageOfTheDay { get; set; }
		public TimeSpan MaxAge { get; set; }
	}
}
