/*
 * Event carrying a single cooldown duration, as a TimeSpan, for playcard requests.
 */
using System;
using Evrino.MadDogs.Game.Events;

namespace Evrino.MadDogs.Server.Api.Channels.ClanRoom
{
	public sealed class ClanPlaycardRequestCooldownEvent : IEvent
	{
		public TimeSpan Cooldown { get; set; }
	}
}
