/*
 * Keeps an in-memory chain of commands where each entry links the revision before it to the
 * revision after it, a revision being text that ComputeHash derives from the previous revision
 * plus the MsgPack form of the command, unless the caller supplies one. A hash set rejects
 * duplicate revisions, TopRevision tracks the newest entry, and entries can be removed from the
 * end or listed after a given revision.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using Assets.Plugins.Logs;
using Evrino.MadDogs;
using Evrino.MadDogs.Game.Commands;
using GameDevWare.Serialization;
using HexConvert = System.HexConvert;

namespace Assets.Scripts.Game.Commands
{
	public sealed class Journal : IDisposable
	{
		#region Private members

		private readonly List<JournaledCommand> commands;
		private readonly HashSet<String> revisions;
		private String initialRevision;
		private readonly static ILog Log = UnityLogManager.Default.GetLogger(typeof(Journal));
		#endregion

		/// <summary>
		/// One MD5 instance shared by every Journal through the static ComputeHash.
		/// </summary>
		private readonly static MD5 md5HashAlg = new MD5CryptoServiceProvider();

		public Journal(String initialRevision)
		{
			if (initialRevision == null) throw new ArgumentNullException("initialRevision");
			// 32 characters, the length of the hex revisions this journal produces and that
			// ComputeHash also demands.
			if (initialRevision.Length != 32)
				throw new ArgumentOutOfRangeException("initialRevision");

			this.initialRevision = initialRevision;
			this.TopRevision = initialRevision;
			this.commands = new List<JournaledCommand>();
			this.revisions = new HashSet<String>();
		}

		/// <summary>
		/// Returns the live set, not a copy.
		/// </summary>
		public HashSet<String> Revisions { get { return revisions; } }
		/// <summary>
		/// Revision of last command in journal
		/// </summary>
		public String TopRevision { get; private set; }

		public void Dispose()
		{
			this.commands.Clear();
			this.revisions.Clear();
		}

		/// <summary>
		/// Write command into commands
		/// </summary>
		/// <param name="command">Command which should be written</param>
		/// <param name="gameTime">Game time when command is executed</param>
		/// <param name="toRevision">Custom revision for command. Leave it empty to compute it from the command</param>
		/// <returns>Revision for command</returns>
		public string Write<CommandT>(CommandT command, TimeSpan gameTime, String toRevision = null) where CommandT : Command
		{
			if (command == null) throw new ArgumentNullException("command");


			// FromRevision is the current top; without a supplied revision the next one is hashed
			// from the top and the command, so the same command written after a different top gets
			// a different revision.
			var jCommand = new JournaledCommand
			{
				Command = command,
				FromRevision = this.TopRevision,
				ToRevision = toRevision ?? Journal.ComputeHash(this.TopRevision, command),
				GameTime = gameTime.Ticks,
			};

			if (revisions.Contains(jCommand.ToRevision))
			{
				throw new InvalidOperationException(String.Format("Journal is already contains command with revision hash '{0}'.", jCommand.ToRevision));
			}

			commands.Add(jCommand);
			revisions.Add(jCommand.ToRevision);

			Log.DebugFormat("Command '{0}' with hash '{1}' is written to journal.", command, jCommand.ToRevision);

			this.TopRevision = jCommand.ToRevision;
			return jCommand.ToRevision;
		}

		public void RewindLastRevision()
		{
			if (commands.Count == 0)
			{
				return;
			}

			var lastCommand = this.commands[this.commands.Count - 1];
			this.commands.RemoveAt(this.commands.Count - 1);
			this.revisions.Remove(lastCommand.ToRevision);
			// With entries r1 and r2, rewinding leaves r1 on top; rewinding again falls back to
			// the initial revision; an empty journal is left unchanged.
			this.TopRevision = this.commands.Count > 0 ? this.commands[this.commands.Count - 1].ToRevision : this.initialRevision;
		}

		/// <summary>
		/// List all commands after revision
		/// </summary>
		/// <param name="fromRevision">Revision from which we are listing</param>
		public IEnumerable<JournaledCommand> ListFromRevision(String fromRevision)
		{
			// Yields every entry after the one whose ToRevision equals fromRevision; with entries
			// ending in r1, r2, r3, passing r1 yields the r2 and r3 entries, passing the initial
			// revision yields all three, and an unknown revision yields nothing.
			var foundRev = fromRevision == this.initialRevision;
			for (var i = 0; i < this.commands.Count; i++)
			{
				var command = commands[i];
				if (command.ToRevision == fromRevision)
				{
					foundRev = true;
					continue;
				}
				if (!foundRev) continue;
				yield return command;
			}
		}

		/// <summary>
		/// Drops all entries and starts a new chain from the given revision, which also becomes the
		/// fallback for RewindLastRevision and ListFromRevision.
		/// </summary>
		public void Clear(String initalRevision)
		{
			Log.InfoFormat("Truncating jounrnal and setting '{0}' as top revision.", initalRevision);

			this.commands.Clear();
			this.revisions.Clear();
			this.TopRevision = initalRevision;
			initialRevision = initalRevision;
		}

		public static string ComputeHash(string prevHexedHash, object command)
		{
			if (prevHexedHash == null) throw new ArgumentNullException("prevHexedHash");
			if (prevHexedHash.Length != 32)
				throw new ArgumentOutOfRangeException("prevHexedHash");

			var revBuffer = HexConvert.ToBuffer(prevHexedHash);


			using (var cmdStream = new MemoryStream(100 * 1024))
			{
				cmdStream.Write(revBuffer, 0, revBuffer.Length);
				MsgPack.Serialize(command, cmdStream);

				// Rewinds the stream after writing, because ComputeHash reads from the current
				// position and would otherwise hash an empty input.
				cmdStream.Position = 0;

				var hash = md5HashAlg.ComputeHash(cmdStream);
				var revHash = HexConvert.ToHex(hash, 0, hash.Length);

				return revHash;
			}
		}

		public override string ToString()
		{
			return String.Format("Journal, current rev: {0}, total revs: {1}", TopRevision, commands.Count);
		}
	}
}
