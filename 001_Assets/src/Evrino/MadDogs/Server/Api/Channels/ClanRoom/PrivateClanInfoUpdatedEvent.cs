/*
 * Event carrying a new PrivateClanInfo snapshot for a clan.
 */
using Evrino.MadDogs.Game.Events;

namespace Evrino.MadDogs.Server.Api.Channels.ClanRoom
{
	public sealed class PrivateClanInfoUpdatedEvent : IEvent
	{
		/// <summary>
		/// Without arguments, NewClanInfo stays null until it is set.
		/// </summary>
		public PrivateClanInfoUpdatedEvent()
		{
		}

		public PrivateClanInfoUpdatedEvent(PrivateClanInfo newClanInfo)
		{
			this.NewClanInfo = newClanInfo;
		}

		public PrivateClanInfo NewClanInfo { get; set; }
	}
}
