/*
 * Request for notifications, with optional time bounds and an optional count limit, each of them
 * nullable.
 */
using System;

namespace Evrino.MadDogs.Server.Api.Channels.PlayerRoom
{
	public sealed class NotificationFeedRequest
	{
		public DateTime? FromTime { get; set; }
		public DateTime? ToTime { get; set; }
		public int? LimitCount { get; set; }
	}
}
