/*
 * Base for tactical helpers. It keeps the required GameWorld, exposes that world's entity world to
 * subclasses and resolves services from GameWorld.Services.
 */
using System;
using Evrino.MadDogs.Artemis;

namespace Evrino.MadDogs.Game.Helpers.Tactical
{
	public abstract class TacticalHelper
	{
		protected TacticalHelper(GameWorld gameWorld)
		{
			if (gameWorld == null) throw new ArgumentNullException("gameWorld");

			this.GameWorld = gameWorld;
		}

		public GameWorld GameWorld { get; private set; }

		protected EntityWorld World
		{
			get { return this.GameWorld.World; }
		}

		public T Resolve<T>()
		{
			return this.GameWorld.Services.Resolve<T>();
		}
	}
}
