/*
 * Exception for a game world found in an inconsistent state, optionally wrapping the cause.
 */
using System;

namespace Evrino.MadDogs.Game.Commands
{
	public class GameWorldCorruptionException : Exception
	{
		public GameWorldCorruptionException(string message)
			: base(message)
		{
		}

		public GameWorldCorruptionException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
