/*
 * Response carrying a list of notification messages.
 */
using System.Collections.Generic;
using Evrino.MadDogs.Server.Api.Rest;

namespace Evrino.MadDogs.Server.Api.Channels.PlayerRoom
{
	public sealed class NotificationFeedResponse
	{
		public List<NotificationMessageInfo> Messages { get; set; }
	}
}
