/*
 * Event carrying a playcard added to a squad: its item id, the squad id and its ordinal number
 * within that squad.
 */
namespace Evrino.MadDogs.Game.Events
{
	public sealed class PlaycardAddedToSquadEvent : IEvent
	{
		public PlaycardAddedToSquadEvent()
		{
		}

		public PlaycardAddedToSquadEvent(int playcardItemId, int squadId, int squadOrdinalNumber)
		{
			this.PlaycardItemId = playcardItemId;
			this.SquadId = squadId;
			this.SquadOrdinalNumber = squadOrdinalNumber;
		}

		public int PlaycardItemId { get; set; }
		public int SquadId { get; set; }
		/// <summary>
		/// SquadOrdinalNumber is stored as given; this type fixes neither its base nor its range.
		/// </summary>
		public int SquadOrdinalNumber { get; set; }

		public override string ToString()
		{
			return string.Format("PlaycardAddedToSquadEvent PlaycardItemId: {0}, SquadId: {1}, SquadOrdinalNumber: {2}", this.PlaycardItemId, this.SquadId, this.SquadOrdinalNumber);
		}
	}
}
