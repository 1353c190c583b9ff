/*
 * Event carrying one roulette roll: the bet id, the roll type and the reward items;
 * RouletteRollType comes from the casino command namespace.
 */
using Evrino.MadDogs.Game.Commands.Strategy.Casino;

namespace Evrino.MadDogs.Game.Events
{
	public sealed class CasinoRouletteRollEvent : IEvent
	{
		public CasinoRouletteRollEvent()
		{
		}

		public CasinoRouletteRollEvent(string betId, RouletteRollType type, ItemsWithQuantity reward)
		{
			this.BetId = betId;
			this.Type = type;
			this.Reward = reward;
		}

		public string BetId { get; set; }
		public RouletteRollType Type { get; set; }
		public ItemsWithQuantity Reward { get; set; }

		public override string ToString()
		{
			// Reward is formatted with its own ToString; a null reward prints as empty text.
			return string.Format("CasinoRouletteRollEvent BetId: {0}, Type: {1}, Reward: {2}", this.BetId, this.Type, this.Reward);
		}
	}
}
