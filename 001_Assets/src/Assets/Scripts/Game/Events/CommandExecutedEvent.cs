/*
 * Turns CommandExecutedArgs into an event carrying the command, its revisions, game time, emitted
 * events and properties.
 */
using System;
using System.Collections.Generic;
using Evrino.MadDogs.Game.Commands;
using Evrino.MadDogs.Game.Events;

namespace Assets.Scripts.Game.Events
{
	public sealed class CommandExecutedEvent : IEvent
	{
		public CommandExecutedEvent() { }
		public CommandExecutedEvent(CommandExecutedArgs args)
		{
			this.Command = args.Command;
			// Events and Properties keep the context's own collections rather than copies, so
			// later changes to the context show here.
			this.Events = args.Context.Events;
			this.Properties = args.Context.Properties;
			this.FromRevision = args.Context.FromRevision;
			this.ToRevision = args.Context.ToRevision;
			this.GameTime = args.Context.Time.Span;
		}

		public Command Command { get; set; }
		public IList<IEvent> Events { get; set; }
		public String FromRevision { get; set; }
		public String ToRevision { get; set; }
		public TimeSpan GameTime { get; set; }
		public Dictionary<String, Object> Properties { get; set; }
		/// <summary>
		/// Throws NullReferenceException when Command is unset, as after the parameterless
		/// constructor.
		/// </summary>
		public Type CommandType { get { return Command.GetType(); } }
		public string CommandName { get { return CommandType.Name; } }

		public override string ToString()
		{
			return String.Format("command: {0}", CommandName);
		}
	}
}
