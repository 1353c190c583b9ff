/*
 * Looks up timed process entities, those with a ProcessComponent, by numeric id or by type. It
 * also hands out the next id and prices finishing a process early in real money. Find returns null
 * for a miss, while Get and GetProcess throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evrino.MadDogs.Artemis;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Helpers.Strategy
{
	public sealed class ProcessesHelper : StrategyHelper
	{
		private static readonly Aspect ProcessAspect = Aspect.All(typeof(ProcessComponent));

		public ProcessesHelper(GameWorld gameWorld)
			: base(gameWorld)
		{
		}

		public IEnumerable<Entity> List()
		{
			return this.GameWorld.World.EntityManager.GetEntities(ProcessAspect);
		}

		public IEnumerable<Entity> List(ProcessType type)
		{
			return this.List().Where(e => e.GetComponent<ProcessComponent>().Type == type);
		}

		public Entity Find(int processId)
		{
			return this.List().FirstOrDefault(e => e.GetComponent<ProcessComponent>().Id == processId);
		}

		public Entity Get(int processId)
		{
			var entity = this.Find(processId);
			if (entity == null) throw new KeyNotFoundException(string.Format("Process #{0} is not found.", processId));
			return entity;
		}

		public ProcessComponent GetProcess(Entity entity)
		{
			if (entity == null) throw new ArgumentNullException("entity");

			var process = entity.GetComponent<ProcessComponent>();
			if (process == null) throw new InvalidOperationException(string.Format("{0} is not a process.", entity));
			return process;
		}

		public ProcessComponent GetProcess(int processId)
		{
			return this.GetProcess(this.Get(processId));
		}

		public int GetNextProcessId()
		{
			var processes = this.List().ToList();
			// An empty list gives 1; otherwise the highest id plus one, so gaps left by removed
			// processes below the maximum are not reused.
			return processes.Count == 0 ? 1 : processes.Max(e => e.GetComponent<ProcessComponent>().Id) + 1;
		}

		public ItemsWithQuantity GetBoostCost(int processId)
		{
			// Uses the world's current time.
			return this.GetBoostCost(processId, this.GameWorld.Time.Ticks);
		}

		// One real money for each started share of the remaining time (at least one).
		public ItemsWithQuantity GetBoostCost(int processId, long timeTicks)
		{
			var gameData = this.Resolve<GameData>();
			var remaining = Math.Max(0, this.GetProcess(processId).EndTime - timeTicks);
			var share = gameData.Global.BoostTimePerRealMoney.Ticks;
			// Rounds up: a 10 minute share with 25 minutes left gives (25 + 9) / 10 = 3, and a
			// finished process still costs 1.
			var cost = (int)Math.Max(1, (remaining + share - 1) / share);
			return new ItemsWithQuantity { { gameData.Items.RealMoney.Id, cost } };
		}
	}
}
