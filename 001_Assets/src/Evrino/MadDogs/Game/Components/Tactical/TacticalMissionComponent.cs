/*
 * Holds the state of one tactical mission as an entity component: template id, world level, round
 * and turn counters, the team that ends a round, the playcard turn order and the capture zone
 * cells.
 */
using System.Collections.Generic;
using Evrino.MadDogs.Artemis;
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Components.Tactical
{
	public sealed class TacticalMissionComponent : IComponent
	{
		/// <summary>
		/// Both lists start empty rather than null, so callers can add to them at once.
		/// </summary>
		public TacticalMissionComponent()
		{
			this.PlaycardsTurnOrder = new List<int>();
			this.CaptureZone = new List<Point>();
		}

		public string TemplateId { get; set; }
		public int WorldLevel { get; set; }
		public int Round { get; set; }
		public int Turn { get; set; }
		public TeamId RoundEndingTeam { get; set; }
		public List<int> PlaycardsTurnOrder { get; set; }
		public List<Point> CaptureZone { get; set; }

		/// <summary>
		/// A new OrderedSet is built from CaptureZone on every read, so each access pays that cost
		/// again.
		/// </summary>
		public OrderedSet<Point> CapturePoints
		{
			get { return new OrderedSet<Point>(this.CaptureZone); }
		}
	}
}
