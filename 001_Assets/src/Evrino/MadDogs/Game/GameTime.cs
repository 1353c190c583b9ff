/*
 * Mutable wrapper around a TimeSpan that exposes its Ticks and prints in TimeSpan format.
 */
using System;

namespace Evrino.MadDogs.Game
{
	public sealed class GameTime
	{
		public GameTime()
		{
		}

		public GameTime(TimeSpan span)
		{
			this.Span = span;
		}

		public TimeSpan Span { get; set; }

		public long Ticks
		{
			get { return this.Span.Ticks; }
		}

		public override string ToString()
		{
			return this.Span.ToString();
		}
	}
}
