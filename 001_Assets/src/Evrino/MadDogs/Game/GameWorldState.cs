/*
 * Pairs a world's info with its saved entity state and turns the pair into a live GameWorld built
 * with the given services. ToString prints the info and an entity count, which falls back to zero
 * when the state or its entity list is missing.
 */
using System;
using Evrino.MadDogs.Artemis;

namespace Evrino.MadDogs.Game
{
	public sealed class GameWorldState
	{
		public GameWorldInfo Info { get; set; }
		public EntityWorldState World { get; set; }

		public GameWorld ToGameWorld(IServiceProvider services)
		{
			if (services == null) throw new ArgumentNullException("services");
			if (this.Info == null) throw new InvalidOperationException("Game world state has no info.");

			// Info is required, but absent entity state is allowed and yields a new empty
			// EntityWorld instead of a restored one.
			var world = this.World != null ? EntityWorld.FromState(this.World) : new EntityWorld();
			return new GameWorld(services, this.Info, world);
		}

		public override string ToString()
		{
			return string.Format("{0}, {1} entities", this.Info, this.World != null && this.World.Entities != null ? this.World.Entities.Count : 0);
		}
	}
}
