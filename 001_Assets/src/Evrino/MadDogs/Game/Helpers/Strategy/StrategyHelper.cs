/*
 * Base for strategy-layer helpers. It keeps the required GameWorld and resolves services from its
 * Services container on request.
 */
using System;

namespace Evrino.MadDogs.Game.Helpers.Strategy
{
	public abstract class StrategyHelper
	{
		protected StrategyHelper(GameWorld gameWorld)
		{
			if (gameWorld == null) throw new ArgumentNullException("gameWorld");

			this.GameWorld = gameWorld;
		}

		public GameWorld GameWorld { get; private set; }

		public T Resolve<T>()
		{
			return this.GameWorld.Services.Resolve<T>();
		}
	}
}
