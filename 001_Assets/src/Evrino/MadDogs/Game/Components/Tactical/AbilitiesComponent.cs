/*
 * Holds an entity's abilities in a list created empty. The checks pick the first ability that
 * matches a template id.
 */
using System.Collections.Generic;
using Evrino.MadDogs.Artemis;

namespace Evrino.MadDogs.Game.Components.Tactical
{
	public sealed class AbilitiesComponent : IComponent
	{
		public AbilitiesComponent()
		{
			this.Abilities = new List<Ability>();
		}

		public List<Ability> Abilities { get; set; }
	}
}
