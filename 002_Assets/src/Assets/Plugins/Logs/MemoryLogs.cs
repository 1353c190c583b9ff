/*
 * Collects formatted log lines in memory for later export. SubscribeOnUnityLogs forwards Unity
 * errors and exceptions to Log, Log appends timestamped lines, and Encode joins the stored lines
 * into one byte array in array order.
 */
using System;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace Assets.Plugins.Logs
{
	/// <summary>
	/// Process-wide store of formatted log lines, kept in a fixed 10000-slot array. Log
	/// calls are synchronized.
	/// </summary>
	public static class MemoryLogs
	{
		private static readonly string[] Messages = new string[10000];
		private static int CurrentIndex = 0;
		private static readonly object LogLock = new object();

		private static bool IsSubscribedOnUnityLogs = false;
		public static void SubscribeOnUnityLogs()
		{
			if (IsSubscribedOnUnityLogs) return;
			IsSubscribedOnUnityLogs = true;

			Application.logMessageReceived += (condition, trace, type) =>
			{
				// Only Error and Exception messages are captured; the level becomes the LogType
				// name, and the stack trace goes on a new line.
				if (type == LogType.Exception || type == LogType.Error)
				{
					Log(type.ToString(), condition + Environment.NewLine + trace);
				}
			};
		}

		public static void Log(string level, string message)
		{
			if (string.IsNullOrEmpty(message)) return;
			if (level == null) level = "DEBUG";

			lock (LogLock)
			{
				// When the array is full, the newest 7500 lines (10000 / 4 * 3) move to the front,
				// the write index becomes 7500 and the rest is cleared, so the oldest 2500 lines
				// are dropped.
				if (CurrentIndex == Messages.Length)
				{
					var numberToRemove = Messages.Length / 4 * 3;
					Array.Copy(Messages, Messages.Length - numberToRemove, Messages, 0, numberToRemove);
					CurrentIndex = numberToRemove;
					Array.Clear(Messages, CurrentIndex, Messages.Length - CurrentIndex);
				}

				// Timestamps are UTC in the invariant culture's general date and time format, and
				// each line carries its own newline, so Encode only has to concatenate.
				Messages[CurrentIndex++] = string.Format(CultureInfo.InvariantCulture, "{0:G} [{1}] {2}{3}", DateTime.UtcNow, level, message, Environment.NewLine);
			}
		}

		public static void Clear()
		{
			CurrentIndex = 0;
			Array.Clear(Messages, 0, Messages.Length);
		}

		public static byte[] Encode(Encoding encoding)
		{
			if (encoding == null) throw new ArgumentNullException("encoding");

			var count = 0;
			// The first pass sizes the buffer exactly, with empty slots counting as zero bytes.
			foreach (var message in Messages) { count += encoding.GetByteCount(message ?? string.Empty); }

			var bytes = new byte[count];
			var totalBytesWritten = 0;
			foreach (var message in Messages)
			{
				if (string.IsNullOrEmpty(message)) continue;
				totalBytesWritten += encoding.GetBytes(s: message, charIndex: 0, charCount: message.Length, bytes: bytes, byteIndex: totalBytesWritten);
			}

			return bytes;
		}
	}
}
