/*
 * Entry point to the tactical helpers. It holds the group and tag names that entities are
 * registered under, and one helper of each kind, all built on the same GameWorld.
 */
using System.Collections.Generic;
using System.Linq;
using Evrino.MadDogs.Artemis;

namespace Evrino.MadDogs.Game.Helpers.Tactical
{
	public sealed class TacticalHelpers : TacticalHelper
	{
		public const string PlaycardGroup = "PLAYCARD";
		public const string StuffGroup = "STUFF";
		public const string TeamGroup = "TEAM";
		public const string GridTag = "GRID";
		public const string MissionTag = "MISSION";

		public TacticalHelpers(GameWorld gameWorld)
			: base(gameWorld)
		{
			this.Playcards = new PlaycardsHelper(gameWorld);
			this.Stuff = new StuffHelper(gameWorld);
			this.Teams = new TeamsHelper(gameWorld);
			this.Grid = new GridHelper(gameWorld);
		}

		public PlaycardsHelper Playcards { get; private set; }
		public StuffHelper Stuff { get; private set; }
		public TeamsHelper Teams { get; private set; }
		public GridHelper Grid { get; private set; }

		public IEnumerable<Entity> ListEntities()
		{
			// Playcards and stuff are merged and ordered by entity id, so target lists and
			// living-entity scans see them in a stable order; team entities are not included.
			return this.Playcards.List().Concat(this.Stuff.List()).OrderBy(e => e.Id).ToList();
		}
	}
}
