/*
 * Ping data: the server time and the number of the last received message.
 */
using System;

namespace Evrino.MadDogs.Server.Api.Channels
{
	public sealed class PingRequest
	{
		public DateTime ServerTime { get; set; }
		public int LastReceivedMessageNumber { get; set; }
	}
}
