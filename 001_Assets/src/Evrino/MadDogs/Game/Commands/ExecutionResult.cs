/*
 * Outcome of running a command: the typed command, its context and the starting revision. The
 * target revision and events are read through from the context, so they reflect any later change
 * to it.
 */
using System;
using System.Collections.Generic;
using Evrino.MadDogs.Game.Events;

namespace Evrino.MadDogs.Game.Commands
{
	public sealed class ExecutionResult<CommandT> where CommandT : Command
	{
		public ExecutionResult(CommandT command, ExecutionContext context, string fromRevision)
		{
			if (command == null) throw new ArgumentNullException("command");
			if (context == null) throw new ArgumentNullException("context");

			this.Command = command;
			this.Context = context;
			this.FromRevision = fromRevision;
		}

		public CommandT Command { get; private set; }
		public ExecutionContext Context { get; private set; }
		public string FromRevision { get; private set; }

		public string ToRevision
		{
			get { return this.Context.ToRevision; }
		}

		public IList<IEvent> Events
		{
			get { return this.Context.Events; }
		}
	}
}
