/*
 * Immutable pair of an EntityEvent type and its turn or round number. Because the constructor is
 * private, instances come only from the four factory methods. ToString gives the type and number,
 * such as BeginingOfTurn 3.
 */
namespace Evrino.MadDogs.Game.Events.Tactical
{
	public sealed class EntityEvents
	{
		private EntityEvents(EntityEvent type, int number)
		{
			this.Type = type;
			this.Number = number;
		}

		public EntityEvent Type { get; private set; }
		public int Number { get; private set; }

		public static EntityEvents NewBeginingOfRoundEvent(int round)
		{
			return new EntityEvents(EntityEvent.BeginingOfRound, round);
		}

		public static EntityEvents NewBeginingOfTurnEvent(int turn)
		{
			return new EntityEvents(EntityEvent.BeginingOfTurn, turn);
		}

		public static EntityEvents NewEndOfTurnEvent(int turn)
		{
			return new EntityEvents(EntityEvent.EndOfTurn, turn);
		}

		public static EntityEvents NewEndOfRoundEvent(int round)
		{
			return new EntityEvents(EntityEvent.EndOfRound, round);
		}

		public override string ToString()
		{
			return this.Type + " " + this.Number;
		}
	}
}
