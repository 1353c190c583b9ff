/*
 * One journal entry pairing a command with the revision before and after it and its game time in
 * ticks, as Journal.Write stores it, serialized under short data-contract names.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Assets.Scripts.Game.Commands
{
	[DataContract]
	public sealed class JournaledCommand
	{
		public JournaledCommand() { }

		[DataMember(Name = "from")]
		public String FromRevision { get; set; }

		[DataMember(Name = "to")]
		public String ToRevision { get; set; }

		[DataMember(Name = "t")]
		public Int64 GameTime { get; set; }

		[DataMember(Name = "cmd")]
		public Object Command { get; set; }

		public override string ToString()
		{
			Object type = null;
			var dictionaryRepresentation = Command as Dictionary<string, object>;
			// For a dictionary command the name comes from its "_type" entry and stays null when
			// that key is missing; a null command shows "<unk>".
			if (Command == null)
			{
				type = "<unk>";
			}
			else if (Command is Dictionary<string, object>)
			{
				dictionaryRepresentation.TryGetValue("_type", out type);
			}
			else
			{
				type = Command.GetType().FullName;
			}
			return String.Format("{0}, from: '{1}', to: '{2}', gt: '{3}'", type, FromRevision, ToRevision, GameTime);
		}
	}
}
