/*
 * Serializable snapshot of one entity: its id, tag, group and components.
 */
using System.Collections.Generic;

namespace Evrino.MadDogs.Artemis
{
	public sealed class EntityState
	{
		public int Id { get; set; }
		public string Tag { get; set; }
		public string Group { get; set; }
		public List<IComponent> Components { get; set; }
	}
}
