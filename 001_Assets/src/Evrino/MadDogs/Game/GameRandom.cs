/*
 * Seeded Random. FromRevisions hashes both revisions (null as empty, joined by '|') into a
 * wrapping seed, so the same pair replays the same rolls. Roll succeeds with probability chance.
 */
using System;

namespace Evrino.MadDogs.Game
{
	public sealed class GameRandom : Random
	{
		public GameRandom(int seed)
			: base(seed)
		{
		}

		public static GameRandom FromRevisions(string fromRevision, string toRevision)
		{
			var seed = 17;
			foreach (var ch in (fromRevision ?? string.Empty) + "|" + (toRevision ?? string.Empty))
				seed = unchecked(seed * 31 + ch);
			return new GameRandom(seed);
		}

		public bool Roll(double chance)
		{
			return this.NextDouble() < chance;
		}
	}
}
