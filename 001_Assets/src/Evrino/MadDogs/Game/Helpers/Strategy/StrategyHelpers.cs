/*
 * Groups one instance of each strategy helper, all built on the same GameWorld in the constructor,
 * so callers reach every helper through a single object.
 */
using System;

namespace Evrino.MadDogs.Game.Helpers.Strategy
{
	public sealed class StrategyHelpers
	{
		public StrategyHelpers(GameWorld gameWorld)
		{
			// Checked before any helper is built, so a null world fails here with this argument
			// name rather than inside a helper constructor.
			if (gameWorld == null) throw new ArgumentNullException("gameWorld");

			this.GameWorld = gameWorld;
			this.Items = new ItemsHelper(gameWorld);
			this.Player = new PlayerHelper(gameWorld);
			this.Shop = new ShopHelper(gameWorld);
			this.Processes = new ProcessesHelper(gameWorld);
			this.Missions = new MissionsHelper(gameWorld);
			this.RaidMissions = new RaidMissionsHelper(gameWorld);
			this.DailyQuests = new DailyQuestsHelper(gameWorld);
		}

		public GameWorld GameWorld { get; private set; }
		public ItemsHelper Items { get; private set; }
		public PlayerHelper Player { get; private set; }
		public ShopHelper Shop { get; private set; }
		public ProcessesHelper Processes { get; private set; }
		public MissionsHelper Missions { get; private set; }
		public RaidMissionsHelper RaidMissions { get; private set; }
		public DailyQuestsHelper DailyQuests { get; private set; }
	}
}
