/*
 * Metadata of a game world. GameTime holds ticks, and ToString shows it as a TimeSpan, so
 * 10,000,000 ticks print as 00:00:01.
 */
using System;

namespace Evrino.MadDogs.Game
{
	public sealed class GameWorldInfo
	{
		public string GameWorldId { get; set; }
		public string WorldType { get; set; }
		public string Revision { get; set; }
		public long GameTime { get; set; }
		public Version GameDataVersion { get; set; }

		public override string ToString()
		{
			return string.Format("{0} world '{1}', revision '{2}', game time {3}, game data {4}", this.WorldType, this.GameWorldId, this.Revision, TimeSpan.FromTicks(this.GameTime), this.GameDataVersion);
		}
	}
}
