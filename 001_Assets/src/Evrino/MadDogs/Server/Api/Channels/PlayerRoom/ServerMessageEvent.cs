/*
 * Server message event with its text, a countdown and the server time.
 */
using System;

namespace Evrino.MadDogs.Server.Api.Channels.PlayerRoom
{
	public sealed class ServerMessageEvent
	{
		public string Message { get; set; }
		public TimeSpan Countdown { get; set; }
		public DateTime ServerTime { get; set; }
	}
}
