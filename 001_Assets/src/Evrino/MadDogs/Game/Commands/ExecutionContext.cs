/*
 * Per-command service provider that wraps the game's services and adds the command, its time, the
 * from and to revisions, and a list for the events it produces. It answers a few types itself and
 * forwards the rest to the wrapped provider. The random source is built lazily from the two
 * revisions alone.
 */
using System;
using System.Collections.Generic;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Commands
{
	public sealed class ExecutionContext : IServiceProvider
	{
		private readonly IServiceProvider services;
		private GameRandom random;

		public ExecutionContext(Command command, IServiceProvider services, GameTime time, string toRevision)
		{
			if (command == null) throw new ArgumentNullException("command");
			if (services == null) throw new ArgumentNullException("services");
			if (time == null) throw new ArgumentNullException("time");

			this.Command = command;
			this.services = services;
			this.Time = time;
			this.ToRevision = toRevision;
			this.Events = new List<IEvent>();
			this.Properties = new Dictionary<string, object>();

			var gameWorld = services.GetService(typeof(GameWorld)) as GameWorld;
			// Read once here, so later revision changes in the world do not alter it; it is null
			// when no GameWorld is registered.
			this.FromRevision = gameWorld != null ? gameWorld.Revision : null;
		}

		public Command Command { get; private set; }
		public GameTime Time { get; private set; }
		public string FromRevision { get; private set; }
		public string ToRevision { get; private set; }
		public IList<IEvent> Events { get; private set; }
		public Dictionary<string, object> Properties { get; private set; }

		public GameData GameData
		{
			get { return this.Resolve<GameData>(); }
		}

		public GameWorld GameWorld
		{
			get { return this.Resolve<GameWorld>(); }
		}

		public GameRandom Random
		{
			get { return this.random ?? (this.random = GameRandom.FromRevisions(this.FromRevision, this.ToRevision)); }
		}

		public T Resolve<T>()
		{
			return ServiceProviderExtensions.Resolve<T>(this);
		}

		public object GetService(Type serviceType)
		{
			if (serviceType == null) throw new ArgumentNullException("serviceType");

			if (serviceType == typeof(ExecutionContext) || serviceType == typeof(IServiceProvider)) return this;
			if (serviceType == typeof(GameTime)) return this.Time;
			// Requests for GameRandom and for System.Random both get the same lazily created
			// instance.
			if (serviceType == typeof(GameRandom) || serviceType == typeof(Random)) return this.Random;
			if (serviceType == typeof(Command)) return this.Command;
			return this.services.GetService(serviceType);
		}
	}
}
