/*
 * Runs game commands one at a time on the thread that created the processor, recording each in a
 * Journal before it executes so every command gets a revision chained to the previous one. A
 * failed command is rewound from the journal, while a GameWorldCorruptionException is kept and
 * rethrown on every later call, as is the ObjectDisposedException set by Dispose. Commands read a
 * separate frozen GameTime pinned to the command's game time instead of the live world clock.
 */
using System;
using System.Threading;
using Assets.Plugins.Logs;
using Evrino.MadDogs;
using Evrino.MadDogs.Game;
using Evrino.MadDogs.Game.Commands;
using ExecutionContext = Evrino.MadDogs.Game.Commands.ExecutionContext;

namespace Assets.Scripts.Game.Commands
{
	public class CommandProcessor : IDisposable
	{
		private readonly EventHandler<CommandExecutedArgs> commandExecutedHandler;
		private readonly GameTime frozenTimeService;
		private readonly Journal journal;
		private readonly GameTime worldGameTime;
		private readonly Thread owningThread;
		private readonly IServiceProvider serviceProvider;

		private Command currentExecutingCommand;
		private Exception currentFatalException;

		private readonly static ILog Log = UnityLogManager.Default.GetLogger(typeof(CommandProcessor));

		public CommandProcessor(IServiceProvider serviceProvider,
			GameTime worldGameTime,
			String initialRevision,
			EventHandler<CommandExecutedArgs> commandExecutedHandler)
		{
			if (serviceProvider == null) throw new ArgumentNullException("serviceProvider");
			if (worldGameTime == null) throw new ArgumentNullException("worldGameTime");
			if (initialRevision == null) throw new ArgumentNullException("initialRevision");

			this.commandExecutedHandler = commandExecutedHandler;
			this.worldGameTime = worldGameTime;
			// A copy of the world time that each Execute pins to the command's game time, so the
			// clock a command reads stays fixed while it runs.
			this.frozenTimeService = new GameTime(this.worldGameTime.Span);
			this.journal = new Journal(initialRevision);
			this.serviceProvider = serviceProvider;
			// Execute checks against this thread, so the processor must be built on the thread
			// that will use it.
			this.owningThread = Thread.CurrentThread;
		}

		public Journal Journal
		{
			get { return this.journal; }
		}

		public void Dispose()
		{
			// Reuses the fatal-error path so any later Execute throws ObjectDisposedException.
			this.currentFatalException = new ObjectDisposedException(this.GetType().Name);
			this.journal.Dispose();
		}

		public virtual ExecutionResult<CommandT> Execute<CommandT>(CommandT command, TimeSpan? gameTime = null, String toRevision = null) where CommandT : Command
		{
			if (command == null) throw new ArgumentNullException("command");

			if (this.owningThread != Thread.CurrentThread)
			{
				throw new InvalidOperationException(String.Format("This method is accessible only from the thread #{0}.", this.owningThread.ManagedThreadId));
			}

			// Set only while a command runs, so a command that calls Execute again from inside
			// itself is rejected here.
			if (this.currentExecutingCommand != null)
			{
				throw new InvalidOperationException("This method is not available during the execution of command.");
			}

			if (this.currentFatalException != null)
			{
				throw this.currentFatalException;
			}

			if (!gameTime.HasValue)
			{
				gameTime = this.worldGameTime.Span;
			}

			var fromRevision = this.journal.TopRevision;
			// Written before execution: a duplicate revision makes Write throw here, before
			// currentExecutingCommand is set, so nothing needs rewinding.
			toRevision = this.journal.Write(command, gameTime.Value, toRevision);

			var commandContext = new ExecutionContext(command, this.serviceProvider, this.frozenTimeService, toRevision);
			this.frozenTimeService.Span = gameTime.Value;
			try
			{

				this.currentExecutingCommand = command;
				command.Execute(commandContext);

				if (commandExecutedHandler != null)
				{
					this.commandExecutedHandler(this, new CommandExecutedArgs(command, commandContext, null));
				}

				Log.DebugFormat("Command '{0}' successfully executed", command);

				return new ExecutionResult<CommandT>(command, commandContext, fromRevision);
			}
			catch (GameWorldCorruptionException gameError)
			{
				Log.FatalFormat("Command '{0}' failed with fatal error: {1}{2}", command, Environment.NewLine, gameError);
				// No rewind here: the journal keeps the command, and every later Execute rethrows
				// this exception.
				this.currentFatalException = gameError;
				if (commandExecutedHandler != null)
					this.commandExecutedHandler(this, new CommandExecutedArgs(command, commandContext, gameError));
				throw;
			}
			catch (Exception executionError)
			{
				Log.ErrorFormat("Command '{0}' executed with error: {1}{2}", command, Environment.NewLine, executionError);
				// Drops the entry written above so TopRevision returns to fromRevision.
				this.journal.RewindLastRevision();
				if (this.commandExecutedHandler != null)
				{
					this.commandExecutedHandler(this, new CommandExecutedArgs(command, commandContext, executionError));
				}
				throw;
			}
			finally { this.currentExecutingCommand = null; }
		}
	}
}
