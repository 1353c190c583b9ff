/*
 * Holds one game world: the entity world, its metadata and its current game time. Strategy and
 * tactical helpers are created on first access and bound to this instance. OnCommandExecuted moves
 * the revision and time forward after a successful command and updates the entity world. ToState
 * snapshots the metadata and the entities together.
 */
using System;
using Evrino.MadDogs.Artemis;
using Evrino.MadDogs.Game.Commands;
using Evrino.MadDogs.Game.Helpers.Strategy;
using Evrino.MadDogs.Game.Helpers.Tactical;

namespace Evrino.MadDogs.Game
{
	public sealed class GameWorld
	{
		private readonly GameWorldInfo info;
		private StrategyHelpers strategy;
		private TacticalHelpers tactical;

		public GameWorld(IServiceProvider services, GameWorldInfo info, EntityWorld world)
		{
			if (services == null) throw new ArgumentNullException("services");
			if (info == null) throw new ArgumentNullException("info");
			if (world == null) throw new ArgumentNullException("world");

			this.Services = services;
			// Copies the fields, so later changes to the caller's info object do not reach this
			// world.
			this.info = new GameWorldInfo
			{
				GameWorldId = info.GameWorldId,
				WorldType = info.WorldType,
				Revision = info.Revision,
				GameTime = info.GameTime,
				GameDataVersion = info.GameDataVersion
			};
			this.World = world;
			this.Time = new GameTime(TimeSpan.FromTicks(info.GameTime));
		}

		public IServiceProvider Services { get; private set; }
		public EntityWorld World { get; private set; }
		public GameTime Time { get; private set; }

		public string Id
		{
			get { return this.info.GameWorldId; }
		}

		public string Revision
		{
			get { return this.info.Revision; }
		}

		public GameWorldInfo Info
		{
			get
			{
				// Builds a new copy on every call, with GameTime taken from the current Time, so
				// callers cannot change the world's state through it.
				return new GameWorldInfo
				{
					GameWorldId = this.info.GameWorldId,
					WorldType = this.info.WorldType,
					Revision = this.info.Revision,
					GameTime = this.Time.Ticks,
					GameDataVersion = this.info.GameDataVersion
				};
			}
		}

		public StrategyHelpers Strategy
		{
			get { return this.strategy ?? (this.strategy = new StrategyHelpers(this)); }
		}

		public TacticalHelpers Tactical
		{
			get { return this.tactical ?? (this.tactical = new TacticalHelpers(this)); }
		}

		public void OnCommandExecuted(object sender, CommandExecutedArgs args)
		{
			if (args == null) throw new ArgumentNullException("args");
			if (!args.IsSuccessfull) return;

			// Failed commands change nothing. The revision is replaced only when the command set
			// one, and game time only moves forward, so an earlier command time is ignored.
			if (args.Context.ToRevision != null) this.info.Revision = args.Context.ToRevision;
			if (args.Context.Time.Span > this.Time.Span) this.Time.Span = args.Context.Time.Span;
			this.World.Update();
		}

		public GameWorldState ToState()
		{
			// The entity world is updated before its state is captured.
			this.World.Update();
			return new GameWorldState
			{
				Info = this.Info,
				World = this.World.ToState()
			};
		}

		public override string ToString()
		{
			return this.Info.ToString();
		}
	}
}
