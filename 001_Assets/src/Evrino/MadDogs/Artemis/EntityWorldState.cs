/*
 * Serializable world snapshot: the next automatic id and the states of the live entities.
 */
using System.Collections.Generic;

namespace Evrino.MadDogs.Artemis
{
	public sealed class EntityWorldState
	{
		public int NextEntityId { get; set; }
		public List<EntityState> Entities { get; set; }
	}
}
