/*
 * Keeps two effect lists, Active and Applied, both created empty so effects can be added at once.
 */
using System.Collections.Generic;
using Evrino.MadDogs.Artemis;

namespace Evrino.MadDogs.Game.Components.Tactical
{
	public sealed class EffectsComponent : IComponent
	{
		public EffectsComponent()
		{
			this.Active = new List<Effect>();
			this.Applied = new List<Effect>();
		}

		public List<Effect> Active { get; set; }
		public List<Effect> Applied { get; set; }
	}
}
