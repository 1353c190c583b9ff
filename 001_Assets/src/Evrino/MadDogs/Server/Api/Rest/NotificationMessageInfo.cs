/*
 * A notification: its type, untyped content and creation date.
 */
using System;

namespace Evrino.MadDogs.Server.Api.Rest
{
	public sealed class NotificationMessageInfo
	{
		public NotificationMessageType Type { get; set; }
		public object Content { get; set; }
		public DateTime CreationDate { get; set; }
	}
}
