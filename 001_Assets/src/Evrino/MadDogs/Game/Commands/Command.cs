/*
 * Base for game commands: each subclass supplies its requirements and a Commit. CheckCondition
 * runs a quick pass/fail check, while Execute checks again and commits only if every requirement
 * returns true.
 */
using System;
using System.Linq;

namespace Evrino.MadDogs.Game.Commands
{
	public abstract class Command
	{
		public abstract RequirementsBlock GetCondition();

		public bool CheckCondition(IServiceProvider services)
		{
			if (services == null) throw new ArgumentNullException("services");

			return this.GetCondition().CheckFast(services);
		}

		public void Execute(ExecutionContext context)
		{
			if (context == null) throw new ArgumentNullException("context");

			var failed = this.GetCondition().Check(context, true).FirstOrDefault();
			// With no failures, the default result has no CheckMethod, which is read as success;
			// otherwise the first failure is reported.
			if (failed.CheckMethod != null)
				throw new InvalidOperationException(string.Format("Command '{0}' can't be executed because requirement {1} is not met.", this, failed));

			this.Commit(context);
		}

		protected abstract void Commit(ExecutionContext context);

		public override string ToString()
		{
			return this.GetType().Name;
		}
	}
}
