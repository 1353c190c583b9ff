/*
 * Event data after a command runs: the command, its execution context and any error; success means
 * no error was recorded.
 */
using System;

namespace Evrino.MadDogs.Game.Commands
{
	public sealed class CommandExecutedArgs : EventArgs
	{
		public CommandExecutedArgs(Command command, ExecutionContext context, Exception error)
		{
			if (command == null) throw new ArgumentNullException("command");
			if (context == null) throw new ArgumentNullException("context");

			this.Command = command;
			this.Context = context;
			this.Error = error;
		}

		public Command Command { get; private set; }
		public ExecutionContext Context { get; private set; }
		public Exception Error { get; private set; }

		public bool IsSuccessfull
		{
			get { return this.Error == null; }
		}
	}
}
