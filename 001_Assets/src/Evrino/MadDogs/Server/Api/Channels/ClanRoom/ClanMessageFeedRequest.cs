/*
 * Request for clan messages with an optional time range and count limit; each value is nullable,
 * so null leaves that bound or limit unset.
 */
using System;

namespace Evrino.MadDogs.Server.Api.Channels.ClanRoom
{
	public sealed class ClanMessageFeedRequest
	{
		public ClanMessageFeedRequest()
		{
		}

		public ClanMessageFeedRequest(DateTime? fromTime, DateTime? toTime, int? limitCount)
		{
			this.FromTime = fromTime;
			this.ToTime = toTime;
			this.LimitCount = limitCount;
		}

		public DateTime? FromTime { get; set; }
		public DateTime? ToTime { get; set; }
		public int? LimitCount { get; set; }
	}
}
