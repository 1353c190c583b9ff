/*
 * Event carrying a slot machine result as a single reward item id and count, rather than an
 * ItemsWithQuantity like the roulette event.
 */
namespace Evrino.MadDogs.Game.Events
{
	public sealed class CasinoSlotMachineRollEvent : IEvent
	{
		public CasinoSlotMachineRollEvent()
		{
		}

		public CasinoSlotMachineRollEvent(string rewardItemId, int rewardItemCount)
		{
			this.RewardItemId = rewardItemId;
			this.RewardItemCount = rewardItemCount;
		}

		public string RewardItemId { get; set; }
		public int RewardItemCount { get; set; }

		public override string ToString()
		{
			return string.Format("CasinoSlotMachineRollEvent RewardItemId: {0}, RewardItemCount: {1}", this.RewardItemId, this.RewardItemCount);
		}
	}
}
